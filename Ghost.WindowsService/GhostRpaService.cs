/*
 * Runs as a Windows service that keeps each configured robot user signed in and running the robot
 * app on the local machine. The constructor loads the local client configuration, sets the tenant,
 * fetches this machine's robot list and reads three encrypted interval settings. OnStart runs one
 * watchdog pass, then starts up to three timers: a self-update check, the RDP watchdog and a
 * process starter. The busy flags _isRDP, _isProcess and _isUpdating are shared by the three
 * callbacks, and a callback does its work only when all three are false. Throttle lists for failed
 * LDAP checks and sent emails are kept in memory and pruned by age on each watchdog pass.
 */
using Ghost.Core;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Logging;
using Ghost.Core.Resources;
using Ghost.Core.Security;
using Ghost.Core.Types;
using Ghost.IoC;
using Ghost.Model.Common;
using Ghost.Model.File;
using Ghost.Model.Resource;
using Ghost.Model.Robotic;
using Ghost.Service;
using Ghost.Service.Api.Robotic;
using SharpRDP;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using System.ServiceProcess;
using System.Xml;
using IWorkContext = Ghost.Core.IWorkContext;

namespace Ghost.WindowsService
{
    public class GhostRpaService : ServiceBase
    {
        /// <summary>
        /// Calls CheckServiceUpdate. It is created in OnStart only when the update interval is
        /// greater than zero.
        /// </summary>
        private System.Threading.Timer _serviceUpdateTimer;
        /// <summary>
        /// Set while CheckServiceUpdate is working. The watchdog and ProcessRun skip their work
        /// while any of the three busy flags is true.
        /// </summary>
        private bool _isUpdating = false;
        private bool _isRDP = false;
        private bool _isProcess = false;
        private System.Threading.Timer _watchRdp;
        /// <summary>
        /// Zero until the constructor replaces them with the decrypted config intervals. OnStart
        /// passes each one as both the due time and the period of its timer.
        /// </summary>
        TimeSpan _tsServiceUpdater = new TimeSpan(0, 0, 0);
        TimeSpan _tsRdp = new TimeSpan(0, 0, 0);
        TimeSpan _tsProcessRun = new TimeSpan(0, 0, 0);

        private System.Threading.Timer _processRunTimer;

        private readonly ILogManager _logManager;
        private readonly IWorkContext _workContext;
        private readonly ICryptography _cryptography;
        private readonly IEmailSender _emailSender;
        private readonly ITenantManager _tenantManager;
        /// <summary>
        /// Static, so the lists are shared by every instance. The constructor replaces all three,
        /// and IsGhostRpaRunningCurrentSession refreshes the robot list on each watchdog pass.
        /// </summary>
        private static List<WindowsServiceRobotModel> _robotList { get; set; }
        private static List<UserEmailSend> _userEmailSendList { get; set; }
        private static List<UserLdapAuthentication> _userLdapAuthenticationList { get; set; }

        /// <summary>
        /// Work done here runs before the service starts. A missing configuration record or an
        /// unparsable interval setting throws, so the service object is never created.
        /// </summary>
        public GhostRpaService(
            ILogManager logManager,
            IWorkContext workContext,
            ICryptography cryptography,
            IEmailSender emailSender,
            ITenantManager tenantManager)
        {
            _logManager = logManager;
            _workContext = workContext;
            _cryptography = cryptography;
            _emailSender = emailSender;
            _tenantManager = tenantManager;
            _robotList = new List<WindowsServiceRobotModel>();
            _userEmailSendList = new List<UserEmailSend>();
            _userLdapAuthenticationList = new List<UserLdapAuthentication>();

            Assets.RunningApp = "Robot";

            // The local database sits under the machine-wide CommonApplicationData folder in a
            // subfolder named after Assets.RunningApp. The line above sets that name, so the two
            // lines must stay in this order.
            string globaLocalDbLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "JalveBex RPA", "App", Assets.RunningApp, "GhostLocal.db");
            var clientConfigurationLocalStorage = AutofacBootstrapper.Resolve<ILocalStorage<ClientConfigurationModel>>();
            clientConfigurationLocalStorage.ChangeLocalStorage(globaLocalDbLocation);
            // Picks the stored configuration through the ApiAddress filter. Its organization,
            // username and password feed the tenant name and the robot list request below.
            ClientConfigurationModel clientConfiguration = clientConfigurationLocalStorage.FindOne(p => p.ApiAddress != "");

