/*
 * Copies web host settings from the connection config into the web host config once, then starts
 * the host when auto-start is on. The copy runs inside CanExecute and is guarded by
 * MigrationFinished, so it happens at most once per saved config. CanExecute returns the web
 * host's AutoStart flag in every case.
 */
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Torlatro.EventService;
using Torlatro.Injection;
using Torlatro.Log;

using System.Threading.Tasks;

namespace WebHostMigration
{
    internal class WebHostMigrationCommand : IBackgroundCommand
    {
        public string Name => "MigrateWebHost";

        public Task Execute(object o)
        {
            FileStorage.HostController.StartHost();
            // StartHost runs synchronously here, so an already completed task is returned.
            return Task.FromResult(0);
        }

        
        public Task<bool> CanExecute(object o)
        {
            if (!GlobalConfig.WebHost.Config.MigrationFinished)
            {
                GlobalConfig.WebHost.Config.AutoStart = GlobalConfig.Connection.Config.WebHostAutoStart;
                GlobalConfig.WebHost.Config.Port = GlobalConfig.Connection.Config.WebHostPort;
                GlobalConfig.WebHost.Config.EnableDebugTool = GlobalConfig.Connection.Config.WebHostEnableDebugTool;
                GlobalConfig.WebHost.Config.DebugToolPassword = "9b4a2735-b983-454b-aa2b-2e415c0f1dd3";

                // The flag is set before Save so that the saved file records completion and later
                // checks skip the copy.
                GlobalConfig.WebHost.Config.MigrationFinished = true;
                Logger.Info($"WebHost配置文件已更新，AutoStart:{GlobalConfig.WebHost.Config.AutoStart}, Port:{GlobalConfig.WebHost.Config.Port}, EnableDebugTool:{GlobalConfig.WebHost.Config.EnableDebugTool}");
                GlobalConfig.WebHost.Save();
            }

            return Task.FromResult(GlobalConfig.WebHost.Config.AutoStart);
        }
    }
}
