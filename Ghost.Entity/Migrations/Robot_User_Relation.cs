namespace Ghost.Entity.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Linq;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Robot_User_Relation : DbMigration, IMigrationMetadata
    {
        private readonly System.Resources.ResourceManager Resources = new System.Resources.ResourceManager(typeof(Robot_User_Relation));
        
        string IMigrationMetadata.Id
        {
            get { return "201906170728241_Robot_User_Relation"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            RenameTable(name: "dbo.UserRoles", newName: "RoleUsers");
            DropPrimaryKey("dbo.RoleUsers");
            CreateTable(
                "dbo.UserRobots",
                c => new
                    {
                        User_Id = c.Int(nullable: false),
                        Robot_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.User_Id, t.Robot_Id })
                .ForeignKey("dbo.Users", t => t.User_Id, cascadeDelete: true)
                .ForeignKey("dbo.Robots", t => t.Robot_Id, cascadeDelete: true)
                .Index(t => t.User_Id)
                .Index(t => t.Robot_Id);
            
            AddPrimaryKey("dbo.RoleUsers", new[] { "Role_Id", "User_Id" });
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.UserRobots", "Robot_Id", "dbo.Robots");
            DropForeignKey("dbo.UserRobots", "User_Id", "dbo.Users");
            DropIndex("dbo.UserRobots", new[] { "Robot_Id" });
            DropIndex("dbo.UserRobots", new[] { "User_Id" });
            DropPrimaryKey("dbo.RoleUsers");
            DropTable("dbo.UserRobots");
            AddPrimaryKey("dbo.RoleUsers", new[] { "User_Id", "Role_Id" });
            RenameTable(name: "dbo.RoleUsers", newName: "UserRoles");
        }
    }
}
