namespace Ghost.Entity.Migrations {
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class Scenario_User_Relation_M2M : IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Scenario_User_Relation_M2M));
        
        string IMigrationMetadata.Id {
            get { return "201906271028052_Scenario_User_Relation_M2M"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
