/*
 * Adds a nullable ScenarioId column to dbo.RobotActions with no foreign key or index, so rows
 * already present hold NULL.
 */
namespace Ghost.Entity.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class RobotAction_ScenarioId_Added : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.RobotActions", "ScenarioId", c => c.Int());
        }
        
        public override void Down()
        {
            DropColumn("dbo.RobotActions", "ScenarioId");
        }
    }
}
