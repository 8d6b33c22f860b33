/*
 * Adds a required time column TimeOfRuns to Robots and a required integer NumberOfRuns to
 * Scenarios; Down drops both in reverse order of creation.
 */
namespace Ghost.Entity.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Robot_RunTime_Scenario_RunCount : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Robots", "TimeOfRuns", c => c.Time(nullable: false));
            AddColumn("dbo.Scenarios", "NumberOfRuns", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Scenarios", "NumberOfRuns");
            DropColumn("dbo.Robots", "TimeOfRuns");
        }
    }
}
