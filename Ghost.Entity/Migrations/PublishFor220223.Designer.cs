namespace Ghost.Entity.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class PublishFor220223 : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(PublishFor220223));
        
        string IMigrationMetadata.Id
        {
            get { return "202302220756517_PublishFor220223"; }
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
