/*
 * Runs ODBCHelper against a PostgreSQL database reached through the GhostTest data source, and
 * checks GetDSN against a registry key built and torn down by the test itself. The first test
 * keeps one helper for all its calls, so the temp table and both transactions share one
 * connection.
 */
using System;
using System.Data;
using Microsoft.Win32;
using Ghost.Core.Data;
using Xunit;

namespace Ghost.Tests.Core
{
    /// <summary>Through unixODBC and odbc-postgresql to the PostgreSQL of .ci/servers.sh.</summary>
    public class OdbcHelperTests
    {
        /// <summary>
        /// The data source name GhostTest must already be set up in the ODBC configuration.
        /// </summary>
        private const string ConnectionString = "DSN=GhostTest;UID=ghosttest;PWD=ghosttest";

        [Fact]
        public void QueriesNonQueriesAndTransaction_RunOnPostgreSql()
        {
            using (var odbc = new ODBCHelper(ConnectionString))
            {
                // A TEMP table exists only within its session. Every later statement must
                // therefore go through this same helper.
                odbc.ExecNonQuery("CREATE TEMP TABLE robots (name varchar(50))");
                // The SQL uses a positional ? placeholder, and the "@name" argument travels
                // alongside the value "r1".
                Assert.Equal(1, odbc.ExecNonQuery("INSERT INTO robots VALUES (?)", "@name", "r1"));
                odbc.BeginTransaction();
                odbc.ExecNonQuery("INSERT INTO robots VALUES (?)", "@name", "r2");
                // r2 is rolled back and r3 is committed, so the table ends with r1 and r3.
                odbc.Rollback();
                odbc.BeginTransaction();
                odbc.ExecNonQuery("INSERT INTO robots VALUES (?)", "@name", "r3");
                odbc.Commit();

                // PostgreSQL's COUNT(*) is a bigint, so the scalar is compared as 2L, not as the
                // int 2.
                Assert.Equal(2L, odbc.ExecScalar("SELECT COUNT(*) FROM robots"));
                // Excluding r1 leaves only r3, the row that was committed.
                DataTable table = odbc.ExecDataSet("SELECT name FROM robots WHERE name <> ?", "@name", "r1").Tables[0];
                Assert.Equal("r3", ((DataRow)Assert.Single(table.Rows))["name"]);
            }
        }

        [Fact]
        public void GetDSN_NoOdbcKeysOrNameNotListed_GivesNull()
        {
            // A fresh subkey name under HKCU for each run keeps runs apart. It is removed again in
            // finally.
            string baseName = "GhostTests\\" + Guid.NewGuid().ToString("N");
            try
            {
                using (RegistryKey baseKey = Registry.CurrentUser.CreateSubKey(baseName))
                {
                    // There are no ODBC keys at all under the base key yet, so the lookup gives
                    // null.
                    Assert.Null(ODBCHelper.GetDSN(baseKey, "Missing"));

                    using (RegistryKey sources = baseKey.CreateSubKey("SOFTWARE\\ODBC\\ODBC.INI\\ODBC Data Sources"))
                        sources.SetValue("GhostTest", "PostgreSQL Unicode");

                    // The Data Sources key now exists but lists only GhostTest. "Missing" still
                    // gives null.
                    Assert.Null(ODBCHelper.GetDSN(baseKey, "Missing"));
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(baseName);
            }
        }
    }
}
