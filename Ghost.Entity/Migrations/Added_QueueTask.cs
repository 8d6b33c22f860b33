/*
 * Creates the QueueTasks table on upgrade and removes it on downgrade, using Entity Framework
 * code-first migrations.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Added_QueueTask : DbMigration
    {
        public override void Up()
        {
            // Robot_Id is nullable, so a task may exist without a robot; when it is set it must
            // match a Robots row, and the index serves that lookup. Status is capped at 50
            // characters and Pid is required.
            CreateTable(
                "dbo.QueueTasks",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Status = c.String(maxLength: 50),
                        Type = c.String(),
                        Pid = c.Int(nullable: false),
                        Robot_Id = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Robots", t => t.Robot_Id)
                .Index(t => t.Robot_Id);
            
        }
        
        public override void Down()
        {
            // The key and index go before the table they sit on.
            DropForeignKey("dbo.QueueTasks", "Robot_Id", "dbo.Robots");
            DropIndex("dbo.QueueTasks", new[] { "Robot_Id" });
            DropTable("dbo.QueueTasks");
        }
    }
}
