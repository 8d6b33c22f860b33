/*
 * Adds a required integer Path column to dbo.Reports on upgrade, and Down drops that same column
 * to reverse it.
 */
namespace Ghost.Entity.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Update_Report_Entity : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Reports", "Path", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Reports", "Path");
        }
    }
}
