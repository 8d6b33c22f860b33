// Stands in for the robot desktop app's configuration step (the app is not in the code base): writes the client configuration row that the app keeps in its GhostLocal.db and that GhostRpaService reads.
using Ghost.Core.Data;
using Ghost.Model.Common;
using System;
using System.IO;

namespace Ghost.RobotApp
{
    /// <summary>
    /// Usage: RobotApp.exe apiAddress organization username password.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Configure(args[0], args[1], args[2], args[3]);
        }

        /// <summary>
        /// Replaces the one client configuration row of the robot app's GhostLocal.db under %ProgramData%, the
        /// file that GhostRpaService opens, as it does from Assets.RunningApp.
        /// </summary>
        public static void Configure(string apiAddress, string organization, string username, string password)
        {
            Assets.RunningApp = "Robot";
            ILocalStorage<ClientConfigurationModel> clientConfigurationLocalStorage = new LocalStorage<ClientConfigurationModel>();
            clientConfigurationLocalStorage.ChangeLocalStorage(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "JalveBex RPA", "App", Assets.RunningApp, "GhostLocal.db"));
            clientConfigurationLocalStorage.Delete(p => true);
            clientConfigurationLocalStorage.Add(new ClientConfigurationModel { ApiAddress = apiAddress, Organization = organization, Username = username, Password = password });
        }
    }
}
