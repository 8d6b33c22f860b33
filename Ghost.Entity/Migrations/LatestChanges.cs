namespace Ghost.Entity.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed class LatestChanges : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            CreateTable(
                "log.AuditLogs",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        RobotId = c.String(maxLength: 100),
                        ScenarioId = c.String(maxLength: 100),
                        StatusIndex = c.Int(nullable: false),
                        IsSystemRestart = c.Boolean(nullable: false),
                        Details = c.String(unicode: false),
                        ExceptionMessage = c.String(unicode: false),
                        ExceptionType = c.String(unicode: false),
                        ExceptionStackTrace = c.String(unicode: false),
                        AuditOn = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            AddColumn("dbo.Robots", "License", c => c.String());
            AddColumn("dbo.Robots", "PublicKey", c => c.String());
            AddColumn("dbo.Scenarios", "WorkingThreshold", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Scenarios", "WorkingThreshold");
            DropColumn("dbo.Robots", "PublicKey");
            DropColumn("dbo.Robots", "License");
            DropTable("log.AuditLogs");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "202404180955528_LatestChanges"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly ResourceManager Resources = new ResourceManager(typeof(LatestChanges));
    }
}
