#pragma warning disable CS1591

namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Alter_QueueDataItem_Add_ErrorMessage : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Alter_QueueDataItem_Add_ErrorMessage));
        
        public override void Up()
        {
            AddColumn("dbo.QueueDataItems", "ErrorMessage", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.QueueDataItems", "ErrorMessage");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "202112141317356_Alter_QueueDataItem_Add_ErrorMessage"; }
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