            writeNotepad(clientConfiguration.Organization ?? "");
            // The tenant must be set before the robot client is resolved and called, so the
            // request runs under the organization's slug.
            _tenantManager.SetTenantName(clientConfiguration.Organization.GenerateUnderScoreSlug());
            string localMachine = Extensions.GetMachineName();
            writeNotepad("local machine: " + localMachine);
            writeNotepad("username: " + clientConfiguration.Username);
            Result<List<WindowsServiceRobotModel>> robots = AutofacBootstrapper.Resolve<IRobotClient>().GetWindowsServiceRobotList(localMachine, clientConfiguration.Username, clientConfiguration.Password);
            // Data is stored even when the call failed. A null list here makes the first watchdog
            // pass skip all robots, until IsGhostRpaRunningCurrentSession reloads it.
            _robotList = robots.Data;
            if (_robotList == null)
            {
                _logManager.Info("Servis robot listesi alınamadı!");
            }

            InitializeComponent();

            // Each setting is stored encrypted, so it is decrypted before int.Parse. For example,
            // a value of 30 gives TimeSpan(0,30,0): the first check runs 30 minutes after start
            // and then every 30 minutes.
            int updatedTime = int.Parse(_cryptography.Decrypt(ConfigurationManager.AppSettings["WindowsService.UpdatedTimeMinute"]));
            _tsServiceUpdater = new TimeSpan(0, updatedTime, 0);
            int rdpTime = int.Parse(_cryptography.Decrypt(ConfigurationManager.AppSettings["WindowsService.RdpTimeMinute"]));
            _tsRdp = new TimeSpan(0, rdpTime, 0);
            // This interval is in seconds, while the two above are in minutes. A value of 90 gives
            // TimeSpan(0,0,90), which normalizes to 1 minute 30 seconds.
            int processRunTime = int.Parse(_cryptography.Decrypt(ConfigurationManager.AppSettings["WindowsService.ProcessRunTimeSecond"]));
            _tsProcessRun = new TimeSpan(0, 0, processRunTime);
        }

        public void writeNotepad(string _body)
        {
            try
            {
            }
            catch
            {

            }
        }

        /// <summary>
        /// Lets a debugger or console host run the start logic without the service control manager.
        /// The null argument is fine because OnStart does not read args.
        /// </summary>
        public void OnDebug()
        {
            OnStart(null);
        }

        protected override void OnStart(string[] args)
        {
            // Runs one synchronous watchdog pass before any timer exists. Starting the service
            // therefore waits for any RDP sessions this pass opens.
            RunRdpWatchDog(null);

            // The settings are re-read here only to decide which timers to create and to log them.
            // The intervals themselves come from the TimeSpans set in the constructor.
            int updatedTime = int.Parse(_cryptography.Decrypt(ConfigurationManager.AppSettings["WindowsService.UpdatedTimeMinute"]));
            int rdpTime = int.Parse(_cryptography.Decrypt(ConfigurationManager.AppSettings["WindowsService.RdpTimeMinute"]));
            int processRunTime = int.Parse(_cryptography.Decrypt(ConfigurationManager.AppSettings["WindowsService.ProcessRunTimeSecond"]));

            _logManager.Info(string.Format("Ghost.WindowsService Servisi başlatıldı yeni deploy. updatedTime : {0} - rdpTime : {1} - processTime : {2} -  Version : 12 ", updatedTime, rdpTime, processRunTime));

            // A value of zero or less disables the timer entirely. The matching callback then
            // never runs, except the watchdog, which already ran once above.
            if (updatedTime > 0)
            {
                // System.Threading.Timer fires on thread-pool threads. Callbacks may overlap, and
                // the busy flags are what keep their work apart.
                _serviceUpdateTimer = new System.Threading.Timer(CheckServiceUpdate, null, _tsServiceUpdater, _tsServiceUpdater);

                _logManager.Info("_tsServiceUpdater başladı süre:" + _tsServiceUpdater.ToString());
            }

            if (rdpTime > 0)
            {
                _watchRdp = new System.Threading.Timer(RunRdpWatchDog, null, _tsRdp, _tsRdp);
                _logManager.Info("watchDogTimer başladı süre:" + _tsRdp.ToString());
            }

            if (processRunTime > 0)
            {
                _processRunTimer = new System.Threading.Timer(ProcessRun, null, _tsProcessRun, _tsProcessRun);
                _logManager.Info("processRunTimer başladı süre:" + _tsProcessRun.ToString());
            }
        }

