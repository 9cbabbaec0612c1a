using System.Configuration;

namespace PeldeRen.ClientLibrary.Properties
{
    /// <summary>
    /// The service address templates the client reads by name. No value is built in: they come
    /// from the application's configuration (section PeldeRen.ClientLibrary.Properties.Settings1);
    /// an unset key reads as null.
    /// </summary>
    internal sealed class Settings1 : ApplicationSettingsBase
    {
        private static readonly string[] Keys =
        {
            "GetLoginResult", "LoginMainUser", "RegisterMainUser", "RegisterMainUserAndRelate", "RelateUserToMainUser",
            "UpdateUserProfile", "ResetPassword", "QQLoginPage", "WeiboLoginPage", "QQLoginQuery", "GetHomepage",
            "SendCommentUrl", "SendCommentUrl2", "GetCorrplayDanmakuUrl", "GetGenericDanmakuUrl",
            "Match", "RelatedUrl", "PostRelated", "UploadSubmitItem", "SearchMatchUrl", "SearchAnime", "SearchAnimeOnly",
            "PlayHistory.AddPlayHistory", "PlayHistory.GetPlayHistory", "PlayHistory.GetPlayHistoryOfAnime",
            "PlayHistory.Acplay.BangumiQueue.Intro", "PlayHistory.Acplay.BangumiQueue.Details",
            "PlayHistory.GetFavorite", "PlayHistory.AddFavorite", "PlayHistory.DeleteFavorite",
            "TvAdLogApi", "UserChannelApi", "TvChannelInfoApi", "TvChannelListApi", "FilterDefinationApi",
            "DistributionTaskApi", "DistributionReportApi",
            UpdateServices.ServerAddress.P_CHECK_PRODUCT_UPDATE, UpdateServices.ServerAddress.P_CHECK_PRODUCT_UPDATE_BETA,
            UpdateServices.ServerAddress.P_CHECK_PROVIDER_UPDATE, UpdateServices.ServerAddress.P_GET_ANNOUNCEMENT,
        };

        public static Settings1 Default { get; } = (Settings1)Synchronized(new Settings1());

        private Settings1()
        {
            // The names hold dots, so the settings are declared here rather than as properties.
            var provider = new LocalFileSettingsProvider();
            provider.Initialize(nameof(LocalFileSettingsProvider), null);
            Providers.Add(provider);
            foreach (var key in Keys)
            {
                var attributes = new SettingsAttributeDictionary { { typeof(ApplicationScopedSettingAttribute), new ApplicationScopedSettingAttribute() } };
                Properties.Add(new SettingsProperty(key, typeof(string), provider, false, null, SettingsSerializeAs.String, attributes, false, false));
            }
        }
    }
}
