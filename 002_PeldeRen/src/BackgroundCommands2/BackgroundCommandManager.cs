/*
 * Runs a fixed set of background commands concurrently, each on its own thread-pool task. Each
 * task first awaits the command's CanExecute, skips the command if it returns false, then logs the
 * start and awaits Execute. Exceptions from Execute are logged as warnings instead of being
 * thrown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zensatec.ClientModel;
using Torlatro.Injection;
using Torlatro.Log;

namespace BackgroundCommands2
{
    internal class BackgroundCommandManager:GeneralInjected, ICommandManager
    {
        private readonly List<IBackgroundCommand> availableCommands;

        /// <summary>
        /// Returns the internal list itself, so a caller that edits it changes what a default
        /// RunCommands call will run.
        /// </summary>
        public List<IBackgroundCommand> GetAvailableCommands()
        {
            return availableCommands;
        }

        public async Task RunCommands(IEnumerable<IBackgroundCommand> commands=null)
        {
            // With no argument the shared list is used; otherwise the sequence is copied into a
            // new list before the tasks start.
            List
                <IBackgroundCommand> list = commands == null?availableCommands:new List<IBackgroundCommand>(commands);
            // The returned task completes after every command's task finishes; an exception from
            // CanExecute is not caught and would fault it.
            await Task.WhenAll(list.Select(cmd =>
            {
                return Task.Run(async () =>
                {
                    var shouldRun = await cmd.CanExecute();
                    if(!shouldRun)
                        return;
                    Logger.Info(@"开始执行后台操作:" + cmd.Name);
                    try
                    {
                        await cmd.Execute();
                    }catch(System.Exception ex)
                    {
                        Logger.Warning(ex,@"后台正在执行时发生错误:", @"执行后台命令操作");
                    }
                });
            }));
        }

        /// <summary>
        /// List order sets only the start order, since the commands then run in parallel.
        /// </summary>
        public BackgroundCommandManager()
        {
            availableCommands = new List<IBackgroundCommand>()
            {
                new DelayedCommands.DelayedCommand(),
                new UpdateCommands.AutoUpdateCommand(),
                new WebHostMigration.WebHostMigrationCommand(),
                new TrackerUpdate.TrackerUpdateCommand(),
                new BackgroundCommands3.AutoDownloadCommand(),
                new DailyEpisodeTask.DailyEpisodeTaskCommand()
            };
        }
    }
}
