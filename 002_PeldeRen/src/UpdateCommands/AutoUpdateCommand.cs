/*
 * Background command that runs the product update only when auto update is enabled in the
 * connection config and a freshly refreshed status shows a pending download.
 */
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Entity;
using Torlatro;
using Torlatro.Injection;
using Torlatro.Log;
using log4net;
using System;
using System.Threading.Tasks;

namespace UpdateCommands
{
    internal class AutoUpdateCommand : GeneralInjected, IBackgroundCommand
    {
        [Inject]
        public IUpdateManager UpdateManager { get; set; }

        public string Name { get { return "更新补丁数据"; } }

        public async Task Execute(object a)
        {
            await UpdateManager.ExecuteUpdate();
        }
        public async Task<bool>  CanExecute(object a)
        {
            if (GlobalConfig.Connection.Config.EnableAutoUpdate)
            {
                // The status is awaited and refreshed before it is compared, so the answer
                // reflects the current update state rather than whatever value was held earlier.
                await  UpdateManager.RefreshProductUpdateStatus();
                return UpdateManager.Status == ProductUpdateStatus.WaitForDownloading;
            }
            Logger.Info("Auto update is disabled");
            return false;
        }
    }
}
