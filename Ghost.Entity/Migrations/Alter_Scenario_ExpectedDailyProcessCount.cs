/*
 * Changes the Scenarios table's ExpectedDailyProcessCount column from a non-null int to a non-null
 * double when applied, and back to a non-null int when reverted.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Alter_Scenario_ExpectedDailyProcessCount : DbMigration
    {
        public override void Up()
        {
            AlterColumn("dbo.Scenarios", "ExpectedDailyProcessCount", c => c.Double(nullable: false));
        }
        
        public override void Down()
        {
            AlterColumn("dbo.Scenarios", "ExpectedDailyProcessCount", c => c.Int(nullable: false));
        }
    }
}
