namespace Ghost.Entity.Migrations {
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class Alter_Robot_NumberOfActivities_To_NumberOfRuns : IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Alter_Robot_NumberOfActivities_To_NumberOfRuns));
        
        string IMigrationMetadata.Id {
            get { return "201907081041387_Alter_Robot_NumberOfActivities_To_NumberOfRuns"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
