/*
 * Entity Framework migration that adds notification categories and a many-to-many link between
 * categories and users. Up creates the category table first, then the link table whose foreign
 * keys point at it. Down undoes these steps in reverse order.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Added_NotificationCategory_Entity : DbMigration
    {
        public override void Up()
        {
            // Only Id and IsActive are non-nullable; the other code, name and
            // creator/modifier/deleter columns may be left null.
            CreateTable(
                "dbo.NotificationCategories",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        NotificationCategoryCode = c.String(),
                        NotificationCategoryName = c.String(),
                        CreatorUserId = c.Int(),
                        CreatorUserName = c.String(),
                        CreationTime = c.DateTime(),
                        LastModifierUserId = c.Int(),
                        IsActive = c.Boolean(nullable: false),
                        DeleterUserId = c.Int(),
                        DeleterUserName = c.String(),
                        DeletionTime = c.DateTime(),
                    })
                .PrimaryKey(t => t.Id);
            
            // The composite key allows each category-user pair only once. Cascade delete removes a
            // pair when either its category or its user row is deleted.
            CreateTable(
                "dbo.NotificationCategoryUsers",
                c => new
                    {
                        NotificationCategory_Id = c.Int(nullable: false),
                        User_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.NotificationCategory_Id, t.User_Id })
                .ForeignKey("dbo.NotificationCategories", t => t.NotificationCategory_Id, cascadeDelete: true)
                .ForeignKey("dbo.Users", t => t.User_Id, cascadeDelete: true)
                .Index(t => t.NotificationCategory_Id)
                .Index(t => t.User_Id);
            
        }
        
        public override void Down()
        {
            // Foreign keys and indexes go first, then the link table, so that categories are no
            // longer referenced when dropped.
            DropForeignKey("dbo.NotificationCategoryUsers", "User_Id", "dbo.Users");
            DropForeignKey("dbo.NotificationCategoryUsers", "NotificationCategory_Id", "dbo.NotificationCategories");
            DropIndex("dbo.NotificationCategoryUsers", new[] { "User_Id" });
            DropIndex("dbo.NotificationCategoryUsers", new[] { "NotificationCategory_Id" });
            DropTable("dbo.NotificationCategoryUsers");
            DropTable("dbo.NotificationCategories");
        }
    }
}
