/*
 * Creates dbo.ScenarioNumberOfRuns, whose rows may point to a robot and a scenario through indexed
 * foreign keys; Down removes the table together with those keys and indexes.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ScenarioNumberOfRun_Added : DbMigration
    {
        public override void Up()
        {
            // The database assigns Id as an identity key. Robot_Id and Scenario_Id are nullable,
            // so a row can exist without a robot or scenario, but any value given must exist in
            // dbo.Robots or dbo.Scenarios.
            CreateTable(
                "dbo.ScenarioNumberOfRuns",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        NumberOfRun = c.Int(nullable: false),
                        Message = c.Int(),
                        Params = c.String(),
                        LogList = c.DateTime(),
                        IsSaveReceivedRequestHeader = c.Boolean(nullable: false),
                        IsSaveReceivedRequestBody = c.Boolean(nullable: false),
                        ReceivedHttpStatusCode = c.Int(nullable: false),
                        ReceivedHtmlContent = c.String(nullable: false),
                        ReceivedDate = c.DateTime(nullable: false),
                        Robot_Id = c.Int(),
                        Scenario_Id = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Robots", t => t.Robot_Id)
                .ForeignKey("dbo.Scenarios", t => t.Scenario_Id)
                .Index(t => t.Robot_Id)
                .Index(t => t.Scenario_Id);
            
        }
        
        /// <summary>
        /// Dropping the table deletes every stored row.
        /// </summary>
        public override void Down()
        {
            // Steps run in the reverse order of Up: foreign keys first, then indexes, then the
            // table.
            DropForeignKey("dbo.ScenarioNumberOfRuns", "Scenario_Id", "dbo.Scenarios");
            DropForeignKey("dbo.ScenarioNumberOfRuns", "Robot_Id", "dbo.Robots");
            DropIndex("dbo.ScenarioNumberOfRuns", new[] { "Scenario_Id" });
            DropIndex("dbo.ScenarioNumberOfRuns", new[] { "Robot_Id" });
            DropTable("dbo.ScenarioNumberOfRuns");
        }
    }
}
