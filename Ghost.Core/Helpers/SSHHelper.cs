/*
 * Keeps one SSH session in static fields. Connect parses a semicolon-separated key=value string
 * into host, port, user name and password, builds the connection info lazily, and opens an
 * SshClient that the other methods reuse. RunCommand runs one command and returns its output.
 * RunShellCommand writes to a single interactive shell stream created on first use and returns
 * filtered output. Disconnect, reached through Dispose or after a failed connect, clears the
 * client, shell stream and cached connection info so the next Connect starts fresh.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Renci.SshNet;
using Renci.SshNet.Sftp;

namespace Ghost.Core.Helpers
{
    public static class SSHHelper
    {
        /// <summary>
        /// Filled by ParametersInitialization, and keys missing from a later parameter string keep
        /// their earlier values.
        /// </summary>
        private static string _sshhost;
        private static string _sshport;
        private static string _sshusername;
        private static string _sshpassword;
        private static PasswordConnectionInfo _sshConnectionInfo;
        private static SshClient _client;
        private static ShellStream _shellStream;

        /// <summary>
        /// Built on first read from the parsed fields, with a 300-second timeout; int.Parse throws
        /// if the port is missing or not numeric.
        /// </summary>
        private static PasswordConnectionInfo sshConnectionInfo
        {
            get
            {
                if (_sshConnectionInfo is null)
                {
                    _sshConnectionInfo = new PasswordConnectionInfo(_sshhost, int.Parse(_sshport), _sshusername, _sshpassword);
                    _sshConnectionInfo.Timeout = TimeSpan.FromSeconds(300);
                }
                return _sshConnectionInfo;
            }
        }
        /// <summary>
        /// Example input: "sshhost=h;sshport=22;sshusername=u;sshpassword=p". Keys are matched
        /// case-insensitively.
        /// </summary>
        public static void Connect(string parameters)
        {
            ParametersInitialization(parameters);
            Connect();
        }
        public static void Dispose()
        {
            Disconnect();
            GC.SuppressFinalize(false);
        }
        /// <summary>
        /// Needs a prior Connect, because it uses the client field directly, and returns the
        /// command's Result text.
        /// </summary>
        public static string RunCommand(string commandText)
        {
            var command = _client.RunCommand(commandText);

            return command.Result;
        }

        /// <summary>
        /// Sends the line, waits until some output arrives, and optionally waits for expectValue
        /// (expectValueTimeout in milliseconds, where 0 uses the Expect overload without a
        /// timeout). It then reads while data is available, sleeping waitDelay milliseconds before
        /// each read.
        /// </summary>
        public static string RunShellCommand(string shellCommandText, int waitDelay, int expectValueTimeout, string expectValue = "")
        {
            if (_shellStream is null)
            {
                // Created once and reused, so later calls share the same shell session and its
                // state, such as the current directory.
                _shellStream = _client.CreateShellStream("", 0, 0, 0, 0, 0);
            }

            _shellStream.WriteLine(shellCommandText);

            var returnVal = new System.Text.StringBuilder();

            // Polls every 200 ms until the shell has written at least some output.
            while (_shellStream.Length == 0)
            {
                Thread.Sleep(200);
            }

            if (!string.IsNullOrEmpty(expectValue))
            {
                if (expectValueTimeout != 0)
                {
                    _shellStream.Expect(expectValue, TimeSpan.FromMilliseconds(expectValueTimeout));
                }
                else
                {
                    _shellStream.Expect(expectValue);
                }
            }

            // Each pass reads what is buffered and strips ANSI color sequences (ESC [ digits or
            // semicolons m) before filtering lines.
            while (_shellStream.DataAvailable)
            {
                // Delayed processing
                Thread.Sleep(waitDelay);

                // Clear unnecessary characters from output
                var cleanOutput = Regex.Replace(_shellStream.Read(), @"\033\[[0-9;]*m", "");

                using (var reader = new StringReader(cleanOutput))
                {
                    while (reader.ReadLine() is string line)
                    {
                        // Drops empty lines and lines that start with % or contain ~, an escape
                        // character or ➜. This removes prompt-like lines, along with any real
                        // output that matches.
                        if (!line.StartsWith("%") && !string.IsNullOrEmpty(line) && !line.Contains("~") && !line.Contains("\x1b") && !line.Contains("➜"))
                        {
                            returnVal.AppendLine(line);
                        }
                    }
                }
            }

            return returnVal.ToString();
        }

        public static bool IsConnected()
        {
            if (_client is null)
                return false;
            return _client.IsConnected;
        }

        /// <summary>
        /// Reads the cached connection info field directly, not the lazy property.
        /// </summary>
        public static bool IsAuthenticated()
        {
            return _sshConnectionInfo.IsAuthenticated;
        }

        private static void Connect()
        {
            try
            {
                // Reuses an existing client; the keep-alive interval is 60 minutes.
                if (_client is null)
                {
                    _client = new SshClient(sshConnectionInfo);
                    _client.KeepAliveInterval = new TimeSpan(0, 60, 0);
                }

                if (!_client.IsConnected)
                {
                    _client.Connect();
                }
            }
            catch (Exception ex)
            {
                // Any failure first resets all session state. A Win32Exception with error code
                // 10048 retries by calling Connect again, which rebuilds the info and client;
                // every other error is rethrown.
                Disconnect();
                if (ex is Win32Exception && (ex as Win32Exception).ErrorCode == 10048)
                {
                    Connect();
                }
                else
                {
                    throw;
                }
            }
        }

        private static void Disconnect()
        {
            if (_client != null)
            {
                if (_client.IsConnected)
                {
                    _client.Disconnect();
                }
                // Clearing the cached info makes the next Connect rebuild it from the current
                // parameter fields.
                _sshConnectionInfo = null;
                _client.Dispose();
                _client = null;
            }
            if (_shellStream != null)
            {
                _shellStream.Close();
                _shellStream.Dispose();
                _shellStream = null;
            }
        }

        /// <summary>
        /// Splits on ; and then on =, ignoring entries without exactly one = (e.g. a value that
        /// itself contains =) and unknown keys. Null or empty input throws ArgumentNullException.
        /// </summary>
        private static void ParametersInitialization(string parameters)
        {
            if (string.IsNullOrEmpty(parameters))
            {
                throw new ArgumentNullException("Missing parameters");
            }
            string[] paramArray = parameters.Split(new char[] { ';' });

            foreach (var param in paramArray)
            {
                var paramData = param.Split(new char[] { '=' });
                if (paramData.Length == 2)
                {
                    switch (paramData[0].ToLower())
                    {
                        case "sshhost":
                            _sshhost = paramData[1];
                            break;
                        case "sshport":
                            _sshport = paramData[1];
                            break;
                        case "sshusername":
                            _sshusername = paramData[1];
                            break;
                        case "sshpassword":
                            _sshpassword = paramData[1];
                            break;
                     }
                }
            }
        }
    }
}
