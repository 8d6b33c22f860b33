using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Linq;

namespace Ghost.Core.Data
{
    /// <summary>Helper class for Odbc data access.</summary>
    public class ODBCHelper : IDisposable
    {
        /// <summary>
        /// The connection string used by the class.
        /// </summary>
        public static string ConnectionString { get; set; }

        /// <summary>
        /// The connection string used by the class.
        /// </summary>
        protected string _connString;

        /// <summary>
        /// The OdbcConnection used by the class.
        /// </summary>
        protected OdbcConnection _conn;

        /// <summary>
        /// The OdbcTransaction object used by this Class.
        /// </summary>
        protected OdbcTransaction _trans;

        /// <summary>
        /// Determines whether the object has been disposed of or not.
        /// </summary>
        protected bool _disposed;

        /// <summary>
        /// The Timeout property
        /// </summary>
        protected int _timeout;

        /// <summary>
        /// The transaction currently in progress, if any.
        /// </summary>
        public OdbcTransaction Transaction
        {
            get { return _trans; }
        }

        #region Constructors, Destructors

        /// <summary>
        /// Creates a new DataAccess helper instance using the static ConnectionString.
        /// Also initializes and opens a connection to the database.
        /// </summary>
        public ODBCHelper()
        {
            // The static ConnectionString is copied once here, so changing it later does not
            // affect existing instances. This constructor leaves _timeout at 0, which
            // CommandTimeout treats as no limit.
            _connString = ODBCHelper.ConnectionString;
            Connect();
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~ODBCHelper()
        {
            Dispose(false);
        }

        /// <summary>
        /// Opens a separate short-lived connection only to test the string. A connection that
        /// cannot open throws from Open, not returning false. The using block closes it either way.
        /// </summary>
        public static bool ConnectDb(string connectionString)
        {
            using (var c = new OdbcConnection(connectionString))
            {
                c.Open();
                if (c.State == ConnectionState.Open)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Creates a new DataAccess helper instance using the supplied connection string and timeout value.
        /// Also initializes and opens a connection to the database.
        /// </summary>
        /// <param name="connString">The connection string.</param>
        /// <param name="timeout">The Command timeout to use (seconds).</param>
        public ODBCHelper(string connString, int timeout = 300)
        {
            _connString = connString;
            _timeout = timeout;
            // The connection is opened in the constructor, so a failure to open throws out of the
            // constructor and no instance is returned.
            Connect();
        }
	
        #endregion

        #region Methods

        /// <summary>
        /// Opens a connection to the database.
        /// </summary>
        protected void Connect()
        {
            _conn = new OdbcConnection(_connString);
            _conn.Open();
        }
    
        /// <summary>
        /// Creates a OdbcCommand object based on the supplied parameters.
        /// </summary>
        /// <param name="qry">The query string.</param>
        /// <param name="type">The CommandType i.e StoredProcedure or Text etc.</param>
        /// <param name="args">Variable number of parameters in name=>value format.</param>
        /// <returns>An OdbcCommand object.</returns>
        public OdbcCommand CreateCommand(string qry, CommandType type, params object[] args)
        {
            int i;
            OdbcCommand cmd = new OdbcCommand(qry, _conn);
            OdbcParameter par;
            // While a transaction is pending on the connection, every command must carry it;
            // ADO.NET rejects a command run on that connection without it.
            if(_trans != null)
                cmd.Transaction = _trans;
            cmd.CommandType = type;
            cmd.CommandTimeout = _timeout;
            for (i = 0; i < args.Length; i++)
            {
                // Arguments come either as a name followed by its value or as a ready-made
                // OdbcParameter. For example, ("@id", 5, p) adds @id=5 and then p. A string in
                // last place has no value to pair with, so it falls through to the exception.
                if (args[i] is string && i < args.Length - 1)
                {
                    par = new OdbcParameter();
                    // The i++ here consumes the value slot, so a string value such as ("@a", "x")
                    // is taken as the value and not read as the next name.
                    par.ParameterName = (string)args[i++];
                    par.Value = args[i];
                    cmd.Parameters.Add(par);
                }
                else if (args[i] is OdbcParameter)
                    cmd.Parameters.Add((OdbcParameter)args[i]);
                else
                    throw new ArgumentException("Invalid number or type of arguments supplied");
            }

            return cmd;
        }

        /// <summary>
        /// Creates a OdbcCommand and returns the count of rows affected.
        /// </summary>
        /// <param name="qry">The query string.</param>
        /// <param name="args">Variable number of parameters in name=>value format.</param>
        /// <returns>Returns the count of rows affected.</returns>
        public int ExecNonQuery(string qry, params object[] args)
        {
            using (OdbcCommand cmd = CreateCommand(qry, CommandType.Text, args))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates a OdbcCommand StoredProcedure and returns the count of rows affected.
        /// </summary>
        /// <param name="proc">The stored procedure name.</param>
        /// <param name="args">Variable number of parameters in name=>value format.</param>
        /// <returns>Returns the count of rows affected.</returns>
        public int ExecNonQueryProc(string proc, params object[] args)
        {
            using (OdbcCommand cmd = CreateCommand(proc, CommandType.StoredProcedure, args))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates a OdbcCommand and returns an object representing the first value
        /// in the first row in the result set.
        /// </summary>
        /// <param name="qry">The query string.</param>
        /// <param name="args">Variable number of parameters in Name=>Value format.</param>
        /// <returns>A System.Object representing the first row's first column.</returns>
        public object ExecScalar(string qry, params object[] args)
        {
            using (OdbcCommand cmd = CreateCommand(qry, CommandType.Text, args))
            {
                // Follows ExecuteScalar: null when there are no rows, DBNull when the first column
                // of the first row is null.
                return cmd.ExecuteScalar();
            }
        }

        public object ExecScalarProc(string qry, params object[] args)
        {
            using (OdbcCommand cmd = CreateCommand(qry, CommandType.StoredProcedure, args))
            {
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Creates a OdbcCommand and returns an OdbcDataReader returned by the command.
        /// </summary>
        /// <param name="qry">The query string.</param>
        /// <param name="args">Variable number of parameters in Name=>Value format.</param>
        /// <returns>An OdbcDataReader object.</returns>
        public OdbcDataReader ExecDataReader(string qry, params object[] args)
        {
            using (OdbcCommand cmd = CreateCommand(qry, CommandType.Text, args))
            {
               return cmd.ExecuteReader(); 
            }
        }

        public OdbcDataReader ExecDataReaderProc(string proc, params object[] args)
        {
            using (OdbcCommand cmd = CreateCommand(proc, CommandType.StoredProcedure, args))
            {
                return cmd.ExecuteReader();
            }
        }

        /// <summary>
        /// Creates a OdbcCommand and Fills a DataSet with the results from the command.
        /// </summary>
        /// <param name="qry">The query string.</param>
        /// <param name="args">Variable number of parameters in Name=>Value format.</param>
        /// <returns>A DataSet with the results from the command.</returns>
        public DataSet ExecDataSet(string qry, params object[] args)
        {
            using (OdbcCommand cmd = CreateCommand(qry, CommandType.Text, args))
            {
                OdbcDataAdapter adapter = new OdbcDataAdapter(cmd);
                DataSet ds = new DataSet();
                // Fill leaves an already open connection open; each result set returned becomes
                // one table in the DataSet.
                adapter.Fill(ds);
                return ds;
            }
        }

        public DataSet ExecDataSetProc(string proc, params object[] args)
        {
            using (OdbcCommand cmd = CreateCommand(proc, CommandType.StoredProcedure, args))
            {
                OdbcDataAdapter adapter = new OdbcDataAdapter(cmd);
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                return ds;
            }
        }

        /// <summary>
        /// Rolls back any transaction in progress and begins a new OdbcTransaction.
        /// </summary> /// 
        /// <returns>The transction object being used</returns>
        public OdbcTransaction BeginTransaction()
        {
            // rollback the current transaction
            Rollback();

            // begin a new transaction
            _trans = _conn.BeginTransaction();

            // Any earlier uncommitted work was rolled back above, so at most one transaction is
            // held per helper.
            return Transaction;
        }
    
        /// <summary>
        /// Commits the current transaction.
        /// </summary>
        public void Commit()
        {
            if (_trans != null)
            {
                _trans.Commit();
                // Clearing the field stops later commands from being bound to a finished
                // transaction, and makes a second Commit or Rollback a no-op.
                _trans = null;
            }
        }

        /// <summary>
        /// Rolls back the current transaction.
        /// </summary> 
        public void Rollback()
        {
            if (_trans != null)
            {
                _trans.Rollback();
                _trans = null;
            }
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

        /// <summary>Releases the resources used by this helper, 
        /// rolling back any open transaction and disposing of the connection.</summary>
        /// <param name="disposing"><b>true</b> 
        /// to release both managed and unmanaged resources; <b>false</b> to release 
        /// only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;

            // Only on an explicit Dispose; from the finalizer the connection may already have been
            // finalized and is left alone.
            if (disposing)
            {
                // Dispose of the _con object if it's been instantiated.
                if (_conn != null)
                {
                    // Close the connection..
                    Rollback();
                    // The rollback just above runs before disposal, so work left pending at
                    // disposal is discarded, not committed.
                    _conn.Dispose();
                    _conn = null;
                }
            }

            // Set even when called from the finalizer, so any later Dispose call returns at once.
            _disposed = true;
        }

        public static OdbcDsn GetDSN(Microsoft.Win32.RegistryKey baseKey, string dsnName)
        {
            int i = 0;
            string dsnDriver = null;
            Microsoft.Win32.RegistryKey baseSubKey = null;
            Microsoft.Win32.RegistryKey representativeSubKey = null;
            string[] dsnElementValues = null;
            string[] dsnSubkeys = null;
            OdbcDsn dsn = null;

            baseSubKey = OpenComplexSubKey
                (baseKey, "SOFTWARE\\ODBC\\ODBC.INI\\ODBC Data Sources\\", false);
            // The driver name comes from the value named after the DSN under ODBC Data Sources. If
            // that key cannot be opened or does not list the DSN, dsnDriver stays null.
            if (baseSubKey != null)
            {
                // Get the driver name from the Base DSN registration
                dsnDriver = baseSubKey.GetValue(dsnName)?.ToString();
                baseSubKey.Close();
            }

            // Returns null when the DSN key itself cannot be opened.
            if ((representativeSubKey = OpenComplexSubKey(baseKey,
                "SOFTWARE\\ODBC\\ODBC.INI\\" + dsnName, false)) != null)
            {
                // Value names and their values are gathered into two arrays kept index-aligned,
                // which ParseForODBCDSN relies on.
                dsnSubkeys = representativeSubKey.GetValueNames();

                dsnElementValues = new string[dsnSubkeys.Length];

                foreach (string element in dsnSubkeys)
                {
                    // Each value is stored as a string through ToString, whatever its registry
                    // type.
                    dsnElementValues[i] =
                        representativeSubKey.GetValue(element).ToString();
                    i++;
                }
                dsn = OdbcDsn.ParseForODBCDSN(dsnName, dsnDriver, dsnSubkeys, dsnElementValues);

                representativeSubKey.Close();
            }

            return dsn;
        }

        public static Microsoft.Win32.RegistryKey OpenComplexSubKey
            (Microsoft.Win32.RegistryKey baseKey,
            string complexKeyStr,
            bool writable)
        {
            int i = 0;
            int j = 0;
            string tmpKeyStr = complexKeyStr;
            Microsoft.Win32.RegistryKey retKey = baseKey;

            if (baseKey == null)
                return null;

            // A null path returns baseKey itself, not a new key handle.
            if (complexKeyStr == null)
                return retKey;

            do
            {
                // The path is walked one backslash-separated segment at a time, each opened under
                // the key before it.
                j = complexKeyStr.IndexOf("\\", i);

                if (j != -1)
                {
                    tmpKeyStr = complexKeyStr.Substring(i, j - i);
                    i = j + 1;
                }
                else
                    tmpKeyStr = complexKeyStr.Substring(i);

                // Empty segments are skipped, so a trailing or doubled backslash does no harm. For
                // example, "SOFTWARE\\ODBC\\" opens SOFTWARE and then ODBC.
                if (!tmpKeyStr.Equals(string.Empty))
                    retKey = retKey?.OpenSubKey(tmpKeyStr, writable);

            } while (j != -1);

            // Returns the key for the last segment, or null when a segment is missing; keys opened
            // for earlier segments are not returned.
            return retKey;
        }
        
        #endregion

        public class OdbcDsn
        {
            private string _dsnName;
            private string _dsnDriverName;
            private string _dsnDescription;
            private string _dsnServerName;
            /// <summary>
            /// Holds the "Driver" value from the DSN's own key, unlike _dsnDriverName, which comes
            /// from the ODBC Data Sources list.
            /// </summary>
            private string _dsnDriver;
            private string _dsnDatabase;
            private bool _trustedConenction;

            #region Constructors
            private OdbcDsn(
                string dsnName,
                string dsnDriverName,
                string description,
                string server,
                string driver,
                string database,
                bool trustedConnection)
            {
                _dsnName = dsnName;
                _dsnDriverName = dsnDriverName;
                _dsnDescription = description;
                _dsnServerName = server;
                _dsnDriver = driver;
                _trustedConenction = trustedConnection;
                _dsnDatabase= database;
            }

            public static OdbcDsn ParseForODBCDSN(
                string dsnName,
                string dsnDriverName,
                string[] dsnElements,
                string[] dsnElmVals)
            {

                OdbcDsn dsn = null;

                // If either array is null, no DSN is built and the method returns null.
                if ((dsnElements != null) && (dsnElmVals != null))
                {
                    int i = 0;
                    string odbcDescription = null;
                    string odbcServer = null;
                    string odbcDriver = null;
                    string odbcDbase = null;
                    bool odbcTrustedConnection = false;

                    foreach (string elmName in dsnElements)
                    {
                        // Names are matched case-insensitively, and names not listed are ignored.
                        // If a name occurs twice, the later value wins.
                        switch (elmName.ToLower())
                        {
                            case "description":
                                odbcDescription = dsnElmVals[i];
                                break;
                            case "server":
                                odbcServer = dsnElmVals[i];
                                break;
                            case "driver":
                                odbcDriver = dsnElmVals[i];
                                break;
                            case "database":
                                odbcDbase = dsnElmVals[i];
                                break;
                            case "trusted_connection":
                                // Only the exact text "Yes" counts as trusted; "yes" or "1" give
                                // false.
                                odbcTrustedConnection =
                                    dsnElmVals[i] == "Yes" ? true : false;
                                break;
                        }
                        // Incremented for every name, recognised or not, so i stays aligned with
                        // dsnElmVals.
                        i++;
                    }
                    // Fields whose names were not found stay null, and the trusted flag stays
                    // false.
                    dsn = new OdbcDsn(
                        dsnName,
                        dsnDriverName,
                        odbcDescription,
                        odbcServer, odbcDriver,
                        odbcDbase,
                        odbcTrustedConnection);
                }

                return dsn;
            }
            #endregion

            #region Get Routines

            public string GetDSNName()
            {
                return _dsnName;
            }

            public string GetDSNDatabase()
            {
                return _dsnDatabase;
            }

            public string GetDSNDriverName()
            {
                return _dsnDriverName;
            }

            public string GetDSNDescription()
            {
                return _dsnDescription;
            }

            public string GetDSNServerName()
            {
                return _dsnServerName;
            }

            public string GetDSNDriverPath()
            {
                return _dsnDriver;
            }

            public bool GetDSNTrustedConnection()
            {
                return _trustedConenction;
            }

            public override string ToString()
            {
                return GetDSNName();
            }
        #endregion
    }
}
}
