/*
 * Replaces the Method_Id column on Users, which linked each user to at most one method, with a
 * MethodUsers join table relating many methods to many users.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Method_User_Relation_Added : DbMigration
    {
        public override void Up()
        {
            // The old key and index on Users.Method_Id are removed first, since the column cannot
            // be dropped while they reference it.
            DropForeignKey("dbo.Users", "Method_Id", "dbo.Methods");
            DropIndex("dbo.Users", new[] { "Method_Id" });
            // The composite key allows each method-user pair only once, and deleting a method or a
            // user deletes its rows here.
            CreateTable(
                "dbo.MethodUsers",
                c => new
                    {
                        Method_Id = c.Int(nullable: false),
                        User_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.Method_Id, t.User_Id })
                .ForeignKey("dbo.Methods", t => t.Method_Id, cascadeDelete: true)
                .ForeignKey("dbo.Users", t => t.User_Id, cascadeDelete: true)
                .Index(t => t.Method_Id)
                .Index(t => t.User_Id);
            
            DropColumn("dbo.Users", "Method_Id");
        }
        
        public override void Down()
        {
            // Down re-adds Method_Id as nullable, removes the join table with its keys and
            // indexes, and only then restores the index and key on the column.
            AddColumn("dbo.Users", "Method_Id", c => c.Int());
            DropForeignKey("dbo.MethodUsers", "User_Id", "dbo.Users");
            DropForeignKey("dbo.MethodUsers", "Method_Id", "dbo.Methods");
            DropIndex("dbo.MethodUsers", new[] { "User_Id" });
            DropIndex("dbo.MethodUsers", new[] { "Method_Id" });
            DropTable("dbo.MethodUsers");
            CreateIndex("dbo.Users", "Method_Id");
            AddForeignKey("dbo.Users", "Method_Id", "dbo.Methods", "Id");
        }
    }
}
