namespace Ghost.Entity.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class Robot_RunTime_Scenario_RunCount : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Robot_RunTime_Scenario_RunCount));
        
        string IMigrationMetadata.Id
        {
            get { return "201907241300417_Robot_RunTime_Scenario_RunCount"; }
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
