/*
 * A background command that runs the account bootstrapper's warm-up when it is constructed. It
 * reports a localized name and always allows execution.
 */
namespace DelayedCommands
{
    internal partial class DelayedCommand : Zensatec.ClientModel.IBackgroundCommand
    {
        // 命令显示名称
        public string Name
        {
            // The name is looked up on every read, so it follows the current resource language.
            get { return Resources2.StringResources.GetString(54008); }
        }
        // 执行后台命令
        public async System.Threading.Tasks.Task Execute(object a)
        {
        }

        // 判断是否能执行
        async public System.Threading.Tasks.Task<bool> CanExecute(object a)
        {
            // Always allowed to run, with no condition checked.
            return true;
        }

        public DelayedCommand()
        {
            // The warm-up runs during construction, before Execute is ever called.
            RunBootstrap();
        }
		
		static void RunBootstrap() {
			Account.Startup.Bootstrapper2.Warmup();
		}
    }
}
