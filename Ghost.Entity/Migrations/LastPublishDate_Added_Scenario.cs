/*
 * Adds a LastPublishDate column to Scenarios on upgrade and drops it on downgrade.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class LastPublishDate_Added_Scenario : DbMigration
    {
        public override void Up()
        {
            // It is not nullable, so every scenario row must hold a date.
            AddColumn("dbo.Scenarios", "LastPublishDate", c => c.DateTime(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Scenarios", "LastPublishDate");
        }
    }
}