        /// <summary>
        /// Only logs. The timers are left as they are.
        /// </summary>
        protected override void OnStop()
        {
            _logManager.Info("Ghost.WindowsService stop edildi.");
        }

        /// <summary>
        /// Compares the local file version with the version in a remote XML document. When the
        /// remote one is newer, it starts a download that ends in a silent MSI install.
        /// </summary>
        private void CheckServiceUpdate(object state)
        {
            try
            {
                _logManager.Info($"CheckServiceUpdate işlemi başladı. isRdp : {_isRDP} - _isProcess : {_isProcess} - _isUpdating : {_isUpdating}");

                // Skips the update while an RDP pass or a process start is running, and also while
                // an earlier update check is still in progress.
                if (!_isRDP && !_isProcess && !_isUpdating)
                {
                    _isUpdating = true;

                    XmlDocument doc = new XmlDocument();
                    // Expects a root named item with version and url children. If either node is
                    // missing, the null dereference falls into the catch, which clears
                    // _isUpdating.
                    doc.Load(Assets.GhostWindowsServiceUpdateConfigUrl);
                    XmlNode versionNode = doc.DocumentElement.SelectSingleNode("/item/version");
                    XmlNode urlNode = doc.DocumentElement.SelectSingleNode("/item/url");

                    string remoteVersion = versionNode.InnerText;
                    _logManager.Info("Service Remote Version: " + remoteVersion);

                    var versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                    var version = versionInfo.FileVersion;
                    _logManager.Info("Service Local Version: " + version + " - File Name : " + versionInfo.FileName);

                    Version localVersion = new Version(version);
                    Version latestVersion = new Version(remoteVersion);

                    int result = localVersion.CompareTo(latestVersion);
                    if (result < 0)
                    {
                        _logManager.Info("Yeni service versiyonu yüklenecek.");
                        UpdateGhostRpaBaseService(urlNode.InnerText);
                    }
                    else
                    {
                        _logManager.Info("Yeni service versiyonu bulunamadı");
                    }

                    // The flag is cleared as soon as the download has been queued. It does not
                    // wait for the install that runs later in the completion handler.
                    _isUpdating = false;
                }
            }
            catch (Exception ex)
            {
                _isUpdating = false;
                _logManager.Error("CheckServiceUpdate metodunda bir hata meydana geldi!", ex);
            }

            _logManager.Info($"CheckServiceUpdate işlemi bitti. isRdp : {_isRDP} - _isProcess : {_isProcess} - _isUpdating : {_isUpdating}");
        }

        /// <summary>
        /// Downloads the installer from the given URL into Assets.GhostWindowsServiceInstallerPath,
        /// creating its folder first. The outer catch covers the folder creation, and the inner
        /// catch covers starting the download.
        /// </summary>
        private void UpdateGhostRpaBaseService(string url)
        {
            try
            {
                string updatedPath = Assets.GhostWindowsServiceInstallerPath;
                CreateDirectoryIfNotExist(Path.GetDirectoryName(updatedPath));

                try
                {
                    using (var serviceClient = new WebClient())
                    {
                        _logManager.Info("Yeni versiyon indirme işlemi başlatıldı");
                        serviceClient.DownloadFileCompleted += ServiceClient_DownloadFileCompleted;
                        // DownloadFileAsync returns before the file arrives. The install happens
                        // in ServiceClient_DownloadFileCompleted, so the log line after this call
                        // only marks that the download has begun.
                        serviceClient.DownloadFileAsync(new Uri(url), updatedPath);
                        _logManager.Info("Versiyon güncellemesi tamamlandı.");
                    }
                }
                catch (Exception ex)
                {
                    _logManager.Error("UpdateGhostRpaBaseService methodunda bir hata meydana geldi!", ex);
                }
            }
            catch (Exception ex)
            {
                _logManager.Error("Servis update işlemi sırasında bir hata meydana geldi!", ex);
            }
        }

