/*
 * Entity Framework migration that replaces the self-referencing Scenario_Id link on Scenarios with
 * a separate ArchivedScenarios table, and Down reverses each step in mirrored order.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Archived_Scenario_Added : DbMigration
    {
        public override void Up()
        {
            // The column's foreign key and then its index are removed first, because the column
            // cannot be dropped while they still depend on it.
            DropForeignKey("dbo.Scenarios", "Scenario_Id", "dbo.Scenarios");
            DropIndex("dbo.Scenarios", new[] { "Scenario_Id" });
            // The archive table has its own identity key and no foreign key to Scenarios, and only
            // ArchivedBy and ArchivedAt are required strings or dates.
            CreateTable(
                "dbo.ArchivedScenarios",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ScenarioName = c.String(maxLength: 255),
                        ScenarioDescription = c.String(),
                        ExpeditionThreshold = c.Int(nullable: false),
                        OreRate = c.Double(nullable: false),
                        OreAmount = c.Int(nullable: false),
                        MoleContainment = c.Int(nullable: false),
                        MoleEscortNumber = c.Int(),
                        MoleRadarNumber = c.String(),
                        GravityWellStatus = c.DateTime(),
                        UserContext = c.Boolean(nullable: false),
                        MoleContext = c.Boolean(nullable: false),
                        CurrentRun = c.Int(nullable: false),
                        ArchivedBy = c.String(nullable: false),
                        ArchivedAt = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.Id);

            DropColumn("dbo.Scenarios", "Scenario_Id");
        }
        
        public override void Down()
        {
            // The column returns as a nullable int, so existing rows get null, and its former
            // values are not restored.
            AddColumn("dbo.Scenarios", "Scenario_Id", c => c.Int());
            // Dropping the table discards every archived row.
            DropTable("dbo.ArchivedScenarios");
            CreateIndex("dbo.Scenarios", "Scenario_Id");
            AddForeignKey("dbo.Scenarios", "Scenario_Id", "dbo.Scenarios", "Id");
        }
    }
}
