namespace Ghost.Entity.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Scenario_AttributeChange : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Scenario_AttributeChange));
        
        string IMigrationMetadata.Id
        {
            get { return "201905020557309_Scenario_AttributeChange"; }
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
            AddColumn("dbo.Scenarios", "Version", c => c.Int(nullable: false));
            DropColumn("dbo.Scenarios", "TotalVersion");
        }
        
        public override void Down()
        {
            AddColumn("dbo.Scenarios", "TotalVersion", c => c.Int(nullable: false));
            DropColumn("dbo.Scenarios", "Version");
        }
    }
}