        private void CreateDirectoryIfNotExist(string path)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Runs when the async download ends. If there was no error, it clears processes named
        /// Ghost.WindowsService.tmp and starts msiexec on the downloaded package.
        /// </summary>
        private void ServiceClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // A failed download leaves no installer to run; its error is logged below.
                if (e.Error != null)
                    throw e.Error;

                // Clears any leftover processes with that name before the installer starts, so
                // they are gone when the new install begins.
                KillAllProcess();

                _logManager.Info("Service client download file completed işlemi başlatıldı");
                ProcessStartInfo processInfo = new ProcessStartInfo();
                processInfo.CreateNoWindow = true;
                processInfo.FileName = "msiexec.exe";
                // The arguments name the package without a path. The working directory must be the
                // installer's folder so msiexec can resolve Ghost.WindowsService.msi there.
                processInfo.WorkingDirectory = Path.GetDirectoryName(Assets.GhostWindowsServiceInstallerPath);
                processInfo.Verb = "runas";
                // /i installs the package and /qn runs it with no user interface, so the install
                // needs no one at the service's desktop.
                processInfo.Arguments = " /i \"Ghost.WindowsService.msi\" /qn";
                processInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // Process.Start does not wait for msiexec. The kill below therefore runs right
                // after the installer is launched, not after it finishes.
                Process.Start(processInfo);

