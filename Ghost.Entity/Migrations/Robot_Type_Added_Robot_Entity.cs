/*
 * Up adds a non-nullable integer RobotType column to Robots, and Down drops it along with any
 * stored values.
 */
namespace Ghost.Entity.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Robot_Type_Added_Robot_Entity : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Robots", "RobotType", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Robots", "RobotType");
        }
    }
}
