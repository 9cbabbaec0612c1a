/*
 * Installs a font file into the Fonts special folder as a background command. CanExecute is true
 * only while no file of the configured name is in that folder. Execute then copies the font there,
 * registers it with GDI, broadcasts a message and records it in a profile entry.
 */
namespace FontCommands
{


    internal partial class FontInstallCommand : Zensatec.ClientModel.IBackgroundCommand
    {
        // 命令名称
        public string Name
        {
            get { return Resources2.StringResources.GetString(54050); }
        }


        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        private static extern int WriteProfileString(string lpszSection, string lpszKeyName, string lpszString);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int SendMessage(int hWnd, uint Msg, int wParam, int lParam);

        // 执行后台命令
        async public System.Threading.Tasks.Task Execute(object a)
        {
            string folder = Resources2.StringResources.GetString(93672);
            // The source is joined from the same file name that CanExecute checks, so after a
            // successful copy CanExecute turns false.
            InstallFontFile(folder + System.IO.Path.DirectorySeparatorChar + Resources2.StringResources.GetString(54076), Resources2.StringResources.GetString(93684));
        }

        // 判断是否能执行
        public System.Threading.Tasks.Task<bool> CanExecute(object a)
        {
            return System.Threading.Tasks.Task.FromResult(!IsInstalled(Resources2.StringResources.GetString(54076)));
        }

        // 安装字体文件
        [System.Runtime.InteropServices.DllImport("gdi32")]
        private static extern int AddFontResource(string lpFileName);
        [System.Runtime.InteropServices.DllImport("gdi32")]
        private static extern int RemoveFontResource(string lpFileName);
        /// <summary>
        /// Returns the AddFontResource result, or 0 when the destination already exists and nothing
        /// is done.
        /// </summary>
        public static int InstallFontFile(object a, object b)
        {
            string c = default(string);
            int d = default(int);
            // Only the source's file name is kept, so a path ending in x.ttf lands as Fonts\x.ttf.
            c = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Fonts), System.IO.Path.GetFileName((string)a));
            if (!System.IO.File.Exists(c))
            {
                System.IO.File.Copy((string)a, c);
                d = AddFontResource(c);
                SendMessage(65535, 29u, 0, 0);
                // The profile key b maps to the full copied path.
                WriteProfileString(Resources2.StringResources.GetString(54104), (string)b, c);
            }
            return d;
        }

        // 卸载字体文件
        private static bool UnInstallFont(object a)
        {
            string b = default(string);
            // Unlike InstallFontFile, a is joined as given, so it must be a bare file name.
            b = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Fonts), (string)a);
            RemoveFontResource(b);
            try
            {
                System.IO.File.Delete(b);
            }
            catch (System.Exception)
            {
                // Reports false after a failed delete even though the font resource was already
                // removed.
                return false;
            }
            return true;
        }

        // 构造函数
        public FontInstallCommand()
        {
            RunBootstrap();
        }
		
		static void RunBootstrap() {
			Account.Startup.Bootstrapper2.Warmup();
		}

        private static bool IsInstalled(object a)
        {
            // Checks only that the file exists, not whether GDI has the font loaded.
            return System.IO.File.Exists(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Fonts), (string)a));
        }
    }

}
