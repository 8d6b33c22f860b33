/*
 * Adds a required boolean IsEncrypted flag to the Definitions table; Down drops it, discarding any
 * stored flag values.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Definition_IsEncrypted_Added : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Definitions", "IsEncrypted", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Definitions", "IsEncrypted");
        }
    }
}
