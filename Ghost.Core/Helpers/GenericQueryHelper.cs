/*
 * Runs a text query against the database picked by the DatabaseType value and returns the rows as
 * a DataSet. Parameters arrive as one flat array of alternating names and values. The Oracle and
 * PostgreSQL branches pair these into provider parameter objects, while the MSSQL branch passes
 * the flat array to AdoHelper unchanged. Connection strings come from ConnectionStringHelper or
 * the application configuration, depending on the branch and on runForBaseDb. Any other database
 * type returns an empty DataSet.
 */
using System;
using System.Configuration;
using System.Data;
using System.Security.Cryptography;
using System.Web;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Security;
using log4net;
using Npgsql;
using Oracle.ManagedDataAccess.Client;

namespace Ghost.Core.Helpers
{
    public static class GenericQueryHelper
    {        
        /// <summary>
        /// requiredParams layout is [name0, value0, name1, value1, ...], so {":id", 5} becomes one
        /// parameter named ":id" with value 5. runForBaseDb switches the MSSQL and PostgreSQL
        /// branches to the organization database, and the Oracle branch ignores both tenant and
        /// runForBaseDb.
        /// </summary>
        public static DataSet ExecDataset(DatabaseType databaseType, string query, object[] requiredParams, string tenant, bool runForBaseDb = false)
        {
            if (databaseType.Equals(DatabaseType.MSSQL))
            {
                var connectionString = "";
                if (runForBaseDb)
                {
                    connectionString = ConnectionStringHelper.GetForGhostOrganizationDatabase();
                }
                else
                {
                    connectionString = ConnectionStringHelper.GetForTenantDatabaseIfExist(tenant);
                }

                // The using block disposes the helper once the DataSet has been returned.
                using (AdoHelper adoHelper = new AdoHelper(connectionString,300))
                {
                    return adoHelper.ExecDataSet(query, requiredParams);
                }
            }
            else if (databaseType.Equals(DatabaseType.Oracle))
            {
                // Oracle always reads the GhostContext entry, whatever tenant is passed.
                var connectionString = ConfigurationManager.ConnectionStrings["GhostContext"].ConnectionString;
                var namedParameters = new OracleParameter[]
                {

                };
                if (requiredParams != null && requiredParams.Length > 0)
                {
                    // Half the array length gives one parameter per name/value pair; e.g. 4
                    // entries give 2 parameters, with k indexing parameters while j steps by 2.
                    namedParameters = new OracleParameter[requiredParams.Length / 2];
                    int k = 0;
                    for (int j = 0; j < requiredParams.Length; j += 2)
                    {
                        namedParameters[k] = new OracleParameter();
                        namedParameters[k].ParameterName = requiredParams[j].ToString();
                        namedParameters[k].Value = requiredParams[j + 1];
                        k++;
                    }
                    return OracleHelper.ExecuteDataset(connectionString, CommandType.Text,
                    query, namedParameters);
                }
                else
                {
                    // With no parameters, the empty array declared above is passed.
                    return OracleHelper.ExecuteDataset(connectionString, CommandType.Text,
                     query, namedParameters);
                }
            }
            else if (databaseType.Equals(DatabaseType.PostgreSQL))
            {
                var connectionString = "";
                if (runForBaseDb)
                {
                    connectionString = ConnectionStringHelper.GetForGhostOrganizationDatabase();
                }
                else
                {
                    // The tenant value is used directly as the configuration entry name.
                    connectionString = ConfigurationManager.ConnectionStrings[tenant].ConnectionString;
                }
                // Same pairing as the Oracle branch: a name at each even index and its value at
                // the following odd index.
                var namedParameters = new NpgsqlParameter[requiredParams.Length / 2];

                int i = 0;
                for (int j = 0; j < requiredParams.Length; j += 2)
                {
                    namedParameters[i] = new NpgsqlParameter();
                    namedParameters[i].ParameterName = requiredParams[j].ToString();
                    namedParameters[i].Value = requiredParams[j + 1];
                    i++;
                }

                PostgreSqlHelper postgreSqlHelper = new PostgreSqlHelper(connectionString);
                return postgreSqlHelper.ExecuteDataset(CommandType.Text,
                 query, namedParameters);
            }
            else { return new DataSet(); }
        }
       
    }
}
