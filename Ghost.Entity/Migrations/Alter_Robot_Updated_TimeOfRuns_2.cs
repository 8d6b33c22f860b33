/*
 * Adds TimeOfRuns back to Robots as a required double, replacing the time-typed column that
 * Alter_Robot_Updated_TimeOfRuns drops; Down removes it again.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Alter_Robot_Updated_TimeOfRuns_2 : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Robots", "TimeOfRuns", c => c.Double(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Robots", "TimeOfRuns");
        }
    }
}
