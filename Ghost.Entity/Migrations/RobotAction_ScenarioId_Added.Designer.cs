namespace Ghost.Entity.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class RobotAction_ScenarioId_Added : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(RobotAction_ScenarioId_Added));
        
        string IMigrationMetadata.Id
        {
            get { return "202001182000586_RobotAction_ScenarioId_Added"; }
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
