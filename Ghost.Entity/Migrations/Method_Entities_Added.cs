/*
 * Adds a Methods table, two child tables (ArchivedMethods and MethodFiles) that each require a
 * parent Method, and a nullable Users.Method_Id link to it. Up creates the tables and then
 * attaches the Users column, index and foreign key. Down undoes this in reverse dependency order:
 * foreign keys first, then indexes, the column and the tables.
 */
namespace Ghost.Entity.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Method_Entities_Added : DbMigration
    {
        public override void Up()
        {
            // Each archived row needs a Method, since Method_Id is non-null, and it is deleted
            // along with that Method through the cascade; the index on Method_Id serves that
            // lookup.
            CreateTable(
                "dbo.ArchivedMethods",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ArchivePassword = c.String(maxLength: 255),
                        ArchiveFilePassword = c.String(),
                        ArchiveFileExtension = c.String(),
                        ArchiveExtractionOption = c.Int(nullable: false),
                        TargetDirectoryPath = c.String(),
                        SourceFilePath = c.String(),
                        ArchiveFileLockingState = c.Int(nullable: false),
                        ArchiveFileCompressionState = c.Int(nullable: false),
                        ArchiveFileSizeToDivide = c.String(),
                        IsActive = c.Boolean(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        Method_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Methods", t => t.Method_Id, cascadeDelete: true)
                .Index(t => t.Method_Id);
            
            // Methods is the parent of every foreign key in this migration; Guid, Name and both
            // user names are required and capped at 255 characters, while the two scan flags may
            // be null.
            CreateTable(
                "dbo.Methods",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        MethodType = c.Int(nullable: false),
                        Guid = c.String(nullable: false, maxLength: 255),
                        Name = c.String(nullable: false, maxLength: 255),
                        CreateUserName = c.String(nullable: false, maxLength: 255),
                        LastModifiedUserName = c.String(nullable: false, maxLength: 255),
                        UsersCount = c.Int(nullable: false),
                        MethodFilesCount = c.Int(nullable: false),
                        Description = c.String(),
                        BackupScanActive = c.Boolean(),
                        ScanFrequencyActive = c.Boolean(),
                    })
                .PrimaryKey(t => t.Id);
            
            // Both MethodId and Method_Id are non-null integers here, but only Method_Id gets the
            // foreign key and index, so MethodId holds whatever the application writes.
            CreateTable(
                "dbo.MethodFiles",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        RowGuid = c.Guid(nullable: false),
                        Name = c.String(),
                        Path = c.String(),
                        FileType = c.Int(),
                        Length = c.Long(),
                        LastModifiedDateTime = c.DateTime(),
                        Hide = c.Boolean(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        MethodId = c.Int(nullable: false),
                        FirstAppearanceDate = c.DateTime(),
                        Method_Id = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Methods", t => t.Method_Id, cascadeDelete: true)
                .Index(t => t.Method_Id);
            
            // Nullable, so existing Users rows get no Method_Id and the foreign key below accepts
            // them while Methods is still empty.
            AddColumn("dbo.Users", "Method_Id", c => c.Int());
            // The index is created before the foreign key, so the constraint's lookups on Users
            // are already indexed.
            CreateIndex("dbo.Users", "Method_Id");
            // With cascade delete, removing a Methods row also removes every Users row whose
            // Method_Id points to it; rows with a null Method_Id are unaffected.
            AddForeignKey("dbo.Users", "Method_Id", "dbo.Methods", "Id", cascadeDelete: true);
        }
        
        public override void Down()
        {
            // Constraints go first because a referenced table or indexed column can't be dropped
            // while a key still depends on it.
            DropForeignKey("dbo.Users", "Method_Id", "dbo.Methods");
            DropForeignKey("dbo.ArchivedMethods", "Method_Id", "dbo.Methods");
            DropForeignKey("dbo.MethodFiles", "Method_Id", "dbo.Methods");
            DropIndex("dbo.MethodFiles", new[] { "Method_Id" });
            DropIndex("dbo.Users", new[] { "Method_Id" });
            DropIndex("dbo.ArchivedMethods", new[] { "Method_Id" });
            // The column can be dropped only now that its foreign key and index are gone.
            DropColumn("dbo.Users", "Method_Id");
            // Once all three foreign keys are dropped, the tables no longer depend on one another,
            // so their drop order is free.
            DropTable("dbo.MethodFiles");
            DropTable("dbo.Methods");
            DropTable("dbo.ArchivedMethods");
        }
    }
}
