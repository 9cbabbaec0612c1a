/*
 * Two background commands, each gated by CanExecute: one retries the user login whenever a stored
 * JWT token exists, and the other runs the batch episode-update task at most about once a day,
 * tracked through a saved timestamp.
 */
using System;
using System.Threading.Tasks;
using Zensatec.ClientModel;

namespace AutoLogin
{
    class AutoLoginCommand : Torlatro.Injection.GeneralInjected, IBackgroundCommand
    {

        [Torlatro.Injection.Inject]
        public IUserManager UserManager { get; set; }

        public string Name => ("登录命令");

        public async Task Execute(object p)
        {
            await UserManager.TryLogin();
        }

        public async Task<bool> CanExecute(object p)
        {
            // Blank or whitespace-only tokens count as absent, so no login is tried.
            return !string.IsNullOrWhiteSpace(Zensatec.Configuration.GlobalConfig.User.Config.JwtToken);
        }
    }
}

namespace DailyEpisodeTask
{
    class DailyEpisodeTaskCommand : Torlatro.Injection.GeneralInjected, IBackgroundCommand
    {
        [Torlatro.Injection.Inject]
        public IDistributionTaskManager DistributionTaskManager { get; set; }

        public string Name => ("季度批量更新番剧命令");

        private bool Timeout(DateTime today)
        {
            var last = DateTime.Parse(Zensatec.Configuration.GlobalConfig.Connection.Config.LastEpTask);
            var time = today - last;
            // Days counts whole days only, so a gap of 23h59m gives 0 and returns false, while 24h
            // gives 1.
            if (time.Days >= 1)
            {
                return true;
            }
            return false;
        }
        public async Task Execute(object p)
        {
            // The timestamp is stored and saved before the task runs, so it advances even if
            // ExecuteEpTask throws; Timeout later reads this string back with DateTime.Parse.
            Zensatec.Configuration.GlobalConfig.Connection.Config.LastEpTask = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            Zensatec.Configuration.GlobalConfig.Connection.Save();
            var re = await DistributionTaskManager.ExecuteEpTask();
            Torlatro.Log.Logger.Info("执行批量更新番剧任务：" + re.ToString());
        }

        public async Task<bool> CanExecute(object p)
        {
            return Timeout(DateTime.Now);
        }
    }
}
