/*
 * Implements the IUserManager operations of UserManager as thin wrappers over async helpers
 * defined elsewhere in the partial class. These cover screen-name and password changes, OAuth
 * login page URLs, sign-out, watch history, anime listings, the bangumi queue and favorites. Most
 * methods just await a helper and return its result. Only the screen-name and password updates
 * catch exceptions, logging them and returning false. LogOff clears the JWT in three places (the
 * saved user config, the cached token field and the Swagger client's default configuration) before
 * setting the login status.
 */
using Zensatec.ClientModel;
using Zensatec.Configuration;
using PeldeRen.ClientLibrary.Service;
using Torlatro.Injection;
using Torlatro.Log;
using Zensatec.Entity.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace AccountManagement
{
    /// <summary>
    /// Manager responsible for user login/log-off operations
    /// </summary>
    internal partial class UserManager : GeneralInjected, IUserManager
    {
        /// <summary>
        /// 修改用户的显示昵称
        /// </summary>
        /// <param name="screenName"></param>
        /// <returns></returns>
        public async Task<bool> UpdateUserScreenName(string screenName)
        {
            // Any exception from the helper is logged and turned into false, so callers see a
            // failed rename as a false result rather than an exception.
            try
            {
                return await UpdateMyInfoAsync(screenName);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "---- Update screen name failed ----");
                return false;
            }
        }

        /// <summary>
        /// 修改用户的密码
        /// </summary>
        /// <param name="oldPassword"></param>
        /// <param name="newPassword"></param>
        /// <returns></returns>
        public async Task<bool> UpdateUserPassword(string oldPassword, string newPassword)
        {
            // Same pattern as the screen-name update: an exception becomes a logged error and a
            // false result.
            try
            {
                return await ChangePasswordAsync(oldPassword, newPassword);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "---- Update password error ----");
                return false;
            }
        }

        public string GetAuthenticationUrl(OAuthType authenticationType, Guid authenticationCode)
        {
            // Only QQ and Weibo produce a URL, each passing its own string resource to the client.
            // Any other OAuthType returns null, so callers must handle a null result.
            switch (authenticationType)
            {
                case OAuthType.QQ:
                    return authenticationClient.GetLoginPageUrl(Resources2.StringResources.GetString(50002), authenticationCode);
                case OAuthType.Weibo:
                    return authenticationClient.GetLoginPageUrl(Resources2.StringResources.GetString(50016), authenticationCode);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unlike GetAuthenticationUrl, this does not depend on the provider type; only the Guid
        /// code is passed to the client.
        /// </summary>
        public string GetAuthenticationQueryUrl(Guid authenticationCode)
        {
            return authenticationClient.GetLoginQueryPageUrl(authenticationCode);
        }

        public void LogOff()
        {
            Logger.Info(Resources2.StringResources.GetString(50154));
            // The config token is cleared before Save is called, so the saved user config no
            // longer holds the token.
            GlobalConfig.User.Config.JwtToken = null;
            GlobalConfig.User.Save();
            cachedUserToken = "";
            // The Swagger client's shared default configuration keeps its own copy of the token.
            // Clearing it keeps later calls through that configuration from sending the old token.
            IO.Swagger.Client.Configuration.Default.JwtToken = null;

            // LogOff always reports LoggedOut, so anything watching the status treats a sign-out
            // the same as a failed sign-in.
            Status.LoginStatus = LoginStatus.LoggedOut;
        }

        public async Task<List<UserPlayHistoryAnime>> RefreshPlayHistory(DateTime fromDate, DateTime toDate)
        {
            return await GetUserWatchHistory(fromDate, toDate);
        }

        public async Task<BangumiDetails> GetBangumiDetails(int animeId)
        {
            return await GetAnimeDetail(animeId);
        }

        public async Task<bool> AddPlayHistory(long episodeId)
        {
            bool result = await AddUserWatchHistory(episodeId);
            return result;
        }

        public async Task<BangumiIntro[]> GetShinBangumiList()
        {
            return await GetAnimeShinBan();
        }

        public async Task<BangumiIntro[]> GetSeasonBangumiList(int year, int month)
        {
            return await GetAnimeOnAir(year, month);
        }

        public async Task<BangumiQueueIntroResponseV2> GetBangumiQueueIntro()
        {
            return await GetBangumiQueueIntroAsync();
        }

        public async Task<BangumiQueueDetailsResponseV2> GetBangumiQueueDetails()
        {
            return await GetBangumiQueueDetailAsync();
        }

        /// <summary>
        /// With no argument, onlyOnAir defaults to true and is passed on as true to the helper.
        /// </summary>
        public async Task<List<UserFavoriteItem>> GetFavorites(bool onlyOnAir = true)
        {
            return await GetUserFavoriteAsync(onlyOnAir);
        }

        /// <summary>
        /// Add favorite with particular type of item.
        /// </summary>
        /// <param name="animeId"></param>
        /// <param name="favoriteStatus"></param>
        /// <param name="rating"></param>
        /// <param name="comment"></param>
        /// <returns></returns>
        public async Task<bool> AddFavorite(int animeId, FavoriteStatus? favoriteStatus = null, int rating = 0, string comment = null)
        {
            // The optional status, rating and comment are forwarded unchanged. Their defaults are
            // null, 0 and null.
            bool result = await AddFavoriteAsync(animeId, favoriteStatus, rating, comment);
            return result;
        }

        /// <summary>
        /// Delete a particular item from Favorites list
        /// </summary>
        /// <param name="animeId"></param>
        /// <returns></returns>
        public async Task<bool> DeleteFavorite(int animeId)
        {
            // Exceptions from DeleteFavoriteAsync are not caught here and reach the caller, unlike
            // in the profile updates.
            bool result = await DeleteFavoriteAsync(animeId);
            return result;
        }
    }
}
