namespace Ghost.Entity.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class Scenario_Add_Tag : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Scenario_Add_Tag));
        
        string IMigrationMetadata.Id
        {
            get { return "202011181256303_Scenario_Add_Tag"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
