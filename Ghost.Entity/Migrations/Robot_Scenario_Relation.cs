/*
 * Creates the ScenarioRobots join table that links scenarios and robots many-to-many; Down removes
 * its foreign keys and indexes, then the table.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Robot_Scenario_Relation : DbMigration
    {
        public override void Up()
        {
            // The composite key lets each scenario–robot pair appear only once, and cascade delete
            // removes pair rows when either side is deleted.
            CreateTable(
                "dbo.ScenarioRobots",
                c => new
                    {
                        Scenario_Id = c.Int(nullable: false),
                        Robot_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.Scenario_Id, t.Robot_Id })
                .ForeignKey("dbo.Scenarios", t => t.Scenario_Id, cascadeDelete: true)
                .ForeignKey("dbo.Robots", t => t.Robot_Id, cascadeDelete: true)
                .Index(t => t.Scenario_Id)
                .Index(t => t.Robot_Id);
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.ScenarioRobots", "Robot_Id", "dbo.Robots");
            DropForeignKey("dbo.ScenarioRobots", "Scenario_Id", "dbo.Scenarios");
            // Indexes are found by column name, matching the Index calls in Up.
            DropIndex("dbo.ScenarioRobots", new[] { "Robot_Id" });
            DropIndex("dbo.ScenarioRobots", new[] { "Scenario_Id" });
            DropTable("dbo.ScenarioRobots");
        }
    }
}
