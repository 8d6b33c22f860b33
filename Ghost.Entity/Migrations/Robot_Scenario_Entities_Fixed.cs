/*
 * Moves three expected-process metrics from the Robots table to the Scenarios table, and moves
 * them back on rollback, so each direction adds columns on one table and drops them on the other.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Robot_Scenario_Entities_Fixed : DbMigration
    {
        public override void Up()
        {
            // No statement copies the Robots values into these new columns before the drops below.
            AddColumn("dbo.Scenarios", "ExpectedDailyProcessCount", c => c.Int(nullable: false));
            AddColumn("dbo.Scenarios", "ExpectedProcessTime", c => c.Int(nullable: false));
            // A precision of 18 with scale 2 holds up to 16 digits before the point and 2 after,
            // as in 1234.56.
            AddColumn("dbo.Scenarios", "ExpectedProcessCost", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            DropColumn("dbo.Robots", "ExpectedDailyProcessCount");
            DropColumn("dbo.Robots", "ExpectedProcessTime");
            DropColumn("dbo.Robots", "ExpectedProcessCost");
        }
        
        /// <summary>
        /// Down adds the Robots columns back with the same types and nullability, then drops the
        /// Scenarios ones, again with no copy of the values between tables.
        /// </summary>
        public override void Down()
        {
            AddColumn("dbo.Robots", "ExpectedProcessCost", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AddColumn("dbo.Robots", "ExpectedProcessTime", c => c.Int(nullable: false));
            AddColumn("dbo.Robots", "ExpectedDailyProcessCount", c => c.Int(nullable: false));
            DropColumn("dbo.Scenarios", "ExpectedProcessCost");
            DropColumn("dbo.Scenarios", "ExpectedProcessTime");
            DropColumn("dbo.Scenarios", "ExpectedDailyProcessCount");
        }
    }
}
