/*
 * Creates the dbo.ScenarioFiles table in Up, linked to dbo.Scenarios through an optional
 * Scenario_Id foreign key with its own index. Down removes the key, the index and the table, in
 * that order.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Scenario_File_Entity : DbMigration
    {
        public override void Up()
        {
            // Id is an identity primary key, and Token_Status, Timestamp and Scenario_Id may be
            // null, but Note and Note_Timestamp are required, so every insert must supply them.
            CreateTable(
                "dbo.ScenarioFiles",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Entity_Unique_Id = c.Guid(nullable: false),
                        Identification = c.String(),
                        Filename = c.String(),
                        Token_Status = c.Int(),
                        Source = c.String(),
                        Timestamp = c.DateTime(),
                        Is_Root = c.Boolean(nullable: false),
                        Is_User_Editable = c.Boolean(nullable: false),
                        Create_User_Id = c.Int(nullable: false),
                        Note = c.String(nullable: false),
                        Note_Timestamp = c.DateTime(nullable: false),
                        Scenario_Id = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Scenarios", t => t.Scenario_Id)
                .Index(t => t.Scenario_Id);
            
        }
        
        public override void Down()
        {
            // Undoes Up in reverse, removing the constraint and the index built on Scenario_Id
            // before the table itself.
            DropForeignKey("dbo.ScenarioFiles", "Scenario_Id", "dbo.Scenarios");
            DropIndex("dbo.ScenarioFiles", new[] { "Scenario_Id" });
            DropTable("dbo.ScenarioFiles");
        }
    }
}
