/*
 * Adds two optional string columns, MacAddress and ActivityType, to dbo.UserActions, and drops
 * them again on downgrade.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class UserActions_Entity_Update : DbMigration
    {
        public override void Up()
        {
            // Both columns are nullable, so existing rows get null, with limits of 30 and 50
            // characters.
            AddColumn("dbo.UserActions", "MacAddress", c => c.String(maxLength: 30));
            AddColumn("dbo.UserActions", "ActivityType", c => c.String(maxLength: 50));
        }
        
        public override void Down()
        {
            DropColumn("dbo.UserActions", "ActivityType");
            DropColumn("dbo.UserActions", "MacAddress");
        }
    }
}
