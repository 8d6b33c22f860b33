/*
 * Renames the Robot–User join table to RobotUsers and rebuilds its composite key with Robot_Id
 * first. It also adds a UserDefinitions join table linking users to definitions, which deletes its
 * rows when either side is deleted. Down reverses each step in the opposite order.
 */
namespace Ghost.Entity.Migrations {
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class Definition_User_Relation : DbMigration {
        public override void Up() {
            RenameTable(name: "dbo.UserRobots", newName: "RobotUsers");
            // The existing key has to be dropped here so it can be re-added in the new column
            // order at the end of Up.
            DropPrimaryKey("dbo.RobotUsers");
            CreateTable(
                "dbo.UserDefinitions",
                c => new
                    {
                        User_Id = c.Int(nullable: false),
                        Definition_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.User_Id, t.Definition_Id })
                .ForeignKey("dbo.Users", t => t.User_Id, cascadeDelete: true)
                .ForeignKey("dbo.Definitions", t => t.Definition_Id, cascadeDelete: true)
                .Index(t => t.User_Id)
                .Index(t => t.Definition_Id);
            
            AddPrimaryKey("dbo.RobotUsers", new[] { "Robot_Id", "User_Id" });
        }
        
        public override void Down() {
            // The foreign keys and indexes on UserDefinitions are removed before the table itself
            // is dropped.
            DropForeignKey("dbo.UserDefinitions", "Definition_Id", "dbo.Definitions");
            DropForeignKey("dbo.UserDefinitions", "User_Id", "dbo.Users");
            DropIndex("dbo.UserDefinitions", new[] { "Definition_Id" });
            DropIndex("dbo.UserDefinitions", new[] { "User_Id" });
            DropPrimaryKey("dbo.RobotUsers");
            DropTable("dbo.UserDefinitions");
            // Restores the original key order, with User_Id first, before the table takes back its
            // old name.
            AddPrimaryKey("dbo.RobotUsers", new[] { "User_Id", "Robot_Id" });
            RenameTable(name: "dbo.RobotUsers", newName: "UserRobots");
        }
    }
}
