/*
 * Up adds a nullable string MailSendTo and a non-nullable int WorkingThreshold to Robots, and Down
 * drops both in reverse order, losing their values.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Mail_Properties_Add_Robot_Entity : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Robots", "MailSendTo", c => c.String());
            AddColumn("dbo.Robots", "WorkingThreshold", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Robots", "WorkingThreshold");
            DropColumn("dbo.Robots", "MailSendTo");
        }
    }
}
