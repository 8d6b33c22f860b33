/*
 * Replaces the integer column NumberOfActivities on dbo.Robots with a new non-nullable integer
 * NumberOfRuns; Down swaps them back the same way.
 */
namespace Ghost.Entity.Migrations {
    using System.Data.Entity.Migrations;
    
    public sealed partial class Alter_Robot_NumberOfActivities_To_NumberOfRuns : DbMigration {
        public override void Up() {
            AddColumn("dbo.Robots", "NumberOfRuns", c => c.Int(nullable: false));
            // Values are not copied from NumberOfActivities before it is dropped.
            DropColumn("dbo.Robots", "NumberOfActivities");
        }
        
        public override void Down() {
            AddColumn("dbo.Robots", "NumberOfActivities", c => c.Int(nullable: false));
            DropColumn("dbo.Robots", "NumberOfRuns");
        }
    }
}
