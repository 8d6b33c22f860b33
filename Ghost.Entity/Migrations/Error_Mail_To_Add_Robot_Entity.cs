/*
 * Up splits the single MailSendTo address column on Robots into InfoMailSendTo and
 * ErrorMailSendTo, each starting with the old value.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Error_Mail_To_Add_Robot_Entity : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Robots", "InfoMailSendTo", c => c.String());
            AddColumn("dbo.Robots", "ErrorMailSendTo", c => c.String());
            // Addresses in MailSendTo are copied into both new columns before it is dropped.
            Sql("UPDATE dbo.Robots SET InfoMailSendTo = MailSendTo, ErrorMailSendTo = MailSendTo");
            // This drop must stay after the UPDATE, or the addresses would be gone before they are
            // copied.
            DropColumn("dbo.Robots", "MailSendTo");
        }
        
        public override void Down()
        {
            // No values are copied back, so MailSendTo is null for every row after Down.
            AddColumn("dbo.Robots", "MailSendTo", c => c.String());
            DropColumn("dbo.Robots", "ErrorMailSendTo");
            DropColumn("dbo.Robots", "InfoMailSendTo");
        }
    }
}
