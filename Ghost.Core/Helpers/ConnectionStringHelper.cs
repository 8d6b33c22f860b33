using System;
using System.Configuration;
using System.IO;
using Ghost.Core.Data;

namespace Ghost.Core.Helpers
{
    /// <summary>
    /// Hands out the SQLite connection strings of the databases in the DataFolder setting:
    /// one file per tenant (&lt;tenant&gt;.db) and the organization database (Ghost_Organization.db).
    /// A relative DataFolder is taken from the program folder; the folder is created if missing.
    /// Guids are stored as text (BinaryGUID=False), the form in which the EF6 provider compares them.
    /// </summary>
    public static class ConnectionStringHelper
    {
        /// <summary>
        /// A new organization database file gets its tables from OrganizationSchema.sql.
        /// </summary>
        public static string GetForGhostOrganizationDatabase()
        {
            string connectionString = GetConnectionString("Ghost_Organization");
            using (AdoHelper adoHelper = new AdoHelper(connectionString))
            {
                adoHelper.RunIfEmpty(typeof(ConnectionStringHelper).Assembly.GetManifestResourceStream("Ghost.Core.Helpers.OrganizationSchema.sql"));
            }
            return connectionString;
        }

        /// <summary>
        /// The tenant's SQLite file; a connection string named after the tenant in the config serves
        /// GenericQueryHelper's PostgreSQL reports only.
        /// </summary>
        public static string GetForTenantDatabaseIfExist(string tenant)
        {
            return GetConnectionString(tenant);
        }

        private static string GetConnectionString(string databaseName)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["DataFolder"] ?? "Data");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, databaseName + ".db");
            return "Data Source=" + file + ";BinaryGUID=False";
        }
    }
}
