using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace Ghost.Core.Data
{
    /// <summary>Helper class for Oracle data access.</summary>
    public static class OracleHelper
    {
        /// <summary>
        /// Opens a connection, runs the command and fills a DataSet with its results.
        /// </summary>
        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params OracleParameter[] commandParameters)
        {
            using (OracleConnection connection = new OracleConnection(connectionString))
            using (OracleCommand command = new OracleCommand(commandText, connection))
            {
                command.CommandType = commandType;
                command.Parameters.AddRange(commandParameters);
                connection.Open();
                DataSet ds = new DataSet();
                new OracleDataAdapter(command).Fill(ds);
                return ds;
            }
        }
    }
}
