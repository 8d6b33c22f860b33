namespace Ghost.Entity.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Linq;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class RobotActions : DbMigration, IMigrationMetadata
    {
        private readonly System.Resources.ResourceManager Resources = new System.Resources.ResourceManager(typeof(RobotActions));
        
        string IMigrationMetadata.Id
        {
            get { return "201905211309064_RobotActions"; }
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
            CreateTable(
                "dbo.RobotActions",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(),
                        ConcatName = c.String(),
                        State = c.String(),
                        Execution = c.Int(),
                        Description = c.String(),
                        CreatedDate = c.DateTime(),
                        Deleted = c.Boolean(nullable: false),
                        Active = c.Boolean(nullable: false),
                        Script_Id = c.Int(nullable: false),
                        Sort = c.String(nullable: false),
                        UpdatedDate = c.DateTime(nullable: false),
                        Robot_Id = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Robots", t => t.Robot_Id)
                .Index(t => t.Robot_Id);
            
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.RobotActions", "Robot_Id", "dbo.Robots");
            DropIndex("dbo.RobotActions", new[] { "Robot_Id" });
            DropTable("dbo.RobotActions");
        }
    }
}
