using Ghost.Core;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Logging;
using Ghost.Core.Security;
using Ghost.IoC;
using Ghost.Model.Common;
using System;
using System.IO;
using System.ServiceProcess;
using System.Threading;

namespace Ghost.WindowsService
{
    public static class Program
    {
        /// <summary>
        /// Runs GhostRpaService as a service, or with "--console" in this console until Ctrl+C.
        /// "--configure apiAddress organization username password" writes the client configuration
        /// row that the robot desktop app would write, then ends.
        /// </summary>
        public static void Main(string[] args)
        {
            AutofacBootstrapper.Build();

            if (args.Length == 5 && args[0] == "--configure")
            {
                Configure(args[1], args[2], args[3], args[4]);
                return;
            }

            GhostRpaService service = CreateService();

            if (args.Length == 1 && args[0] == "--console")
            {
                var stopped = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stopped.Set();
                };
                service.OnDebug();
                stopped.WaitOne();
                service.Stop();
            }
            else
            {
                ServiceBase.Run(service);
            }
        }

        /// <summary>
        /// Writes the one client configuration row into the GhostLocal.db that GhostRpaService reads.
        /// </summary>
        public static void Configure(string apiAddress, string organization, string username, string password)
        {
            var clientConfigurationLocalStorage = AutofacBootstrapper.Resolve<ILocalStorage<ClientConfigurationModel>>();
            clientConfigurationLocalStorage.ChangeLocalStorage(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "JalveBex RPA", "App", "Robot", "GhostLocal.db"));
            clientConfigurationLocalStorage.Delete(p => true);
            clientConfigurationLocalStorage.Add(new ClientConfigurationModel { ApiAddress = apiAddress, Organization = organization, Username = username, Password = password });
        }

        /// <summary>
        /// GhostRpaService with its dependencies from the built container.
        /// </summary>
        public static GhostRpaService CreateService()
        {
            return new GhostRpaService(AutofacBootstrapper.Resolve<ILogManager>(), AutofacBootstrapper.Resolve<IWorkContext>(),
                AutofacBootstrapper.Resolve<ICryptography>(), AutofacBootstrapper.Resolve<IEmailSender>(), AutofacBootstrapper.Resolve<ITenantManager>());
        }
    }
}
