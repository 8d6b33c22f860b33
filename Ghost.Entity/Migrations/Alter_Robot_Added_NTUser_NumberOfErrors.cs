/*
 * Changes the Robots table's schema: Up adds NumberOfErrors and NtUser and resizes three string
 * columns, and Down undoes each change in reverse order, restoring the earlier lengths.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Alter_Robot_Added_NTUser_NumberOfErrors : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Robots", "NumberOfErrors", c => c.Int(nullable: false));
            AddColumn("dbo.Robots", "NtUser", c => c.String(maxLength: 100));
            AlterColumn("dbo.Robots", "Description", c => c.String());
            // Shortening MacAddress and Domain fails on the database if stored values exceed 30 or
            // 50 characters.
            AlterColumn("dbo.Robots", "MacAddress", c => c.String(maxLength: 30));
            AlterColumn("dbo.Robots", "Domain", c => c.String(maxLength: 50));
        }
        
        public override void Down()
        {
            AlterColumn("dbo.Robots", "Domain", c => c.String());
            AlterColumn("dbo.Robots", "MacAddress", c => c.String());
            AlterColumn("dbo.Robots", "Description", c => c.String(maxLength: 200));
            DropColumn("dbo.Robots", "NtUser");
            DropColumn("dbo.Robots", "NumberOfErrors");
        }
    }
}
