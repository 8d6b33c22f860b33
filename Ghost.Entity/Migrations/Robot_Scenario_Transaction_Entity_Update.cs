/*
 * Makes the StartDate and EndDate columns of dbo.RobotScenarioTransactions nullable in Up, and
 * Down makes them required again, altering the columns in reverse order.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Robot_Scenario_Transaction_Entity_Update : DbMigration
    {
        public override void Up()
        {
            AlterColumn("dbo.RobotScenarioTransactions", "StartDate", c => c.DateTime());
            AlterColumn("dbo.RobotScenarioTransactions", "EndDate", c => c.DateTime());
        }
        
        public override void Down()
        {
            // Restoring NOT NULL fails while any row holds a null date, so such rows need values
            // before Down runs.
            AlterColumn("dbo.RobotScenarioTransactions", "EndDate", c => c.DateTime(nullable: false));
            AlterColumn("dbo.RobotScenarioTransactions", "StartDate", c => c.DateTime(nullable: false));
        }
    }
}
