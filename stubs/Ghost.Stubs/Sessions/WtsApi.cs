// Stand-in for the Windows session API (wtsapi32 WTSEnumerateSessions/WTSQuerySessionInformation/WTSQueryUserToken, advapi32 CreateProcessAsUser): the sessions are the lines "<id> <user>" of the file named by the SessionsFile setting, and a process is started as a local process.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Ghost.Stubs.Sessions
{
    public enum WTS_CONNECTSTATE_CLASS
    {
        WTSActive
    }

    public enum WTS_INFO_CLASS
    {
        WTSUserName
    }

    public struct WTS_SESSION_INFO
    {
        public int SessionID;
        public WTS_CONNECTSTATE_CLASS State;
    }

    public static class WtsApi
    {
        public static readonly IntPtr WTS_CURRENT_SERVER_HANDLE = IntPtr.Zero;

        /// <summary>
        /// The sessions file, relative to the program folder; a missing file means no sessions.
        /// </summary>
        private static string SessionsFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["SessionsFile"]); }
        }

        private static Dictionary<int, string> ReadSessions()
        {
            if (!File.Exists(SessionsFile))
                return new Dictionary<int, string>();

            return File.ReadAllLines(SessionsFile).Where(l => l.Trim() != "").Select(l => l.Trim().Split(new[] { ' ' }, 2))
                .ToDictionary(p => int.Parse(p[0]), p => p[1]);
        }

        /// <summary>
        /// Every session of the file, all active.
        /// </summary>
        public static bool WTSEnumerateSessions(IntPtr hServer, out WTS_SESSION_INFO[] sessions)
        {
            sessions = ReadSessions().Keys.Select(id => new WTS_SESSION_INFO { SessionID = id, State = WTS_CONNECTSTATE_CLASS.WTSActive }).ToArray();
            return true;
        }

        /// <summary>
        /// The user name of the session; false for a session that is not in the file.
        /// </summary>
        public static bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, WTS_INFO_CLASS infoClass, out string buffer)
        {
            return ReadSessions().TryGetValue(sessionId, out buffer);
        }

        /// <summary>
        /// The token is the session id.
        /// </summary>
        public static bool WTSQueryUserToken(int sessionId, out IntPtr token)
        {
            token = new IntPtr(sessionId);
            return ReadSessions().ContainsKey(sessionId);
        }

        /// <summary>
        /// Starts the command line (program found on PATH, then its arguments) in the directory, with
        /// USERNAME and SESSIONNAME of the token's session as a user's environment would have them.
        /// </summary>
        public static bool CreateProcessAsUser(IntPtr token, string applicationName, string commandLine, string currentDirectory, out int processId)
        {
            int sessionId = token.ToInt32();
            string[] command = commandLine.Split(new[] { ' ' }, 2);
            var startInfo = new ProcessStartInfo(applicationName ?? command[0], command.Length > 1 ? command[1] : "")
            {
                UseShellExecute = false,
                WorkingDirectory = currentDirectory
            };
            startInfo.EnvironmentVariables["USERNAME"] = ReadSessions()[sessionId];
            startInfo.EnvironmentVariables["SESSIONNAME"] = sessionId.ToString();

            Console.WriteLine("CreateProcessAsUser (session stand-in): session " + sessionId + " (" + startInfo.EnvironmentVariables["USERNAME"] + "): " + commandLine + " in " + currentDirectory);
            processId = Process.Start(startInfo).Id;
            return true;
        }

        /// <summary>
        /// Adds a session for the user (next free id from 1) and returns its id.
        /// </summary>
        internal static int AddSession(string user)
        {
            int sessionId = ReadSessions().Keys.DefaultIfEmpty(0).Max() + 1;
            File.AppendAllText(SessionsFile, sessionId + " " + user + Environment.NewLine);
            return sessionId;
        }
    }
}
