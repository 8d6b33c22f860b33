// Stand-in for SharpRDP's Client (RDP over the Windows mstscax COM control, not to be had here): logs the request and records a session for the user, as an RDP logon would, in sessions.txt of the program folder, the file of the session API stand-in (stubs/windows-sessions).
using System;
using System.IO;
using System.Linq;

namespace SharpRDP
{
    public class Client
    {
        /// <summary>
        /// Logs on username at server (a new session, next free id from 1); the waits and the thread
        /// abort flag only shape the real client's polling and are logged. Always true.
        /// </summary>
        public bool CreateRdpConnection(string server, string username, string domain, string password, int clientSleep, bool isThreadAbort, int whileClientSleep, int errorClientSleep)
        {
            string sessionsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sessions.txt");
            int sessionId = (File.Exists(sessionsFile) ? File.ReadAllLines(sessionsFile) : new string[0]).Where(l => l.Trim() != "")
                .Select(l => int.Parse(l.Split(' ')[0])).DefaultIfEmpty(0).Max() + 1;
            File.AppendAllText(sessionsFile, sessionId + " " + username + Environment.NewLine);
            Console.WriteLine("CreateRdpConnection (RDP stand-in): " + domain + "\\" + username + "@" + server + " -> session " + sessionId
                + " (sleep " + clientSleep + ", threadAbort " + isThreadAbort + ", whileSleep " + whileClientSleep + ", errorSleep " + errorClientSleep + ")");
            return true;
        }
    }
}
