namespace Ghost.Entity.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Alter_Scenario_Added_Version : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Alter_Scenario_Added_Version));
        
        string IMigrationMetadata.Id
        {
            get { return "201904301223481_Alter_Scenario_Added_Version"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return Resources.GetString("Source"); }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            AddColumn("dbo.Scenarios", "ActiveVersion", c => c.Int(nullable: false));
            AddColumn("dbo.Scenarios", "TotalVersion", c => c.Int(nullable: false));
            AddColumn("dbo.Scenarios", "Scenario_Id", c => c.Int());
            CreateIndex("dbo.Scenarios", "Scenario_Id");
            AddForeignKey("dbo.Scenarios", "Scenario_Id", "dbo.Scenarios", "Id");
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.Scenarios", "Scenario_Id", "dbo.Scenarios");
            DropIndex("dbo.Scenarios", new[] { "Scenario_Id" });
            DropColumn("dbo.Scenarios", "Scenario_Id");
            DropColumn("dbo.Scenarios", "TotalVersion");
            DropColumn("dbo.Scenarios", "ActiveVersion");
        }
    }
}
