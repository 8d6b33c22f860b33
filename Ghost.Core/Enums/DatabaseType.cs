namespace Ghost.Core.Enums
{
    /// <summary>
    /// Numbering starts at 1, so default(DatabaseType) is 0 and matches no member.
    /// </summary>
    public enum DatabaseType
    {
        MSSQL=1,
        Oracle=2,
        PostgreSQL=3,
        GhostOrganization = MSSQL // the seeded reports' name for the same database
    }
}
