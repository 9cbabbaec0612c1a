/*
 * Offers an upgrade prompt when the installed .NET Framework 4.x is older than 4.6.2. CanExecute
 * decides whether to prompt, based on the registry release number and a saved guide flag. Execute
 * shows the detected version and, if the user clicks OK, saves the flag and opens a download page.
 * Both methods read the number through Get_Release_On_Registry, and Get_DotNetFramMinor turns it
 * into display text.
 */
using Torlatro.EventService;
using Torlatro.EventService.Event;
using System;
using System.Threading.Tasks;
using System.Windows;
using Zensatec.ClientModel;
using PeldeRen.Client;
using Zensatec.Configuration;
using System.Diagnostics;
using Microsoft.Win32;

namespace BackgroundCommands
{
    class Net462UpgradeCommand : IBackgroundCommand
    {
        public async Task Execute(object arg)
        {
            var tips = @"
弹弹play 11.0 使用.Net 4.6.2运行
请用户尽快安装
";
            var version = Get_DotNetFramMinor(Get_Release_On_Registry());
            var ex = new MessageBoxEvent("运行此版本需要 .Net 4.6.2 的支持：" + version + tips, GlobalConfig.Localize.Message, MessageBoxButton.OKCancel);
            await ex.Invoke();
            if (ex.MessageBoxResult == MessageBoxResult.OK)
            {
                // Once saved, this flag makes CanExecute return false on later runs. Cancel saves
                // nothing, so the prompt appears again next time.
                GlobalConfig.Guide.Config.Net462Upgrade = true;
                GlobalConfig.Guide.Save();
                Process.Start(@"https://go.microsoft.com/fwlink/?LinkId=2085155");
            }
        }

        /// <summary>
        /// Returns false under UWP, after the prompt was accepted, or when any argument is passed,
        /// since element zero is the executable. Otherwise it returns true only below 394802, the
        /// value Get_DotNetFramMinor labels 4.6.2.
        /// </summary>
        public async Task<bool> CanExecute(object arg)
        {
            if (App.IsUwp)
                return false;
            if (GlobalConfig.Guide.Config.Net462Upgrade)
                return false;
            if (Environment.GetCommandLineArgs().Length > 1)
                return false;
            return Get_Release_On_Registry() < 394802;
        }

        public string Name => @"4.6.2 Upgrade";

        static int Get_Release_On_Registry()
        {
            //读取.Net Framework 注册的发行版号
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                // A missing key or Release value yields 0. CanExecute treats 0 as below 4.6.2, and
                // Get_DotNetFramMinor maps it to "<4.5".
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    return (int)ndpKey.GetValue("Release");
                }
                else
                {
                    return 0;
                }
            }
        }
    
        /// <summary>
        /// Thresholds are checked from highest down and the first match wins: 394802 gives "4.6.2",
        /// while 394801 gives "4.6.1".
        /// </summary>
        static string Get_DotNetFramMinor(int getReleaseVersion)
        {
            //由注册的发行版号读取版本信息
            if (getReleaseVersion >= 461808)
                return @".Net 4.7.2或更新版本（该版本之后.Net不再支持小版本号的破坏性更改）";
            else if (getReleaseVersion >= 461308)
                return @"4.7.1";
            else if (getReleaseVersion >= 460798)
                return @"4.7";
            else if (getReleaseVersion >= 394802)
                return @"4.6.2";
            else if (getReleaseVersion >= 394254)
                return @"4.6.1";
            else if (getReleaseVersion >= 393295)
                return @"4.6";
            else if (getReleaseVersion >= 379893)
                return @"4.5.2";
            else if (getReleaseVersion >= 378675)
                return @"4.5.1";
            else if (getReleaseVersion >= 378389)
                return @"4.5.2 Preview";
            else
                return @"<4.5";
        }
    }
}
