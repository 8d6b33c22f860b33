/*
 * Adds an optional Description of up to 255 characters to both Scenarios and ArchivedScenarios,
 * and drops both on downgrade.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Scenario_Description_Added : DbMigration
    {
        public override void Up()
        {
            // Both tables get the same column definition.
            AddColumn("dbo.ArchivedScenarios", "Description", c => c.String(maxLength: 255));
            AddColumn("dbo.Scenarios", "Description", c => c.String(maxLength: 255));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Scenarios", "Description");
            DropColumn("dbo.ArchivedScenarios", "Description");
        }
    }
}
