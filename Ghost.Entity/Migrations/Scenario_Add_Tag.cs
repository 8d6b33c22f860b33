/*
 * Adds a nullable Tag_Id column to Scenarios, indexed and foreign-keyed to Tags.Id, and removes it
 * on revert.
 */
namespace Ghost.Entity.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Scenario_Add_Tag : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Scenarios", "Tag_Id", c => c.Int());
            CreateIndex("dbo.Scenarios", "Tag_Id");
            AddForeignKey("dbo.Scenarios", "Tag_Id", "dbo.Tags", "Id");
        }
        
        public override void Down()
        {
            // Reverses Up's order, so the column is dropped only after the key and index that use
            // it.
            DropForeignKey("dbo.Scenarios", "Tag_Id", "dbo.Tags");
            DropIndex("dbo.Scenarios", new[] { "Tag_Id" });
            DropColumn("dbo.Scenarios", "Tag_Id");
        }
    }
}
