/*
 * Adds an optional self-referencing MainTag_Id key from Tags to Tags, and removes it on downgrade.
 */
namespace Ghost.Entity.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class MainTag_Added_To_Tag : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Tags", "MainTag_Id", c => c.Int());
            CreateIndex("dbo.Tags", "MainTag_Id");
            AddForeignKey("dbo.Tags", "MainTag_Id", "dbo.Tags", "Id");
        }
        
        public override void Down()
        {
            // The key and index are dropped before the column they depend on.
            DropForeignKey("dbo.Tags", "MainTag_Id", "dbo.Tags");
            DropIndex("dbo.Tags", new[] { "MainTag_Id" });
            DropColumn("dbo.Tags", "MainTag_Id");
        }
    }
}
