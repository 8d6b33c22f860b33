/*
 * Adds a join table that links tags and users many-to-many, with one row per tag-user pair, and
 * removes it again on rollback.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Alter_User_Alter_Tag_Added_MTM : DbMigration
    {
        public override void Up()
        {
            // The composite key allows each tag-user pair only once, and cascade delete removes a
            // pair's rows when either its tag or its user is deleted.
            CreateTable(
                "dbo.TagUsers",
                c => new
                    {
                        Tag_Id = c.Int(nullable: false),
                        User_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.Tag_Id, t.User_Id })
                .ForeignKey("dbo.Tags", t => t.Tag_Id, cascadeDelete: true)
                .ForeignKey("dbo.Users", t => t.User_Id, cascadeDelete: true)
                .Index(t => t.Tag_Id)
                .Index(t => t.User_Id);
        }
        
        public override void Down()
        {
            // Foreign keys and indexes are dropped before the table, in the reverse of their
            // creation in Up.
            DropForeignKey("dbo.TagUsers", "User_Id", "dbo.Users");
            DropForeignKey("dbo.TagUsers", "Tag_Id", "dbo.Tags");
            DropIndex("dbo.TagUsers", new[] { "User_Id" });
            DropIndex("dbo.TagUsers", new[] { "Tag_Id" });
            DropTable("dbo.TagUsers");
        }
    }
}
