/*
 * Changes dbo.Robots.ExpectedProcessTime from decimal(18,2) to a non-nullable int, and Down turns
 * it back into a decimal.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Added_Process_Report_Fields_Fixed : DbMigration
    {
        public override void Up()
        {
            // Stored fractions are dropped in the conversion, so a value of 2.75 becomes 2.
            AlterColumn("dbo.Robots", "ExpectedProcessTime", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            AlterColumn("dbo.Robots", "ExpectedProcessTime", c => c.Decimal(nullable: false, precision: 18, scale: 2));
        }
    }
}
