/*
 * Entry point of the service host: builds the Autofac container and resolves GhostRpaService's
 * five dependencies. It then hands the service to the Service Control Manager, or, with the single
 * argument --console, runs it in the foreground until Ctrl+C.
 */
using Ghost.Core;
using Ghost.Core.Communication;
using Ghost.Core.Logging;
using Ghost.Core.Security;
using Ghost.IoC;
using System;
using System.ServiceProcess;
using System.Threading;

namespace Ghost.WindowsService
{
    public static class Program
    {
        /// <summary>
        /// Runs GhostRpaService as a service, or with "--console" in this console until Ctrl+C.
        /// </summary>
        public static void Main(string[] args)
        {
            // Must run before CreateService, which resolves every dependency from this container.
            AutofacBootstrapper.Build();
            GhostRpaService service = CreateService();

            if (args.Length == 1 && args[0] == "--console")
            {
                var stopped = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    // Cancelling the default Ctrl+C handling keeps the process alive, so Stop runs
                    // after the wait.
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
        /// GhostRpaService with its dependencies from the built container.
        /// </summary>
        public static GhostRpaService CreateService()
        {
            return new GhostRpaService(AutofacBootstrapper.Resolve<ILogManager>(), AutofacBootstrapper.Resolve<IWorkContext>(),
                AutofacBootstrapper.Resolve<ICryptography>(), AutofacBootstrapper.Resolve<IEmailSender>(), AutofacBootstrapper.Resolve<ITenantManager>());
        }
    }
}
