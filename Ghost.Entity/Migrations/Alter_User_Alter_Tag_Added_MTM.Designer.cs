namespace Ghost.Entity.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class Alter_User_Alter_Tag_Added_MTM : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Alter_User_Alter_Tag_Added_MTM));

        string IMigrationMetadata.Id
        {
            get { return "202002120656058_Alter_User_Alter_Tag_Added_MTM"; }
        }

        string IMigrationMetadata.Source => null;

        string IMigrationMetadata.Target => Resources.GetString("Target");
    }
}