                KillAllProcess();
            }
            catch (Exception ex)
            {
                _logManager.Error("ServiceClient_DownloadFileCompleted methodunda bir hata meydana geldi!", ex);
            }
        }

        /// <summary>
        /// Kills every process named Ghost.WindowsService.tmp, newest StartTime first. Any error is
        /// logged and not thrown, so callers carry on.
        /// </summary>
        private void KillAllProcess()
        {
            try
            {
                var processes = Process.GetProcessesByName("Ghost.WindowsService.tmp");
                if (processes.Length != 0)
                    processes
                        .ToList()
                        .OrderByDescending(p => p.StartTime)
                        .ToList()
                        .ForEach(y => y.Kill());
            }
            catch (Exception ex)
            {
                _logManager.Error("KillAllProcess methodunda bir hata meydana geldi!", ex);
            }
        }

        /// <summary>
        /// Returns true only when every robot's NtUser has an active session, at least one
        /// robot-app process exists, and every active session has such a process. As a side effect
        /// it reloads the configuration and replaces _robotList.
        /// </summary>
        public bool IsGhostRpaRunningCurrentSession()
        {
            try
            {
                // Process names are matched on Assets.ServiceAppName. The SessionId of each match
                // is compared with the sessions further below.
                List<Process> processes = Process.GetProcessesByName(Assets.ServiceAppName).ToList();
                List<UserProfile> activeUserSessions = ProcessHelper.GetActiveUserSessions();

                foreach (var item in activeUserSessions)
                {
                    _logManager.Info("Active Users:" + item.User);
                }

                string localMachine = Extensions.GetMachineName();
                _logManager.Info("localMachine: " + localMachine);

                var clientConfigurationLocalStorage = AutofacBootstrapper.Resolve<ILocalStorage<ClientConfigurationModel>>();
                ClientConfigurationModel clientConfiguration = clientConfigurationLocalStorage.FindOne(p => p.ApiAddress != "");
                // The tenant is set again before the robot list is requested, as in the
                // constructor, because this runs on every watchdog pass.
                _tenantManager.SetTenantName(clientConfiguration.Organization.GenerateUnderScoreSlug());
                writeNotepad("Tenant:" + clientConfiguration.Organization);

                Result<List<WindowsServiceRobotModel>> robots = AutofacBootstrapper.Resolve<IRobotClient>().GetWindowsServiceRobotList(localMachine, clientConfiguration.Username, clientConfiguration.Password);
                // On failure the list becomes empty rather than null. An empty list passes the
                // per-robot check below, so the result then depends only on processes and
                // sessions.
                if (robots.Success)
                {
                    _robotList = robots.Data;
                }
                else
                {
                    _robotList = new List<WindowsServiceRobotModel>();
                    _logManager.Info("(Ref:265)Servis robot listesi alınamadı!");
                }

                // A single robot whose NtUser has no active session makes the result false. That
                // false is what lets RunRdpWatchDog go on to open sessions.
                foreach (WindowsServiceRobotModel robot in _robotList.ToList())
                {
                    _logManager.Info("robotList.robot: " + robot.NtUser);
                    UserProfile activeUserSession = activeUserSessions.Find(x => x.User == robot.NtUser);
                    if (activeUserSession == null)
                    {
                        _logManager.Info("Run Processe dönmeli");
                        return false;
                    }
                }

                // With no robot-app processes, or no active sessions, the result is false.
                if (processes != null && processes.Count() > 0 && activeUserSessions != null && activeUserSessions.Count() > 0)
                {
                    foreach (var activeUserSession in activeUserSessions)
                    {
                        // For example, with sessions 2 and 3 active and the app running only in
                        // session 2, session 3 fails this check and the method returns false.
                        bool isActiveProcessForCurrentUser = processes.Where(x => x.SessionId == activeUserSession.SessionID).Any();
                        if (!isActiveProcessForCurrentUser)
                        {
                            return false;
                        }
                    }

                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                throw new Exception("IsGhostRpaRunningCurrentSession methodunda hata meydana geldi!", ex);
            }
        }

        /// <summary>
        /// Opens RDP sessions for robots whose users are not signed in, and emails robot owners
        /// when details are missing or the password fails LDAP. It runs once from OnStart and then
        /// on the RDP timer.
        /// </summary>
        private void RunRdpWatchDog(object state)
        {
            try
            {
                _logManager.Info($"RunProcessWatchDog işlemi başladı. isRdp : {_isRDP} - _isProcess : {_isProcess} - _isUpdating : {_isUpdating}");

                // The busy flags are checked before IsGhostRpaRunningCurrentSession is called. The
                // robot-list refresh and session scan therefore happen only when no other job is
                // running, and an exception from that call lands in the catch below.
                if (!_isRDP && !_isProcess && !_isUpdating && !IsGhostRpaRunningCurrentSession())
                {
                    _isRDP = true;
                    // Drops expired email and LDAP throttle entries first, so their time windows
                    // are current for this pass.
                    UserEmailRemoveItems();
                    UserLdapAuthenticationRemoveItems();

                    List<UserProfile> activeUserSessions = ProcessHelper.GetActiveUserSessions();
                    List<Process> processes = Process.GetProcessesByName(Assets.ServiceAppName).ToList();

                    // Filled with robots whose NtUser has no active session, which are the only
                    // ones this pass tries to connect.
                    List<WindowsServiceRobotModel> passiveRobots = new List<WindowsServiceRobotModel>();

                    if (_robotList != null)
                    {
                        /// Aktif olmayan robotları listeye aktar
                        foreach (WindowsServiceRobotModel robot in _robotList)
                        {
                            UserProfile activeUserSession = activeUserSessions.Find(x => x.User == robot.NtUser);
                            if (activeUserSession == null)
                            {
                                _logManager.Info("Pasif robot : " + robot.NtUser);
                                passiveRobots.Add(robot);
                            }
                        }

                        if (passiveRobots.Count() > 0)
                        {
                            bool isRdpProcess = false;
                            bool isRdpUserProcess = bool.Parse(_cryptography.Decrypt(ConfigurationManager.AppSettings["WindowsService.IsRdpUserProcess"]));
                            // Each passive robot takes one of four paths: missing details send an
                            // email, an LDAP rejection sends an email, an LDAP error (null) does
                            // nothing, and a success opens an RDP session.
                            foreach (WindowsServiceRobotModel passiveRobot in passiveRobots)
                            {
                                ///Eksik robot bilgisi varsa email gönder
                                if (string.IsNullOrEmpty(passiveRobot.MachineName) || string.IsNullOrEmpty(passiveRobot.Domain) || string.IsNullOrEmpty(passiveRobot.NtUser) || string.IsNullOrEmpty(passiveRobot.NtPassword))
                                {
                                    // Each optional value is written as an empty string when
                                    // missing, so the message never contains the word null.
                                    string content = "RPA Servis Kullanıcıları sayfasında, " + (!string.IsNullOrEmpty(passiveRobot.MachineName) ? passiveRobot.MachineName : string.Empty) + "  makinasına eklenmiş olan " + (!string.IsNullOrEmpty(passiveRobot.NtUser) ? passiveRobot.NtUser : string.Empty) + " isimli robotun eksik bilgisi olduğu gözükmektedir. Bu nedenle " + (!string.IsNullOrEmpty(passiveRobot.MachineName) ? passiveRobot.MachineName : string.Empty) + " makinasına bağlantı kurulamamaktadır.Lütfen Robot sayfasında Düzenle kısmındaki eksik bilgileri kontrol ediniz.";
                                    EmailSendUser(passiveRobot, content);
                                    _logManager.Info("Eksik robot bilgisi bulunduğundan RDP başlatılmadı."+ passiveRobot.MachineName + "-" + passiveRobot.Domain + "-" + passiveRobot.NtUser);
                                }
                                else
                                {
                                    // The stored password is encrypted. The decrypted form is used
                                    // for both the LDAP check and the RDP login.
                                    string decryptPassword = _cryptography.Decrypt(passiveRobot.NtPassword);
                                    bool? isLdapAuthentication = IsLdapAuthentication(passiveRobot.NtUser, decryptPassword);
                                    // A null result means the LDAP call itself threw. Neither
                                    // branch runs, so there is no email and no connection until a
                                    // later pass.
                                    if (isLdapAuthentication == false)
                                    {
                                        string content = "RPA Servis Kullanıcıları sayfasında, " + (passiveRobot.MachineName) + "  makinasına eklenmiş olan " + (passiveRobot.NtUser) + " isimli robotun şifre bilgisinin hatalı olduğu gözükmektedir. Bu nedenle " + passiveRobot.MachineName + " makinasına bağlantı kurulamamaktadır.Lütfen Robot sayfasında Düzenle kısmındaki şifrenizi kontrol ediniz.";
                                        EmailSendUser(passiveRobot, content);
                                    }
                                    else if (isLdapAuthentication == true)
                                    {
                                        // CreateRdpConnection is synchronous, and isRdpProcess is
                                        // cleared after it on both success and failure. Robots
                                        // that pass LDAP are therefore connected one after another
                                        // within the same pass.
                                        if (!isRdpProcess)
                                        {
                                            _logManager.Info("RDP başlatıldı."+passiveRobot.MachineName+" - "+ passiveRobot.NtUser);
                                            try
                                            {
                                                isRdpProcess = true;
                                                Client rdpClient = new Client();

                                                // The sleep and thread-abort settings are read for
                                                // each connection and passed straight to
                                                // CreateRdpConnection.
                                                int rdpClientSleep = int.Parse(_cryptography.Decrypt(ConfigurationManager.AppSettings["WindowsService.RdpClientSleep"]));
                                                bool isRdpClientThreadAbort = bool.Parse(_cryptography.Decrypt(ConfigurationManager.AppSettings["WindowsService.IsRdpClientThreadAbort"]));
                                                int rdpWhileClientSleep = int.Parse(_cryptography.Decrypt(ConfigurationManager.AppSettings["WindowsService.RdpWhileClientSleep"]));
                                                int rdpErrorClientSleep = int.Parse(_cryptography.Decrypt(ConfigurationManager.AppSettings["WindowsService.RdpErrorClientSleep"]));
                                                bool isRdpConnect = rdpClient.CreateRdpConnection(passiveRobot.MachineName, passiveRobot.NtUser, passiveRobot.Domain, decryptPassword, rdpClientSleep, isRdpClientThreadAbort, rdpWhileClientSleep, rdpErrorClientSleep);
                                                _logManager.Info($"RDP bitti.{passiveRobot.MachineName} - {passiveRobot.NtUser} isRdpConnect : {isRdpConnect}");
                                                isRdpProcess = false;
                                            }
                                            catch (Exception ex)
                                            {
                                                isRdpProcess = false;
                                                _logManager.Error("RDP user aktif edilemedi : " + ex.Message, ex);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                    else
                    {
                        _logManager.Info("Servis robot listesi olmadığı için hiçbir robot aktif edilemedi!");
                    }

                    // Cleared only here or in the catch, so the other timers stay blocked for the
                    // whole pass, including every RDP connection.
                    _isRDP = false;
                }
            }
            catch (Exception ex)
            {
                _isRDP = false;
                _logManager.Error("RunProcessWatchDog metodunda hata meydana geldi!", ex);
            }

            _logManager.Info($"RunProcessWatchDog işlemi bitti. isRdp : {_isRDP} - _isProcess : {_isProcess} - _isUpdating : {_isUpdating}");
        }

        /// <summary>
        /// Removes sent-email records older than EmailLastHour hours. With 24 hours, an email sent
        /// at 08:00 expires after 08:00 the next day. Zero or less leaves the list as it is.
        /// </summary>
        private void UserEmailRemoveItems()
        {
            int emailLastHour = int.Parse(_cryptography.Decrypt(ConfigurationManager.AppSettings["WindowsService.EmailLastHour"]));
            if (emailLastHour > 0 && _userEmailSendList.Any())
            {
                // The entries removed here are the same ones EmailSendUser's window test would no
                // longer match, so pruning does not change which emails go out.
                _userEmailSendList.RemoveAll(x => x.SendDate.AddHours(emailLastHour) < DateTime.Now);
            }
        }

        private void UserLdapAuthenticationRemoveItems()
        {
            int ldapAuthenticationHour = int.Parse(_cryptography.Decrypt(ConfigurationManager.AppSettings["WindowsService.LdapAuthenticationHour"]));
            if (ldapAuthenticationHour > 0 && _userLdapAuthenticationList.Any())
            {
                _userLdapAuthenticationList.RemoveAll(x => x.Date.AddHours(ldapAuthenticationHour) < DateTime.Now);
            }
        }

        /// <summary>
        /// Sends at most one email per matching robot identity within EmailLastHour hours. Nothing
        /// is sent when that setting is zero or less, or when the robot has no NtMail.
        /// </summary>
        private void EmailSendUser(WindowsServiceRobotModel passiveRobot, string content)
        {
            int emailLastHour = int.Parse(_cryptography.Decrypt(ConfigurationManager.AppSettings["WindowsService.EmailLastHour"]));
            if (emailLastHour > 0 && !string.IsNullOrEmpty(passiveRobot.NtMail))
            {
                try
                {
                    // Writes back to the robot object in _robotList so that a null MachineName is
                    // stored and compared as an empty string.
                    if (string.IsNullOrEmpty(passiveRobot.MachineName)) passiveRobot.MachineName = string.Empty;
                    // Matches on domain, user, encrypted password, mail and machine. A changed
                    // password or machine therefore counts as a new identity and gets a fresh
                    // email.
                    UserEmailSend recentUserEmailSend = _userEmailSendList.Where(x => x.Domain == passiveRobot.Domain
                    && x.NtUser == passiveRobot.NtUser
                    && x.NtPassword == passiveRobot.NtPassword
                    && x.NtMail == passiveRobot.NtMail
                    && x.MachineName == passiveRobot.MachineName
                    && x.SendDate.AddHours(emailLastHour) >= DateTime.Now
                    ).FirstOrDefault();

                    // The record is added only after Send returns. If Send throws, nothing is
                    // recorded and the next pass tries again.
                    if (recentUserEmailSend == null)
                    {
                        _logManager.Info("Email gönderilecek. "+passiveRobot.NtUser+" - "+ passiveRobot.NtMail);
                        _emailSender.Send(Assets.MailFrom, Assets.MailPassword, "RPA", Assets.SmtpAdress,
                        Assets.SmtpPort, true, passiveRobot.NtMail, "", "RPA Robot Servis Bağlantısı", content, Core.Enums.Priority.Normal, null, true);
                        _userEmailSendList.Add(new UserEmailSend()
                        {
                            Domain = passiveRobot.Domain,
                            NtUser = passiveRobot.NtUser,
                            NtPassword = passiveRobot.NtPassword,
                            NtMail = passiveRobot.NtMail,
                            MachineName = passiveRobot.MachineName,
                            SendDate = DateTime.Now
                        });
                    }
                }
                catch (Exception ex)
                {
                    _logManager.Error("RunProcessWatchDog - Email gönderimde hata meydana geldi!", ex);
                }
            }
        }

        /// <summary>
        /// Hands the cached robot list and the current active sessions to
        /// ProcessHelper.StartProcessAsCurrentUserRobots on each timer tick. It runs only when no
        /// other job is busy.
        /// </summary>
        public void ProcessRun(object state)
        {
            try
            {
                _logManager.Info($"ProcessRun işlemi başladı. isRdp : {_isRDP} - _isProcess : {_isProcess} - _isUpdating : {_isUpdating}");

                if (!_isRDP && !_isProcess && !_isUpdating)
                {
                    _isProcess = true;
                    List<UserProfile> activeUserSessions = ProcessHelper.GetActiveUserSessions();
                    // Uses _robotList as last set by the constructor or the watchdog, and does not
                    // refresh it itself.
                    ProcessHelper.StartProcessAsCurrentUserRobots(_robotList, activeUserSessions);
                    _isProcess = false;
                }
            }
            catch (Exception ex)
            {
                _isProcess = false;
                _logManager.Error("Process Run metodunda hata meydana geldi.", ex);
            }

            _logManager.Info($"ProcessRun işlemi bitti. isRdp : {_isRDP} - _isProcess : {_isProcess} - _isUpdating : {_isUpdating}");
        }

        /// <summary>
        /// Returns true, false or null. Failures are cached for LdapAuthenticationHour hours so a
        /// rejected password is not sent to LDAP on every pass. Zero turns the check off and always
        /// returns true.
        /// </summary>
        private bool? IsLdapAuthentication(string userName, string password)
        {
            int ldapAuthenticationHour = int.Parse(_cryptography.Decrypt(ConfigurationManager.AppSettings["WindowsService.LdapAuthenticationHour"]));
            if (ldapAuthenticationHour == 0)
                return true;

            bool isAuthenticated = false;
            // Only failures are stored. A stored entry for the same user and password inside the
            // window returns false without contacting LDAP. For example, with 2 hours, a failure
            // at 10:00 is reused at 11:30 and checked again after 12:00.
            UserLdapAuthentication checkUser = _userLdapAuthenticationList.Where(x => x.UserName == userName && x.Password == password && x.Date.AddHours(ldapAuthenticationHour) >= DateTime.Now).FirstOrDefault();
            if (checkUser == null)
            {
                _logManager.Info("IsLdapAuthentication başladı. userName : " + userName);
                try
                {
                    string ldapAddress = _cryptography.Decrypt(ConfigurationManager.AppSettings["LdapAddress"]);
                    isAuthenticated = LdapHelper.IsAuthenticated(ldapAddress, userName, password);
                }
                catch (Exception ex)
                {
                    _logManager.Error("IsLdapAuthentication metodunda hata meydana geldi.", ex);
                    // Nothing is cached on an error. The caller does neither of its actions, and
                    // the next pass asks LDAP again.
                    return null;
                }

                if (isAuthenticated)
                {
                    _logManager.Info("IsLdapAuthentication true : _userLdapAuthenticationList.RemoveAll edildi. userName : " + userName);
                    // After a success, every cached failure for this user is dropped, whatever
                    // password it was stored with.
                    _userLdapAuthenticationList.RemoveAll(x => x.UserName == userName);
                }
                else
                {
                    _logManager.Info("IsLdapAuthentication false : _userLdapAuthenticationList.Add eklendi. userName : " + userName);
                    // The failure is keyed by user and password, so a new password skips the cache
                    // and is checked at once.
                    _userLdapAuthenticationList.Add(new UserLdapAuthentication() { UserName = userName, Password = password, Date = DateTime.Now });
                }
            }
            else
            {
                _logManager.Info("IsLdapAuthentication - Daha önce IsAuthenticated olmadığı için işlem yapılmadan değer dönüldü. userName : " + userName);
            }

            return isAuthenticated;
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Sets the service name reported to the service control manager and creates the container
        /// that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "GhostRpaService";
        }

        /// <summary>
        /// Follows the ServiceBase disposal pattern: it releases the component container only on an
        /// explicit dispose, then defers to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
