/*
 * Drives GhostRpaService, built by Program.CreateService, against the shared API fixture. The
 * static constructor puts the windows-bin folder first on PATH so that started processes are found
 * there. The first instance seeds this machine's robots once. Every instance clears sessions.txt
 * and configures the robot app. Tests call the timer jobs directly: OnDebug, ProcessRun, and
 * CheckServiceUpdate through reflection. They then judge the results from sessions.txt, log files
 * and mail counts.
 */
using Autofac;
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Core.Security;
using Ghost.Entity.Membership;
using Ghost.Entity.Robotic;
using Ghost.IoC;
using Ghost.Model.Robotic;
using Ghost.Tests.Api;
using Ghost.WindowsService;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Ghost.Tests.WindowsService
{
    /// <summary>
    /// GhostRpaService as Program builds it, signed in as "robot" to the API stand-in of the Api
    /// collection, where this machine has three robots: one with no Domain, one that the slapd of
    /// .ci/servers.sh refuses, and its test user. The timers are off in the test settings, so each
    /// test runs its job itself; the robot app's configuration row is written by its stand-in stubs/RobotApp,
    /// the sessions are those of the session API stand-in stubs/windows-sessions, and msiexec and the robot
    /// app are the stand-ins of stubs/windows-bin.
    /// </summary>
    [Collection("Api")]
    public class GhostRpaServiceTests
    {
        /// <summary>
        /// The one robot the LDAP server accepts, and so the only user expected in a session.
        /// </summary>
        private const string LdapUser = "uid=ghosttest,dc=ghost,dc=test";
        /// <summary>
        /// A random value per test run. It goes into each robot's mail address so Mails counts only
        /// this run's mails, and it is the content of the published installer.
        /// </summary>
        private static readonly string Run = Guid.NewGuid().ToString("N");
        private static readonly string BaseFolder = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Each line is a session id and a user, e.g. "1 uid=ghosttest,dc=ghost,dc=test".
        /// </summary>
        private static readonly string SessionsFile = Path.Combine(BaseFolder, "sessions.txt");
        /// <summary>
        /// Static, because xUnit makes a new instance for every test but the robots must be added
        /// only once per process.
        /// </summary>
        private static bool _seeded;

        private readonly ApiFixture _fixture;

        static GhostRpaServiceTests()
        {
            // The folder is four levels above the output folder and goes ahead of the existing
            // PATH, so its programs are found first.
            Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(BaseFolder, "../../../../stubs/windows-bin")) + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        public GhostRpaServiceTests(ApiFixture fixture)
        {
            _fixture = fixture;
            if (!_seeded)
            {
                // Passwords are stored encrypted through the container's ICryptography.
                var cryptography = AutofacBootstrapper.Resolve<ICryptography>();
                var rpaServiceUser = new RpaServiceUser { MachineName = Environment.MachineName };
                rpaServiceUser.Robots.Add(Robot("uid=nodomain,dc=ghost,dc=test", null, cryptography.Encrypt("ghosttest")));
                rpaServiceUser.Robots.Add(Robot("uid=refused,dc=ghost,dc=test", "GHOST", cryptography.Encrypt("ghosttest")));
                rpaServiceUser.Robots.Add(Robot(LdapUser, "GHOST", cryptography.Encrypt("ghosttest")));
                _fixture.Add(rpaServiceUser);
                _seeded = true;
            }
            // Each test starts with no logged-on sessions; the ProcessRun test writes its own.
            File.Delete(SessionsFile);
            RobotApp.Program.Configure(Assets.DefaultApiUrl, _fixture.TenantName, "robot", ApiFixture.Password);
        }

        [Fact]
        public void Start_SignsInAndGetsThisMachinesRobots()
        {
            using (var scope = _fixture.BeginScope())
            {
                var context = scope.Resolve<IGhostContext>().Context;
                // Clearing LastLoginDate makes the later NotNull check prove that this start
                // signed in.
                context.Set<User>().Single(u => u.UserName == "robot").LastLoginDate = null;
                context.SaveChanges();
            }

            Program.CreateService();

            // _robotList is a non-public static property, read through reflection. Sorting makes
            // the comparison independent of the order the API returns.
            var robots = (List<WindowsServiceRobotModel>)typeof(GhostRpaService).GetProperty("_robotList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal(new[] { "uid=ghosttest,dc=ghost,dc=test", "uid=nodomain,dc=ghost,dc=test", "uid=refused,dc=ghost,dc=test" }, robots.Select(r => r.NtUser).OrderBy(u => u));
            using (var scope = _fixture.BeginScope())
            {
                Assert.NotNull(scope.Resolve<IGhostContext>().Context.Set<User>().Single(u => u.UserName == "robot").LastLoginDate);
            }
        }

        [Fact]
        public void RdpWatchDog_MailsMissingDataAndRefusedPassword_LogsTheGoodRobotOnOnce()
        {
            var service = Program.CreateService();

            // The second pass must neither log the robot on again nor mail again: the session list
            // keeps one line and each mail count stays 1.
            service.OnDebug();
            service.OnDebug();

            Assert.Equal(new[] { "1 " + LdapUser }, File.ReadAllLines(SessionsFile));
            // The nodomain robot has a null Domain; the refused one fails the password check. Each
            // gets one mail, and the good robot gets none.
            Assert.Equal(1, Mails("nodomain"));
            Assert.Equal(1, Mails("refused"));
            Assert.Equal(0, Mails("ghosttest"));
        }

        [Fact]
        public void RdpWatchDog_LdapErrorIsNoRefusal_TheRobotIsLoggedOnOnceLdapAnswers()
        {
            var service = Program.CreateService();
            string ldapAddress = ConfigurationManager.AppSettings["LdapAddress"];
            string emailLastHour = ConfigurationManager.AppSettings["WindowsService.EmailLastHour"];
            // No mails in this test, so the mail counts of the other tests stay theirs.
            SetAppSetting("WindowsService.EmailLastHour", AutofacBootstrapper.Resolve<ICryptography>().Encrypt("0"));
            try
            {
                SetAppSetting("LdapAddress", "127.0.0.1");
                service.OnDebug();
                SetAppSetting("LdapAddress", ldapAddress);
                service.OnDebug();
            }
            finally
            {
                // AppSettings belongs to the whole process, so both values are put back even if a
                // pass throws.
                SetAppSetting("LdapAddress", ldapAddress);
                SetAppSetting("WindowsService.EmailLastHour", emailLastHour);
            }

            Assert.Equal(new[] { "1 " + LdapUser }, File.ReadAllLines(SessionsFile));
        }

        [Fact]
        public void ProcessRun_StartsTheRobotAppInTheSessionOfItsUser()
        {
            // Puts LdapUser in session 7 so ProcessRun finds that user's session.
            File.WriteAllText(SessionsFile, "7 " + LdapUser + Environment.NewLine);
            string robotLog = Path.Combine(BaseFolder, "Ghost.Robot.log");
            File.Delete(robotLog);

            // The job is called directly, with a null state argument.
            Program.CreateService().ProcessRun(null);

            // The robot app runs as a separate process, so its log line is polled for.
            Assert.Equal("Ghost.Robot (stand-in) started for " + LdapUser + " in session 7", WaitForLine(robotLog));
        }

        [Fact]
        public void CheckServiceUpdate_DownloadsANewerVersionAndRunsMsiexec()
        {
            string updateXml = Path.GetFullPath(Assets.GhostWindowsServiceUpdateConfigUrl);
            string installer = Path.GetFullPath(Assets.GhostWindowsServiceInstallerPath);
            string published = Path.Combine(Path.GetDirectoryName(updateXml), "published.msi");
            string msiexecLog = Path.Combine(Path.GetDirectoryName(installer), "msiexec.log");
            Directory.CreateDirectory(Path.GetDirectoryName(updateXml));
            File.Delete(msiexecLog);
            File.WriteAllText(published, Run);
            File.WriteAllText(updateXml, "<item><version>99.0.0.0</version><url>" + new Uri(published).AbsoluteUri + "</url></item>");

            var service = Program.CreateService();
            // CheckServiceUpdate is non-public and is invoked through reflection with a null
            // state.
            typeof(GhostRpaService).GetMethod("CheckServiceUpdate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { null });

            Assert.StartsWith("msiexec (stand-in) /i Ghost.WindowsService.msi /qn in ", WaitForLine(msiexecLog));
            // The installer file holds Run, which proves it was replaced by this run's download.
            Assert.Equal(Run, File.ReadAllText(installer));
        }

        [Fact]
        public void CheckServiceUpdate_DownloadFails_RunsNoInstaller()
        {
            string updateXml = Path.GetFullPath(Assets.GhostWindowsServiceUpdateConfigUrl);
            string msiexecLog = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Assets.GhostWindowsServiceInstallerPath)), "msiexec.log");
            Directory.CreateDirectory(Path.GetDirectoryName(updateXml));
            File.Delete(msiexecLog);
            // The URL points at missing.msi, which is never written, so the download fails.
            File.WriteAllText(updateXml, "<item><version>99.0.0.0</version><url>" + new Uri(Path.Combine(Path.GetDirectoryName(updateXml), "missing.msi")).AbsoluteUri + "</url></item>");

            var service = Program.CreateService();
            typeof(GhostRpaService).GetMethod("CheckServiceUpdate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { null });

            // Waits up to five seconds (50 × 100 ms) in case msiexec still starts, before
            // asserting that no log appeared.
            for (int i = 0; i < 50 && !File.Exists(msiexecLog); i++)
                Thread.Sleep(100);
            Assert.False(File.Exists(msiexecLog));
        }

        /// <summary>
        /// Changes an appSetting of this process (the collection is read-only otherwise).
        /// </summary>
        private static void SetAppSetting(string key, string value)
        {
            var settings = ConfigurationManager.AppSettings;
            // IsReadOnly is a non-public property of NameObjectCollectionBase. It is cleared only
            // around the Set and then restored.
            var readOnly = typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance);
            readOnly.SetValue(settings, false);
            settings.Set(key, value);
            readOnly.SetValue(settings, true);
        }

        private static Robot Robot(string ntUser, string domain, string ntPassword)
        {
            // The mail address takes the uid from the DN. For "uid=refused,dc=ghost,dc=test",
            // Substring(4, 11 - 4) gives "refused", so mails go to "refused-" + Run +
            // "@ghost.test".
            return new Robot { Name = ntUser, Machine = Environment.MachineName, Domain = domain, NtUser = ntUser, NtPassword = ntPassword, ErrorMailSendTo = ntUser.Substring(4, ntUser.IndexOf(',') - 4) + "-" + Run + "@ghost.test" };
        }

        /// <summary>
        /// The mails of this run to the robot whose uid is given.
        /// </summary>
        private static int Mails(string uid)
        {
            // Counts the mails in Membership.Mails whose text contains the robot's address.
            return Membership.Mails.All().Count(t => t.Contains(uid + "-" + Run + "@ghost.test"));
        }

        /// <summary>
        /// The first line of a file that a started process writes, waiting up to 10 seconds for it.
        /// </summary>
        private static string WaitForLine(string path)
        {
            // The loop waits for a newline, not just for the file, so a partly written line is not
            // returned. If the file never appears, ReadAllLines throws and the test fails.
            for (int i = 0; i < 100 && !(File.Exists(path) && File.ReadAllText(path).Contains("\n")); i++)
                Thread.Sleep(100);
            return File.ReadAllLines(path).First();
        }
    }
}
