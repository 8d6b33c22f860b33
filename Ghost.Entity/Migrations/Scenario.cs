namespace Ghost.Entity.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Scenario : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Scenario));
        
        string IMigrationMetadata.Id
        {
            get { return "201903061253086_Scenario"; }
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
                "dbo.Scenarios",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        FilePath = c.String(maxLength: 255),
                        Name = c.String(),
                        Frequency = c.Int(nullable: false),
                        Stock = c.Double(nullable: false),
                        ProjectId = c.Int(),
                        Comment = c.String(),
                        ModifiedDate = c.DateTime(),
                        IsArchived = c.Boolean(nullable: false),
                        IsLock = c.Boolean(nullable: false),
                        EntityStateId = c.Int(nullable: false),
                        OwnerId = c.String(nullable: false),
                        PublishDate = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            DropTable("dbo.Scenarios");
        }
    }
}
