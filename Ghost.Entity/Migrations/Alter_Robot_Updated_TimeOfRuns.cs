/*
 * Removes the TimeOfRuns column from Robots, discarding its values; Down re-creates it as a
 * required time column without the old data.
 */
namespace Ghost.Entity.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Alter_Robot_Updated_TimeOfRuns : DbMigration
    {
        public override void Up()
        {
            DropColumn("dbo.Robots", "TimeOfRuns");
        }
        
        public override void Down()
        {
            AddColumn("dbo.Robots", "TimeOfRuns", c => c.Time(nullable: false));
        }
    }
}
