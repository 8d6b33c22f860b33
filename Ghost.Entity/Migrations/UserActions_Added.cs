/*
 * Creates the dbo.UserActions table, which holds client, request and response fields keyed by an
 * identity Id, with optional links to scenarios and users. Up builds the table, its two foreign
 * keys and their indexes, and Down removes them in reverse order.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class UserActions_Added : DbMigration
    {
        public override void Up()
        {
            // ClientIpAddress allows 45 characters, enough for a textual IPv6 address. Scenario_Id
            // and User_Id are nullable, so a row can exist without a scenario or a user.
            CreateTable(
                "dbo.UserActions",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ClientIpAddress = c.String(maxLength: 45),
                        API = c.String(maxLength: 50),
                        RequestMethod = c.String(maxLength: 100),
                        RequestUri = c.String(maxLength: 100),
                        RequestContentType = c.String(maxLength: 100),
                        ResponseContentType = c.String(),
                        Host = c.String(maxLength: 255),
                        IsAuthenticatedRequest = c.Int(nullable: false),
                        AuthenticationType = c.String(nullable: false),
                        CreateDate = c.DateTime(nullable: false),
                        Scenario_Id = c.Int(),
                        User_Id = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Scenarios", t => t.Scenario_Id)
                .ForeignKey("dbo.Users", t => t.User_Id)
                .Index(t => t.Scenario_Id)
                .Index(t => t.User_Id);
        }
        
        public override void Down()
        {
            // The foreign keys go first, then the indexes on the same columns, and the table last,
            // mirroring Up in reverse.
            DropForeignKey("dbo.UserActions", "User_Id", "dbo.Users");
            DropForeignKey("dbo.UserActions", "Scenario_Id", "dbo.Scenarios");
            DropIndex("dbo.UserActions", new[] { "User_Id" });
            DropIndex("dbo.UserActions", new[] { "Scenario_Id" });
            DropTable("dbo.UserActions");
        }
    }
}
