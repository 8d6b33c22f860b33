// Stand-in for SharpRDP's Client (RDP over the Windows mstscax COM control, not to be had here): logs the request and records a session for the user in the session API stand-in's file, as an RDP logon would.
using System;
using Ghost.Stubs.Sessions;

namespace SharpRDP
{
    public class Client
    {
        /// <summary>
        /// Logs on username at server; the waits and the thread abort flag only shape the real
        /// client's polling and are logged. Always true.
        /// </summary>
        public bool CreateRdpConnection(string server, string username, string domain, string password, int clientSleep, bool isThreadAbort, int whileClientSleep, int errorClientSleep)
        {
            int sessionId = WtsApi.AddSession(username);
            Console.WriteLine("CreateRdpConnection (RDP stand-in): " + domain + "\\" + username + "@" + server + " -> session " + sessionId
                + " (sleep " + clientSleep + ", threadAbort " + isThreadAbort + ", whileSleep " + whileClientSleep + ", errorSleep " + errorClientSleep + ")");
            return true;
        }
    }
}
