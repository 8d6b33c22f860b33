/*
 * Moves tagging from a single nullable Tag_Id column on Robots and Scenarios to three many-to-many
 * join tables that link Tags to Definitions, Robots and Scenarios. It also adds columns to
 * Configurations, gives each robot an optional link to an RpaServiceUsers row, and removes the
 * RpaServiceUsers columns RobotType, UserName and Password. Down undoes the same steps in roughly
 * reverse order, so each step has a mirror there.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class PublishFor220223 : DbMigration
    {
        /// <summary>
        /// The foreign keys and indexes on Tag_Id come off first. SQL Server will not drop a column
        /// that a constraint or index still uses, so DropColumn on Tag_Id near the end would fail
        /// if these steps were missing or moved after it.
        /// </summary>
        public override void Up()
        {
            DropForeignKey("dbo.Robots", "Tag_Id", "dbo.Tags");
            DropForeignKey("dbo.Scenarios", "Tag_Id", "dbo.Tags");
            DropIndex("dbo.Robots", new[] { "Tag_Id" });
            DropIndex("dbo.Scenarios", new[] { "Tag_Id" });
            // Each join table has a composite primary key, so a tag and item pair can appear only
            // once. Cascade delete removes the link rows when either the tag or the linked item is
            // deleted. Both columns also get their own index for lookups from either side.
            CreateTable(
                "dbo.TagDefinitions",
                c => new
                    {
                        Tag_Id = c.Int(nullable: false),
                        Definition_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.Tag_Id, t.Definition_Id })
                .ForeignKey("dbo.Tags", t => t.Tag_Id, cascadeDelete: true)
                .ForeignKey("dbo.Definitions", t => t.Definition_Id, cascadeDelete: true)
                .Index(t => t.Tag_Id)
                .Index(t => t.Definition_Id);
            
            CreateTable(
                "dbo.TagRobots",
                c => new
                    {
                        Tag_Id = c.Int(nullable: false),
                        Robot_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.Tag_Id, t.Robot_Id })
                .ForeignKey("dbo.Tags", t => t.Tag_Id, cascadeDelete: true)
                .ForeignKey("dbo.Robots", t => t.Robot_Id, cascadeDelete: true)
                .Index(t => t.Tag_Id)
                .Index(t => t.Robot_Id);
            
            CreateTable(
                "dbo.TagScenarios",
                c => new
                    {
                        Tag_Id = c.Int(nullable: false),
                        Scenario_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.Tag_Id, t.Scenario_Id })
                .ForeignKey("dbo.Tags", t => t.Tag_Id, cascadeDelete: true)
                .ForeignKey("dbo.Scenarios", t => t.Scenario_Id, cascadeDelete: true)
                .Index(t => t.Tag_Id)
                .Index(t => t.Scenario_Id);
            
            // These two columns are non-nullable, so rows that already exist need a value for them
            // when the columns are added.
            AddColumn("dbo.Configurations", "ClientType", c => c.Int(nullable: false));
            AddColumn("dbo.Configurations", "IsEncrypted", c => c.Boolean(nullable: false));
            // A maxLength of 500 gives a bounded string column, while Version uses c.String() with
            // no length.
            AddColumn("dbo.Robots", "NtPassword", c => c.String(maxLength: 500));
            AddColumn("dbo.Robots", "Version", c => c.String());
            // This column is nullable, so existing robots start with no service user and a robot
            // may stay unlinked.
            AddColumn("dbo.Robots", "RpaServiceUser_Id", c => c.Int());
            AddColumn("dbo.RpaServiceUsers", "MachineName", c => c.String());
            // The index and the foreign key are both created after the column they refer to.
            CreateIndex("dbo.Robots", "RpaServiceUser_Id");
            AddForeignKey("dbo.Robots", "RpaServiceUser_Id", "dbo.RpaServiceUsers", "Id");
            // Every Tag_Id constraint and index was dropped at the start of Up, so these columns
            // can now be removed.
            DropColumn("dbo.Robots", "Tag_Id");
            DropColumn("dbo.Scenarios", "Tag_Id");
            DropColumn("dbo.RpaServiceUsers", "RobotType");
            DropColumn("dbo.RpaServiceUsers", "UserName");
            DropColumn("dbo.RpaServiceUsers", "Password");
        }
        
        public override void Down()
        {
            // Down restores these columns empty, because the values dropped in Up are gone and are
            // not brought back.
            AddColumn("dbo.RpaServiceUsers", "Password", c => c.String());
            AddColumn("dbo.RpaServiceUsers", "UserName", c => c.String());
            AddColumn("dbo.RpaServiceUsers", "RobotType", c => c.Int(nullable: false));
            AddColumn("dbo.Scenarios", "Tag_Id", c => c.Int());
            AddColumn("dbo.Robots", "Tag_Id", c => c.Int());
            // The join tables' constraints and indexes come off before DropTable below, in the
            // same order of steps that Up uses.
            DropForeignKey("dbo.TagScenarios", "Scenario_Id", "dbo.Scenarios");
            DropForeignKey("dbo.TagScenarios", "Tag_Id", "dbo.Tags");
            DropForeignKey("dbo.TagRobots", "Robot_Id", "dbo.Robots");
            DropForeignKey("dbo.TagRobots", "Tag_Id", "dbo.Tags");
            DropForeignKey("dbo.TagDefinitions", "Definition_Id", "dbo.Definitions");
            DropForeignKey("dbo.TagDefinitions", "Tag_Id", "dbo.Tags");
            DropForeignKey("dbo.Robots", "RpaServiceUser_Id", "dbo.RpaServiceUsers");
            DropIndex("dbo.TagScenarios", new[] { "Scenario_Id" });
            DropIndex("dbo.TagScenarios", new[] { "Tag_Id" });
            DropIndex("dbo.TagRobots", new[] { "Robot_Id" });
            DropIndex("dbo.TagRobots", new[] { "Tag_Id" });
            DropIndex("dbo.TagDefinitions", new[] { "Definition_Id" });
            DropIndex("dbo.TagDefinitions", new[] { "Tag_Id" });
            DropIndex("dbo.Robots", new[] { "RpaServiceUser_Id" });
            DropColumn("dbo.RpaServiceUsers", "MachineName");
            DropColumn("dbo.Robots", "RpaServiceUser_Id");
            DropColumn("dbo.Robots", "Version");
            DropColumn("dbo.Robots", "NtPassword");
            DropColumn("dbo.Configurations", "IsEncrypted");
            DropColumn("dbo.Configurations", "ClientType");
            DropTable("dbo.TagScenarios");
            DropTable("dbo.TagRobots");
            DropTable("dbo.TagDefinitions");
            // The single-tag indexes and foreign keys are rebuilt only after the join tables are
            // gone. This rebuilds the Tag_Id links that Up removed.
            CreateIndex("dbo.Scenarios", "Tag_Id");
            CreateIndex("dbo.Robots", "Tag_Id");
            AddForeignKey("dbo.Scenarios", "Tag_Id", "dbo.Tags", "Id");
            AddForeignKey("dbo.Robots", "Tag_Id", "dbo.Tags", "Id");
        }
    }
}
