/*
 * Finds the active Windows sessions that have a logged-on user and starts the robot app in some of
 * them, through P/Invoke into wtsapi32, advapi32 and kernel32. GetActiveUserSessions builds the
 * UserProfile list (user name, session id). StartProcessAsCurrentUserRobots matches that list
 * against each robot's NtUser, and a matching session that runs no copy of the app gets one
 * started under that session's user token. Native WTS buffers are released with WTSFreeMemory and
 * handles with CloseHandle.
 */
using Ghost.Model.Resource;
using Ghost.Model.Robotic;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace Ghost.WindowsService
{
    /// <summary>
    /// The users logged on to this machine and the robot app started in their sessions, through the
    /// Windows session API (WTS) and CreateProcessAsUser.
    /// </summary>
    public static class ProcessHelper
    {
        private static readonly IntPtr WTS_CURRENT_SERVER_HANDLE = IntPtr.Zero;

        private enum WTS_CONNECTSTATE_CLASS
        {
            WTSActive = 0
        }

        private enum WTS_INFO_CLASS
        {
            WTSUserName = 5
        }

        /// <summary>
        /// Mirrors the native WTS_SESSION_INFO field by field; the string is marshalled from an
        /// ANSI pointer, matching the ANSI entry points that the default CharSet selects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WTS_SESSION_INFO
        {
            public int SessionID;
            public string pWinStationName;
            public WTS_CONNECTSTATE_CLASS State;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSEnumerateSessions(IntPtr hServer, int Reserved, int Version, out IntPtr ppSessionInfo, out int pCount);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, WTS_INFO_CLASS wtsInfoClass, out IntPtr ppBuffer, out int pBytesReturned);

        [DllImport("wtsapi32.dll")]
        private static extern void WTSFreeMemory(IntPtr pMemory);

        /// <summary>
        /// Succeeds only for a caller holding the SE_TCB_NAME privilege, such as LocalSystem; the
        /// returned token belongs to the caller and is closed after use.
        /// </summary>
        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQueryUserToken(int sessionId, out IntPtr phToken);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool CreateProcessAsUser(IntPtr hToken, string lpApplicationName, string lpCommandLine, IntPtr lpProcessAttributes, IntPtr lpThreadAttributes,
            bool bInheritHandles, int dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory, ref STARTUPINFO lpStartupInfo, out PROCESS_INFORMATION lpProcessInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Active sessions with a user name.
        /// </summary>
        public static List<UserProfile> GetActiveUserSessions()
        {
            var userProfiles = new List<UserProfile>();
            IntPtr sessionInfo;
            int count;
            // Reserved must be 0 and Version 1; on failure the empty list is returned and nothing
            // has to be freed.
            if (!WTSEnumerateSessions(WTS_CURRENT_SERVER_HANDLE, 0, 1, out sessionInfo, out count))
                return userProfiles;

            // The entries lie back to back in one native array, so entry i is read at base +
            // i*size; in a 64-bit process the struct pads to 24 bytes, so session 2 is read at
            // offset 48.
            int size = Marshal.SizeOf(typeof(WTS_SESSION_INFO));
            for (int i = 0; i < count; i++)
            {
                var session = (WTS_SESSION_INFO)Marshal.PtrToStructure(sessionInfo + i * size, typeof(WTS_SESSION_INFO));
                IntPtr buffer;
                int bytes;
                // Sessions in any state but active are skipped, as is one whose user-name query
                // fails, in which case no buffer was allocated.
                if (session.State != WTS_CONNECTSTATE_CLASS.WTSActive
                    || !WTSQuerySessionInformation(WTS_CURRENT_SERVER_HANDLE, session.SessionID, WTS_INFO_CLASS.WTSUserName, out buffer, out bytes))
                    continue;

                string userName = Marshal.PtrToStringAnsi(buffer);
                // The buffer is freed right after being copied into a managed string; an active
                // session with no logged-on user gives an empty name and is left out.
                WTSFreeMemory(buffer);
                if (!string.IsNullOrEmpty(userName))
                    userProfiles.Add(new UserProfile { User = userName, SessionID = session.SessionID });
            }

            WTSFreeMemory(sessionInfo);
            return userProfiles;
        }

        /// <summary>
        /// Starts the robot app (command line Assets.ServiceAppName + ".exe", in the service's folder) in
        /// the session of each robot's NtUser that has no robot app running yet.
        /// </summary>
        public static void StartProcessAsCurrentUserRobots(List<WindowsServiceRobotModel> robots, List<UserProfile> userProfiles)
        {
            List<Process> processes = Process.GetProcessesByName(Assets.ServiceAppName).ToList();

            foreach (WindowsServiceRobotModel robot in robots)
            {
                // Exact, case-sensitive match of session user name to NtUser, and the first
                // profile wins: NtUser "bob" does not match a session of "Bob".
                UserProfile userProfile = userProfiles.Find(x => x.User == robot.NtUser);
                if (userProfile == null || processes.Any(p => p.SessionId == userProfile.SessionID))
                    continue;

                IntPtr userToken;
                // cb gives the API the struct size; winsta0\default is the interactive desktop, so
                // the app's windows appear to the logged-on user.
                var startupInfo = new STARTUPINFO { cb = Marshal.SizeOf(typeof(STARTUPINFO)), lpDesktop = @"winsta0\default" };
                PROCESS_INFORMATION processInformation;
                // With no application name, the first token of the command line names the program.
                // The working directory is the service's base directory, and a null environment
                // gives the child this service's environment block. The first failure throws and
                // ends the loop, so later robots are not started in this call.
                if (!WTSQueryUserToken(userProfile.SessionID, out userToken)
                    || !CreateProcessAsUser(userToken, null, Assets.ServiceAppName + ".exe", IntPtr.Zero, IntPtr.Zero, false, 0, IntPtr.Zero,
                        AppDomain.CurrentDomain.BaseDirectory, ref startupInfo, out processInformation))
                    throw new Exception("StartProcessAsCurrentUser: robot app could not be started for " + robot.NtUser);

                // Closing the token and both handles only releases this service's references; the
                // started process keeps running.
                CloseHandle(userToken);
                CloseHandle(processInformation.hThread);
                CloseHandle(processInformation.hProcess);
            }
        }
    }
}
