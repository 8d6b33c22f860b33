// Stand-in for Oracle.ManagedDataAccess.Client (package not served for net48): hands each call on to PostgreSQL through Npgsql; the connection string is passed through.
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleParameter
    {
        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public class OracleConnection : IDisposable
    {
        internal readonly NpgsqlConnection Connection;

        public OracleConnection(string connectionString)
        {
            Connection = new NpgsqlConnection(connectionString);
        }

        public void Open()
        {
            Connection.Open();
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }

    public class OracleCommand : IDisposable
    {
        internal readonly NpgsqlCommand Command;

        public OracleCommand(string commandText, OracleConnection connection)
        {
            Command = new NpgsqlCommand(commandText, connection.Connection);
        }

        public CommandType CommandType
        {
            get { return Command.CommandType; }
            set { Command.CommandType = value; }
        }

        /// <summary>
        /// A plain list here; Fill binds its entries to Npgsql by name, whereas ODP.NET's
        /// OracleCommand binds parameters by position unless BindByName is set.
        /// </summary>
        public List<OracleParameter> Parameters { get; } = new List<OracleParameter>();

        public void Dispose()
        {
            Command.Dispose();
        }
    }

    public class OracleDataAdapter
    {
        private readonly OracleCommand _command;

        public OracleDataAdapter(OracleCommand command)
        {
            _command = command;
        }

        /// <summary>
        /// Oracle's ':name' placeholders are also Npgsql's, so the SQL goes on unchanged.
        /// </summary>
        public int Fill(DataSet dataSet)
        {
            _command.Command.Parameters.Clear();
            foreach (OracleParameter p in _command.Parameters)
                _command.Command.Parameters.AddWithValue(p.ParameterName, p.Value ?? DBNull.Value);
            return new NpgsqlDataAdapter(_command.Command).Fill(dataSet);
        }
    }
}
