using Ghost.Model.Resource;
using Ghost.Model.Robotic;
using Ghost.Stubs.Sessions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Ghost.WindowsService
{
    /// <summary>
    /// The users logged on to this machine and the robot app started in their sessions, through the
    /// Windows session API (WTS) and CreateProcessAsUser.
    /// </summary>
    public static class ProcessHelper
    {
        /// <summary>
        /// Active sessions with a user name.
        /// </summary>
        public static List<UserProfile> GetActiveUserSessions()
        {
            var userProfiles = new List<UserProfile>();
            WTS_SESSION_INFO[] sessions;
            if (!WtsApi.WTSEnumerateSessions(WtsApi.WTS_CURRENT_SERVER_HANDLE, out sessions))
                return userProfiles;

            foreach (WTS_SESSION_INFO session in sessions.Where(s => s.State == WTS_CONNECTSTATE_CLASS.WTSActive))
            {
                string userName;
                if (WtsApi.WTSQuerySessionInformation(WtsApi.WTS_CURRENT_SERVER_HANDLE, session.SessionID, WTS_INFO_CLASS.WTSUserName, out userName) && !string.IsNullOrEmpty(userName))
                    userProfiles.Add(new UserProfile { User = userName, SessionID = session.SessionID });
            }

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
                UserProfile userProfile = userProfiles.Find(x => x.User == robot.NtUser);
                if (userProfile == null || processes.Any(p => p.SessionId == userProfile.SessionID))
                    continue;

                IntPtr userToken;
                int processId;
                if (!WtsApi.WTSQueryUserToken(userProfile.SessionID, out userToken)
                    || !WtsApi.CreateProcessAsUser(userToken, null, Assets.ServiceAppName + ".exe", AppDomain.CurrentDomain.BaseDirectory, out processId))
                    throw new Exception("StartProcessAsCurrentUser: robot app could not be started for " + robot.NtUser);
            }
        }
    }
}
