/*
 * Up removes the run and error counters from Robots, the run counter from Scenarios, and the whole
 * ScenarioNumberOfRuns table, and Down puts the same schema back in reverse order. Each step in
 * Down undoes one step in Up, so the two methods must be kept in step when either is changed. Down
 * rebuilds structure only: counts and rows dropped by Up are not restored.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Dropped_Unnecessary_Entities : DbMigration
    {
        public override void Up()
        {
            // The foreign keys and indexes on ScenarioNumberOfRuns are removed first, and the
            // table itself goes last in Up.
            DropForeignKey("dbo.ScenarioNumberOfRuns", "Robot_Id", "dbo.Robots");
            DropForeignKey("dbo.ScenarioNumberOfRuns", "Scenario_Id", "dbo.Scenarios");
            DropIndex("dbo.ScenarioNumberOfRuns", new[] { "Robot_Id" });
            DropIndex("dbo.ScenarioNumberOfRuns", new[] { "Scenario_Id" });
            DropColumn("dbo.Robots", "NumberOfRuns");
            DropColumn("dbo.Robots", "NumberOfErrors");
            DropColumn("dbo.Robots", "TimeOfRuns");
            DropColumn("dbo.Scenarios", "NumberOfRuns");
            DropTable("dbo.ScenarioNumberOfRuns");
        }
        
        public override void Down()
        {
            // The table is created first so that the indexes and foreign keys added at the end
            // have a table to attach to. Its NumberOfRuns, Scenario_Id and Robot_Id columns are
            // nullable.
            CreateTable(
                "dbo.ScenarioNumberOfRuns",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Year = c.Int(nullable: false),
                        NumberOfRuns = c.Int(),
                        ModifiedBy = c.String(),
                        ModifiedOn = c.DateTime(),
                        IsDeleted = c.Boolean(nullable: false),
                        IsActive = c.Boolean(nullable: false),
                        Month = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false),
                        CreatedOn = c.DateTime(nullable: false),
                        Scenario_Id = c.Int(),
                        Robot_Id = c.Int(),
                    })
                .PrimaryKey(t => t.Id);
            
            // Unlike the recreated table's NumberOfRuns, these counter columns are non-nullable.
            AddColumn("dbo.Scenarios", "NumberOfRuns", c => c.Int(nullable: false));
            AddColumn("dbo.Robots", "TimeOfRuns", c => c.Double(nullable: false));
            AddColumn("dbo.Robots", "NumberOfErrors", c => c.Int(nullable: false));
            AddColumn("dbo.Robots", "NumberOfRuns", c => c.Int(nullable: false));
            // Indexes come before foreign keys here, the mirror of Up, where keys were dropped
            // before indexes.
            CreateIndex("dbo.ScenarioNumberOfRuns", "Scenario_Id");
            CreateIndex("dbo.ScenarioNumberOfRuns", "Robot_Id");
            AddForeignKey("dbo.ScenarioNumberOfRuns", "Scenario_Id", "dbo.Scenarios", "Id");
            AddForeignKey("dbo.ScenarioNumberOfRuns", "Robot_Id", "dbo.Robots", "Id");
        }
    }
}
