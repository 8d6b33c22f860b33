/*
 * Adds three non-nullable columns to dbo.Robots for a robot's expected daily process count,
 * process time and process cost; rows already present receive zero, and Down drops the columns
 * again.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Added_Process_Report_Fields : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Robots", "ExpectedDailyProcessCount", c => c.Int(nullable: false));
            // Precision 18 with scale 2 allows up to 16 digits before the decimal point and two
            // after it.
            AddColumn("dbo.Robots", "ExpectedProcessTime", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AddColumn("dbo.Robots", "ExpectedProcessCost", c => c.Decimal(nullable: false, precision: 18, scale: 2));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Robots", "ExpectedProcessCost");
            DropColumn("dbo.Robots", "ExpectedProcessTime");
            DropColumn("dbo.Robots", "ExpectedDailyProcessCount");
        }
    }
}
