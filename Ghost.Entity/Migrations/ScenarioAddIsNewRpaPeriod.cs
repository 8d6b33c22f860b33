namespace Ghost.Entity.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class ScenarioAddIsNewRpaPeriod : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AddColumn("dbo.Scenarios", "IsNewRpaPeriod", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Scenarios", "IsNewRpaPeriod");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "202305041049498_ScenarioAddIsNewRpaPeriod"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly ResourceManager Resources = new ResourceManager(typeof(ScenarioAddIsNewRpaPeriod));
    }
}
