/*
 * Creates the Reports table with an identity key and drops it on rollback; it defines no foreign
 * keys or indexes, so OrganizationId is a plain integer column.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Report_Added : DbMigration
    {
        public override void Up()
        {
            // Columns without nullable: false, such as Email, ReportSubject and StartDate, accept
            // nulls; CreatorMail is the only string column required to be non-null.
            CreateTable(
                "dbo.Reports",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Email = c.String(),
                        Name = c.String(),
                        ToleranceInDays = c.Int(nullable: false),
                        Title = c.String(),
                        ReportSubject = c.Int(),
                        Text = c.String(),
                        StartDate = c.DateTime(),
                        IsLocked = c.Boolean(nullable: false),
                        IsRemoved = c.Boolean(nullable: false),
                        OrganizationId = c.Int(nullable: false),
                        CreatorMail = c.String(nullable: false),
                        CreationDate = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            // Dropping the table discards every stored report row, since nothing copies them out
            // first.
            DropTable("dbo.Reports");
        }
    }
}
