namespace Ghost.Entity.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Scenario_User_Relation : DbMigration, IMigrationMetadata
    {
        private readonly System.Resources.ResourceManager Resources = new System.Resources.ResourceManager(typeof(Scenario_User_Relation));
        
        string IMigrationMetadata.Id
        {
            get { return "201906270845360_Scenario_User_Relation"; }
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
            AddColumn("dbo.Users", "Scenario_Id", c => c.Int());
            CreateIndex("dbo.Users", "Scenario_Id");
            AddForeignKey("dbo.Users", "Scenario_Id", "dbo.Scenarios", "Id");
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.Users", "Scenario_Id", "dbo.Scenarios");
            DropIndex("dbo.Users", new[] { "Scenario_Id" });
            DropColumn("dbo.Users", "Scenario_Id");
        }
    }
}
