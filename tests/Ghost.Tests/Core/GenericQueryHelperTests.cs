using System;
using System.Configuration;
using System.Data;
using System.IO;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Helpers;
using Xunit;

namespace Ghost.Tests.Core
{
    public class GenericQueryHelperTests
    {
        /// <summary>The tenant ghost_pg has its own PostgreSQL connection string in App.config.</summary>
        [Fact]
        public void PostgreSql_RunsOnTheTenantsDatabase_WithNamedParameters()
        {
            DataSet ds = GenericQueryHelper.ExecDataset(DatabaseType.PostgreSQL, "SELECT @Name || '-' || CAST(@Id AS text) AS robot", new object[] { "@Name", "r", "@Id", 5 }, "ghost_pg");

            Assert.Equal("r-5", ds.Tables[0].Rows[0]["robot"]);
        }

        [Fact]
        public void Mssql_RunsOnTheTenantsSqliteFile()
        {
            using (var ado = new AdoHelper(ConnectionStringHelper.GetForTenantDatabaseIfExist("generic_query")))
            {
                ado.ExecNonQuery("DROP TABLE IF EXISTS Robots; CREATE TABLE Robots (Id INTEGER, Name TEXT); INSERT INTO Robots VALUES (5, 'r5'), (6, 'r6')");
            }

            DataSet ds = GenericQueryHelper.ExecDataset(DatabaseType.MSSQL, "SELECT Name FROM Robots WHERE Id = @ID", new object[] { "@ID", 6 }, "generic_query");

            Assert.Equal("r6", ((DataRow)Assert.Single(ds.Tables[0].Rows))["Name"]);
        }

        /// <summary>
        /// The Oracle branch reads GhostContext, the Oracle database in an Oracle installation's
        /// config; here it runs in an AppDomain whose config names the PostgreSQL that the Oracle
        /// stand-in hands on to.
        /// </summary>
        [Fact]
        public void Oracle_RunsOnGhostContext_ThroughTheStandIn()
        {
            string config = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(config, "<configuration><connectionStrings><add name=\"GhostContext\" connectionString=\""
                + ConfigurationManager.ConnectionStrings["ghost_pg"].ConnectionString + "\" /></connectionStrings></configuration>");
            // Left loaded: Mono 6.8 crashes unloading a domain that used Npgsql while this one has too.
            AppDomain domain = AppDomain.CreateDomain("oracle", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });

            domain.DoCallBack(RunOracleQuery);
            File.Delete(config);

            Assert.Equal("r-5", domain.GetData("robot"));
        }

        private static void RunOracleQuery()
        {
            DataSet ds = GenericQueryHelper.ExecDataset(DatabaseType.Oracle, "SELECT :Name || '-' || CAST(:Id AS text) AS robot", new object[] { "Name", "r", "Id", 5 }, null);
            AppDomain.CurrentDomain.SetData("robot", ds.Tables[0].Rows[0]["robot"]);
        }
    }
}
