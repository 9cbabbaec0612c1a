using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoDownloadRule = Zensatec.Configuration.AutoDownloadRule;
using Zensatec.Entity.Model;
using RegisterResponse = Zensatec.Entity.ServiceEntity.RegisterResponse;

namespace Zensatec.ClientModel
{
    /// <summary>
    /// The user's account: sign-in, profile, play history, favourites and the pages that need a
    /// signed-in user.
    /// </summary>
    public interface IUserManager
    {
        LoginResult Status { get; }

        Task TryLogin();

        /// <summary>
        /// Returns an empty string on success, else the reason.
        /// </summary>
        Task<string> TryLoginMainUser(string userName, string password);

        Task WaitForStableLoginStatus();

        /// <summary>
        /// Drops the saved and the current token; the status becomes LoggedOut.
        /// </summary>
        void LogOff();

        Task<bool> UpdateUserScreenName(string screenName);

        Task<bool> UpdateUserPassword(string oldPassword, string newPassword);

        string GetAuthenticationUrl(OAuthType authenticationType, Guid authenticationCode);

        string GetAuthenticationQueryUrl(Guid authenticationCode);

        Task<List<UserPlayHistoryAnime>> RefreshPlayHistory(DateTime fromDate, DateTime toDate);

        Task<bool> AddPlayHistory(long episodeId);

        Task<BangumiDetails> GetBangumiDetails(int animeId);

        Task<HomepageResponseV2> GetHomepage();

        Task<BangumiIntro[]> GetShinBangumiList();

        Task<BangumiIntro[]> GetSeasonBangumiList(int year, int month);

        Task<BangumiQueueIntroResponseV2> GetBangumiQueueIntro();

        Task<BangumiQueueDetailsResponseV2> GetBangumiQueueDetails();

        Task<List<UserFavoriteItem>> GetFavorites(bool onlyOnAir = true);

        Task<bool> AddFavorite(int animeId, FavoriteStatus? favoriteStatus = null, int rating = 0, string comment = null);

        Task<bool> DeleteFavorite(int animeId);

        Task<LoginResponse> RegisterMainUser(string userName, string password, string email, string screenName);

        Task<ResetPasswordResponseV2> ResetPassword(string userName, string email);

        Task<FindMyIdResponse> FindMyId(string email);

        Task<RegisterResponse> RegisterMainUserAndRelate(string userName, string password, string email, string screenName, int userId, int token);

        Task<RegisterResponse> RelateUserToMainUser(int userId, int token, string userName, string password);

        /// <summary>
        /// True when the auto-download rules are also kept by the service.
        /// </summary>
        bool CanSyncSoap { get; }

        IEnumerable<AutoDownloadRule> GetAllRules();

        /// <summary>
        /// Sends the rule to the service and returns the service's copy.
        /// </summary>
        Task<AutoDownloadRule> SubscribeRule(AutoDownloadRule rule);

        void AddLocalRule(AutoDownloadRule rule);

        void UpdateLocalRule(AutoDownloadRule rule);
    }
}
