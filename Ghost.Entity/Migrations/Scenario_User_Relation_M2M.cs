/*
 * Replaces the nullable Scenario_Id column, which let each user belong to at most one scenario,
 * with a ScenarioUsers join table keyed on both ids. That table deletes its rows when either the
 * scenario or the user is deleted. Down brings back the column, its index and its foreign key.
 */
namespace Ghost.Entity.Migrations {
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class Scenario_User_Relation_M2M : DbMigration {
        public override void Up() {
            // The foreign key and index on Users.Scenario_Id must go first, or the column drop at
            // the end of Up would fail.
            DropForeignKey("dbo.Users", "Scenario_Id", "dbo.Scenarios");
            DropIndex("dbo.Users", new[] { "Scenario_Id" });
            CreateTable(
                "dbo.ScenarioUsers",
                c => new
                    {
                        Scenario_Id = c.Int(nullable: false),
                        User_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.Scenario_Id, t.User_Id })
                .ForeignKey("dbo.Scenarios", t => t.Scenario_Id, cascadeDelete: true)
                .ForeignKey("dbo.Users", t => t.User_Id, cascadeDelete: true)
                .Index(t => t.Scenario_Id)
                .Index(t => t.User_Id);
            
            // Existing Scenario_Id values are not copied into ScenarioUsers before the column is
            // removed.
            DropColumn("dbo.Users", "Scenario_Id");
        }
        
        public override void Down() {
            // The restored column is nullable and starts empty, and ScenarioUsers rows are not
            // copied back into it.
            AddColumn("dbo.Users", "Scenario_Id", c => c.Int());
            DropForeignKey("dbo.ScenarioUsers", "User_Id", "dbo.Users");
            DropForeignKey("dbo.ScenarioUsers", "Scenario_Id", "dbo.Scenarios");
            DropIndex("dbo.ScenarioUsers", new[] { "User_Id" });
            DropIndex("dbo.ScenarioUsers", new[] { "Scenario_Id" });
            DropTable("dbo.ScenarioUsers");
            // The index and foreign key can only be recreated once the column exists again.
            CreateIndex("dbo.Users", "Scenario_Id");
            AddForeignKey("dbo.Users", "Scenario_Id", "dbo.Scenarios", "Id");
        }
    }
}
