using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace Ghost.Core.Data
{
    /// <summary>Helper class for SQLite data access; the SQLite twin of ODBCHelper.</summary>
    public class AdoHelper : IDisposable
    {
        /// <summary>
        /// The connection string used by the class.
        /// </summary>
        protected string _connString;

        /// <summary>
        /// The SQLiteConnection used by the class.
        /// </summary>
        protected SQLiteConnection _conn;

        /// <summary>
        /// Determines whether the object has been disposed of or not.
        /// </summary>
        protected bool _disposed;

        /// <summary>
        /// The Timeout property
        /// </summary>
        protected int _timeout;

        #region Constructors, Destructors

        /// <summary>
        /// Creates a new DataAccess helper instance using the supplied connection string and timeout value.
        /// Also initializes and opens a connection to the database.
        /// </summary>
        /// <param name="connString">The connection string.</param>
        /// <param name="timeout">The Command timeout to use (seconds).</param>
        public AdoHelper(string connString, int timeout = 300)
        {
            _connString = connString;
            _timeout = timeout;
            Connect();
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~AdoHelper()
        {
            Dispose(false);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Opens a connection to the database.
        /// </summary>
        protected void Connect()
        {
            _conn = new SQLiteConnection(_connString);
            _conn.Open();
        }

        /// <summary>
        /// Creates a SQLiteCommand object based on the supplied parameters.
        /// </summary>
        /// <param name="qry">The query string.</param>
        /// <param name="type">The CommandType i.e StoredProcedure or Text etc.</param>
        /// <param name="args">Variable number of parameters in name=>value format.</param>
        /// <returns>A SQLiteCommand object.</returns>
        public SQLiteCommand CreateCommand(string qry, CommandType type, params object[] args)
        {
            int i;
            SQLiteCommand cmd = new SQLiteCommand(qry, _conn);
            SQLiteParameter par;
            cmd.CommandType = type;
            cmd.CommandTimeout = _timeout;
            for (i = 0; i < args.Length; i++)
            {
                // Arguments come as a name followed by its value, or as a ready-made
                // SQLiteParameter. A name without '@' (e.g. "Id") gets it, so it matches @Id.
                if (args[i] is string && i < args.Length - 1)
                {
                    par = new SQLiteParameter();
                    string name = (string)args[i++];
                    par.ParameterName = name.StartsWith("@") || name.StartsWith(":") || name.StartsWith("$") ? name : "@" + name;
                    par.Value = args[i] ?? DBNull.Value;
                    cmd.Parameters.Add(par);
                }
                else if (args[i] is SQLiteParameter)
                    cmd.Parameters.Add((SQLiteParameter)args[i]);
                else
                    throw new ArgumentException("Invalid number or type of arguments supplied");
            }

            return cmd;
        }

        /// <summary>
        /// Creates a SQLiteCommand and returns the count of rows affected.
        /// </summary>
        /// <param name="qry">The query string.</param>
        /// <param name="args">Variable number of parameters in name=>value format.</param>
        /// <returns>Returns the count of rows affected.</returns>
        public int ExecNonQuery(string qry, params object[] args)
        {
            using (SQLiteCommand cmd = CreateCommand(qry, CommandType.Text, args))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates a SQLiteCommand and returns an object representing the first value
        /// in the first row in the result set. SQLite gives integers as Int64; one that fits
        /// in Int32 is returned as Int32, as SQL Server gives COUNT(*) and int columns.
        /// </summary>
        /// <param name="qry">The query string.</param>
        /// <param name="args">Variable number of parameters in Name=>Value format.</param>
        /// <returns>A System.Object representing the first row's first column.</returns>
        public object ExecScalar(string qry, params object[] args)
        {
            using (SQLiteCommand cmd = CreateCommand(qry, CommandType.Text, args))
            {
                object value = cmd.ExecuteScalar();
                if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
                    return (int)(long)value;
                return value;
            }
        }

        /// <summary>
        /// Creates a SQLiteCommand and returns the data reader of the command.
        /// </summary>
        /// <param name="qry">The query string.</param>
        /// <param name="args">Variable number of parameters in Name=>Value format.</param>
        /// <returns>A DbDataReader object.</returns>
        public DbDataReader ExecDataReader(string qry, params object[] args)
        {
            SQLiteCommand cmd = CreateCommand(qry, CommandType.Text, args);
            return cmd.ExecuteReader();
        }

        /// <summary>
        /// Creates a SQLiteCommand and Fills a DataSet with the results from the command.
        /// </summary>
        /// <param name="qry">The query string.</param>
        /// <param name="args">Variable number of parameters in Name=>Value format.</param>
        /// <returns>A DataSet with the results from the command.</returns>
        public DataSet ExecDataSet(string qry, params object[] args)
        {
            using (SQLiteCommand cmd = CreateCommand(qry, CommandType.Text, args))
            {
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd);
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                return ds;
            }
        }

        /// <summary>
        /// Runs the SQL script when the database has no tables yet (a new file).
        /// </summary>
        /// <param name="script">The script, e.g. an embedded resource.</param>
        /// <returns>Whether the script was run.</returns>
        public bool RunIfEmpty(Stream script)
        {
            if (Convert.ToInt32(ExecScalar("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'")) > 0)
                return false;

            using (var reader = new StreamReader(script))
            {
                ExecNonQuery(reader.ReadToEnd());
            }
            return true;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Standard <see cref="M:System.IDisposable.Dispose">IDisposable pattern.</see>
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Releases the resources used by this helper, disposing of the connection.</summary>
        /// <param name="disposing"><b>true</b>
        /// to release both managed and unmanaged resources; <b>false</b> to release
        /// only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;

            if (disposing)
            {
                if (_conn != null)
                {
                    _conn.Dispose();
                    _conn = null;
                }
            }

            _disposed = true;
        }

        #endregion
    }
}
