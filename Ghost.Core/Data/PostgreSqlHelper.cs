using System.Data;
using Npgsql;

namespace Ghost.Core.Data
{
    /// <summary>Helper class for PostgreSQL data access.</summary>
    public class PostgreSqlHelper
    {
        private readonly string _connString;

        public PostgreSqlHelper(string connString)
        {
            _connString = connString;
        }

        /// <summary>
        /// Opens a connection, runs the command and fills a DataSet with its results.
        /// </summary>
        public DataSet ExecuteDataset(CommandType commandType, string commandText, params NpgsqlParameter[] commandParameters)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(_connString))
            using (NpgsqlCommand command = new NpgsqlCommand(commandText, connection))
            {
                command.CommandType = commandType;
                command.Parameters.AddRange(commandParameters);
                connection.Open();
                DataSet ds = new DataSet();
                new NpgsqlDataAdapter(command).Fill(ds);
                return ds;
            }
        }
    }
}
