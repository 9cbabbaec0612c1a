// Generated from Resources.resx (the form ResXFileCodeGenerator writes); add names in the .resx and here.
namespace PeldeRen.Client.Properties
{
    using System.Globalization;
    using System.Resources;

    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("PeldeRen.Client.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string AcplayTcpPlayer_SyncTyping_1 => ResourceManager.GetString("AcplayTcpPlayer_SyncTyping_1", Culture);

        internal static string AddBtHelp => ResourceManager.GetString("AddBtHelp", Culture);

        internal static string AddFavorite => ResourceManager.GetString("AddFavorite", Culture);

        internal static string AutoDownloadRuleAdded => ResourceManager.GetString("AutoDownloadRuleAdded", Culture);

        internal static string BilibiliAndroidIndexTemplate => ResourceManager.GetString("BilibiliAndroidIndexTemplate", Culture);

        internal static string BilibiliExportWindow_StartButton_Click_MesTitle => ResourceManager.GetString("BilibiliExportWindow_StartButton_Click_MesTitle", Culture);

        internal static string BilibiliExportWindow_StartButton_Click_下载目录不存在请选择一个有效的目录 => ResourceManager.GetString("BilibiliExportWindow_StartButton_Click_下载目录不存在请选择一个有效的目录", Culture);

        internal static string BilibiliExportWindow_StartButton_Click_导出完成 => ResourceManager.GetString("BilibiliExportWindow_StartButton_Click_导出完成", Culture);

        internal static string BilibiliExportWindow_StartButton_Click_尚需 => ResourceManager.GetString("BilibiliExportWindow_StartButton_Click_尚需", Culture);

        internal static string BilibiliExportWindow_StartButton_Click_无法搜索到存储卡中的哔哩哔哩动画目录 => ResourceManager.GetString("BilibiliExportWindow_StartButton_Click_无法搜索到存储卡中的哔哩哔哩动画目录", Culture);

        internal static string BilibiliExportWindow_StartButton_Click_目标文件夹所在的磁盘剩余空间不足 => ResourceManager.GetString("BilibiliExportWindow_StartButton_Click_目标文件夹所在的磁盘剩余空间不足", Culture);

        internal static string BilibiliReplayFileTemplate => ResourceManager.GetString("BilibiliReplayFileTemplate", Culture);

        internal static string BilibiliUwpEntryTemplate => ResourceManager.GetString("BilibiliUwpEntryTemplate", Culture);

        internal static string BilibiliUwpInfoTemplate => ResourceManager.GetString("BilibiliUwpInfoTemplate", Culture);

        internal static string BtTaskOpenFailedMsg => ResourceManager.GetString("BtTaskOpenFailedMsg", Culture);

        internal static string CanNotFound => ResourceManager.GetString("CanNotFound", Culture);

        internal static string ConfirmCancelFavorite => ResourceManager.GetString("ConfirmCancelFavorite", Culture);

        internal static string DailyTips => ResourceManager.GetString("DailyTips", Culture);

        internal static string DeleteFavorite => ResourceManager.GetString("DeleteFavorite", Culture);

        internal static string Error => ResourceManager.GetString("Error", Culture);

        internal static string HelpTitle => ResourceManager.GetString("HelpTitle", Culture);

        internal static string LastWeekSuffix => ResourceManager.GetString("LastWeekSuffix", Culture);

        internal static string Library_GroupBy_Duration_10To20 => ResourceManager.GetString("Library_GroupBy_Duration_10To20", Culture);

        internal static string Library_GroupBy_Duration_1To10 => ResourceManager.GetString("Library_GroupBy_Duration_1To10", Culture);

        internal static string Library_GroupBy_Duration_20To30 => ResourceManager.GetString("Library_GroupBy_Duration_20To30", Culture);

        internal static string Library_GroupBy_Duration_30To60 => ResourceManager.GetString("Library_GroupBy_Duration_30To60", Culture);

        internal static string Library_GroupBy_Duration_Less1 => ResourceManager.GetString("Library_GroupBy_Duration_Less1", Culture);

        internal static string Library_GroupBy_Duration_More1h => ResourceManager.GetString("Library_GroupBy_Duration_More1h", Culture);

        internal static string Library_GroupBy_Duration_Unknown => ResourceManager.GetString("Library_GroupBy_Duration_Unknown", Culture);

        internal static string LoadingFailedMessage => ResourceManager.GetString("LoadingFailedMessage", Culture);

        internal static string LoadingWindow => ResourceManager.GetString("LoadingWindow", Culture);

        internal static string MessageTitle => ResourceManager.GetString("MessageTitle", Culture);

        internal static string NextWeekSurfix => ResourceManager.GetString("NextWeekSurfix", Culture);

        internal static string NotLoginCanNotFavorite => ResourceManager.GetString("NotLoginCanNotFavorite", Culture);

        internal static string Notification => ResourceManager.GetString("Notification", Culture);

        internal static string OpenUrlHelp => ResourceManager.GetString("OpenUrlHelp", Culture);

        internal static string OpenUrlHelpCaption => ResourceManager.GetString("OpenUrlHelpCaption", Culture);

        internal static string Operation => ResourceManager.GetString("Operation", Culture);

        internal static string Page_Information => ResourceManager.GetString("Page_Information", Culture);

        internal static string ProgressDialog_DoWork_MB => ResourceManager.GetString("ProgressDialog_DoWork_MB", Culture);

        internal static string RegisterSuccessMessage => ResourceManager.GetString("RegisterSuccessMessage", Culture);

        internal static string RegisterSuccessTitle => ResourceManager.GetString("RegisterSuccessTitle", Culture);

        internal static string RssUrlTitle => ResourceManager.GetString("RssUrlTitle", Culture);

        internal static string ScreenshotDetail => ResourceManager.GetString("ScreenshotDetail", Culture);

        internal static string ScreenshotTitle => ResourceManager.GetString("ScreenshotTitle", Culture);

        internal static string SearchHelpMessage => ResourceManager.GetString("SearchHelpMessage", Culture);

        internal static string SettingsScreenSaveScreenSaveDirBrowseDescription => ResourceManager.GetString("SettingsScreenSaveScreenSaveDirBrowseDescription", Culture);

        internal static string ShowRssUrlMessage => ResourceManager.GetString("ShowRssUrlMessage", Culture);

        internal static string ShY7esCUtw() => ResourceManager.GetString("ShY7esCUtw", Culture);

        internal static string dDo7iwcC2a() => ResourceManager.GetString("dDo7iwcC2a", Culture);

        internal static string SupportedExtensions => ResourceManager.GetString("SupportedExtensions", Culture);

        internal static string SupportedSubtitleExtensions => ResourceManager.GetString("SupportedSubtitleExtensions", Culture);

        internal static string ThisWeekSurfix => ResourceManager.GetString("ThisWeekSurfix", Culture);

        internal static string TitleBarDownloadButton => ResourceManager.GetString("TitleBarDownloadButton", Culture);

        internal static string TitleBarLoginButton => ResourceManager.GetString("TitleBarLoginButton", Culture);

        internal static string TitleBarSettingsButton => ResourceManager.GetString("TitleBarSettingsButton", Culture);

        internal static string TitleBarShareButton => ResourceManager.GetString("TitleBarShareButton", Culture);

        internal static string TorrentFileFilter => ResourceManager.GetString("TorrentFileFilter", Culture);

        internal static string UwpShareRequest => ResourceManager.GetString("UwpShareRequest", Culture);

        internal static string WebHost_LinkCopied => ResourceManager.GetString("WebHost_LinkCopied", Culture);

        internal static string 正在处理 => ResourceManager.GetString("正在处理", Culture);
    }
}
