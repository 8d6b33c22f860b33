using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;
namespace Ghost.Entity.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Updated_QueueData_Entities : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Updated_QueueData_Entities));

        string IMigrationMetadata.Id
        {
            get { return "202112141156065_Updated_QueueData_Entities"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        public override void Up()
        {
            CreateTable(
                "dbo.QueueDatas",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(),
                        Description = c.String(),
                        IsActive = c.Boolean(nullable: false),
                        Version = c.Int(),
                        NumberOfDays = c.Int(),
                        AverageMinimumDueDays = c.Int(),
                        AverageMaximumDueDays = c.Int(),
                        AverageUpperTolerance = c.Int(),
                        HashString = c.String(),
                        NumberOfRecords = c.Int(),
                        Code = c.String(),
                        DateCreated = c.DateTime(),
                        RowVersion = c.Boolean(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CompanyId = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false),
                        DateLastModified = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.QueueDataFiles",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        FileGuid = c.Guid(nullable: false),
                        Title = c.String(),
                        Extension = c.String(),
                        RecordOrder = c.Int(),
                        Description = c.String(),
                        DateCreated = c.DateTime(),
                        RowVersion = c.Boolean(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CompanyId = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false),
                        DateLastModified = c.DateTime(nullable: false),
                        QueueData_Id = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.QueueDatas", t => t.QueueData_Id)
                .Index(t => t.QueueData_Id);
            
            CreateTable(
                "dbo.QueueDataItems",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Limit = c.Int(nullable: false),
                        Name = c.String(),
                        Description = c.String(),
                        RangeMinimum = c.Int(nullable: false),
                        RangeMaximum = c.Int(nullable: false),
                        Code = c.String(),
                        DueDate = c.DateTime(),
                        UpperTolerance = c.DateTime(),
                        Sequence = c.Int(nullable: false),
                        Version = c.Int(),
                        HashString = c.String(),
                        DateCreated = c.DateTime(),
                        RowVersion = c.Boolean(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        CompanyId = c.Int(nullable: false),
                        CreatedBy = c.String(nullable: false),
                        DateLastModified = c.DateTime(nullable: false),
                        QueueData_Id = c.Int(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.QueueDatas", t => t.QueueData_Id)
                .Index(t => t.QueueData_Id);
            
            CreateTable(
                "dbo.QueueDataTags",
                c => new
                    {
                        QueueData_Id = c.Int(nullable: false),
                        Tag_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => new { t.QueueData_Id, t.Tag_Id })
                .ForeignKey("dbo.QueueDatas", t => t.QueueData_Id, cascadeDelete: true)
                .ForeignKey("dbo.Tags", t => t.Tag_Id, cascadeDelete: true)
                .Index(t => t.QueueData_Id)
                .Index(t => t.Tag_Id);
            
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.QueueDataTags", "Tag_Id", "dbo.Tags");
            DropForeignKey("dbo.QueueDataTags", "QueueData_Id", "dbo.QueueDatas");
            DropForeignKey("dbo.QueueDataItems", "QueueData_Id", "dbo.QueueDatas");
            DropForeignKey("dbo.QueueDataFiles", "QueueData_Id", "dbo.QueueDatas");
            DropIndex("dbo.QueueDataTags", new[] { "Tag_Id" });
            DropIndex("dbo.QueueDataTags", new[] { "QueueData_Id" });
            DropIndex("dbo.QueueDataItems", new[] { "QueueData_Id" });
            DropIndex("dbo.QueueDataFiles", new[] { "QueueData_Id" });
            DropTable("dbo.QueueDataTags");
            DropTable("dbo.QueueDataItems");
            DropTable("dbo.QueueDataFiles");
            DropTable("dbo.QueueDatas");
        }
    }
}
