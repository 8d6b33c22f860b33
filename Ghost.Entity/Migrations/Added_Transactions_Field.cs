/*
 * Adds a required success count and error flag to dbo.RobotScenarioTransactions; rows already
 * present get 0 and false, and Down removes both columns.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Added_Transactions_Field : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.RobotScenarioTransactions", "SuccessProcessCount", c => c.Int(nullable: false));
            AddColumn("dbo.RobotScenarioTransactions", "IsError", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            // Columns are dropped in the reverse order of Up, so Down undoes Up step by step.
            DropColumn("dbo.RobotScenarioTransactions", "IsError");
            DropColumn("dbo.RobotScenarioTransactions", "SuccessProcessCount");
        }
    }
}
