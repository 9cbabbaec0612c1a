/*
 * Backs the screenshot-saving settings page. When constructed, SaveScreenViewModel loads the save
 * directory, image format and three flags from the shared GlobalConfig.SaveScreen.Config. Each
 * property setter raises a change notification, copies the new value back into that config and
 * calls Save. The constructor assigns through those setters, so building the view model triggers a
 * Save for each loaded setting. Two commands change the directory through the same setter: one
 * picks a folder in a browser dialog, the other resets it to the application data directory.
 */
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PeldeRen.Client.Pages.Settings
{
    #region SaveScreen.xaml.cs

    /// <summary>
    /// SaveScreen.xaml 的交互逻辑
    /// </summary>
    public partial class SaveScreen : UserControl
    {
        public SaveScreen()
        {
            InitializeComponent();
        }
    }

    #endregion

    #region SaveScreenViewModel

    public class SaveScreenViewModel : NotifyPropertyChanged
    {
        public SaveScreenViewModel()
        {
            // This assigns through the property rather than the field, so the loaded value is
            // written straight back and saved; the same holds for each config-backed assignment in
            // this constructor.
            DirectoryPath = Zensatec.Configuration.GlobalConfig.SaveScreen.Config.DirectoryPath;
            BrowseDirectoryCommand = new RelayCommand((a) =>
            {
                using (var dialog = new System.Windows.Forms.FolderBrowserDialog()
                {
                    ShowNewFolderButton = true,
                    Description = PeldeRen.Client.Properties.Resources.SettingsScreenSaveScreenSaveDirBrowseDescription
                })
                {
                    // The do/while(false) block runs exactly once. Break on Cancel skips the
                    // assignment and leaves the current directory unchanged, while any other
                    // dialog result takes SelectedPath.
                    do
                    {
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                        {
                            break;
                        }
                        DirectoryPath = dialog.SelectedPath;
                    } while (false);
                }
            });
            RestoreDefaultCommand = new RelayCommand((a) =>
            {
                // This goes through the DirectoryPath setter, so the reset is notified and saved
                // just like a browsed folder.
                DirectoryPath = Zensatec.Configuration.ZensatecApp.ApplicationDataDirectory;
            });
            ImageFormat = Zensatec.Configuration.GlobalConfig.SaveScreen.Config.Format;
            // Key and value hold the same text, so a view reading either one gets the same format
            // string that ImageFormat stores.
            ImageFormats = new ObservableCollection<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("png", "png"),
                new KeyValuePair<string, string>("jpg", "jpg"),
                new KeyValuePair<string, string>("bmp", "bmp"),
            };
            SaveToClipboard = Zensatec.Configuration.GlobalConfig.SaveScreen.Config.SaveToClipboard;
            ShowShareWindow = Zensatec.Configuration.GlobalConfig.SaveScreen.Config.ShowShareWindow;
            PreferNative = Zensatec.Configuration.GlobalConfig.SaveScreen.Config.PreferNative;
        }

        private string m_DirectoryPath;
        /// <summary>
        /// 截图默认保存目录
        /// </summary>
        public string DirectoryPath
        {
            get { return m_DirectoryPath; }
            // There is no equality check, so assigning the current value again still notifies and
            // saves the whole SaveScreen config; the other config-backed setters below follow the
            // same pattern.
            set
            {
                m_DirectoryPath = value;
                // Listeners are notified before the config is touched, so if Save throws, the view
                // already shows the new value.
                OnPropertyChanged("DirectoryPath");
                Zensatec.Configuration.GlobalConfig.SaveScreen.Config.DirectoryPath = m_DirectoryPath;
                Zensatec.Configuration.GlobalConfig.SaveScreen.Save();
            }
        }

        /// <summary>
        /// 浏览按钮命令
        /// </summary>
        public ICommand BrowseDirectoryCommand { get; set; }

        /// <summary>
        /// 恢复默认按钮命令        
        /// </summary>
        public ICommand RestoreDefaultCommand { get; set; }

        private string m_ImageFormat;
        /// <summary>
        /// 截图格式
        /// </summary>
        public string ImageFormat
        {
            get { return m_ImageFormat; }
            set
            {
                // Like DirectoryPath, this setter keeps the field and the shared config in step
                // and saves on every assignment.
                m_ImageFormat = value;
                OnPropertyChanged("ImageFormat");
                Zensatec.Configuration.GlobalConfig.SaveScreen.Config.Format = m_ImageFormat;
                Zensatec.Configuration.GlobalConfig.SaveScreen.Save();
            }
        }

        private bool m_SaveToClipboard;
        /// <summary>
        /// 是否将截图保存到剪切板
        /// </summary>
        public bool SaveToClipboard
        {
            get { return m_SaveToClipboard; }
            set
            {
                m_SaveToClipboard = value;
                OnPropertyChanged("SaveToClipboard");
                Zensatec.Configuration.GlobalConfig.SaveScreen.Config.SaveToClipboard = m_SaveToClipboard;
                Zensatec.Configuration.GlobalConfig.SaveScreen.Save();
            }
        }

        private bool m_ShowShareWindow;
        /// <summary>
        /// 是否显示分享窗口
        /// </summary>
        public bool ShowShareWindow
        {
            get { return m_ShowShareWindow; }
            set
            {
                m_ShowShareWindow = value;
                OnPropertyChanged("ShowShareWindow");
                Zensatec.Configuration.GlobalConfig.SaveScreen.Config.ShowShareWindow = m_ShowShareWindow;
                Zensatec.Configuration.GlobalConfig.SaveScreen.Save();
            }
        }

        private bool m_PreferNative;
        /// <summary>
        /// 是否使用获取原始视频帧?
        /// </summary>
        public bool PreferNative
        {
            get { return m_PreferNative; }
            set
            {
                m_PreferNative = value;
                OnPropertyChanged("PreferNative");
                Zensatec.Configuration.GlobalConfig.SaveScreen.Config.PreferNative = m_PreferNative;
                Zensatec.Configuration.GlobalConfig.SaveScreen.Save();
            }
        }

        /// <summary>
        /// This list is not backed by config; its setter only notifies and never saves.
        /// </summary>
        private ObservableCollection<KeyValuePair<string, string>> m_ImageFormats;
        public ObservableCollection<KeyValuePair<string, string>> ImageFormats
        {
            get
            {
                return m_ImageFormats;
            }
            set
            {
                m_ImageFormats = value;
                OnPropertyChanged("ImageFormats");
            }
        }
    }

    #endregion
}
