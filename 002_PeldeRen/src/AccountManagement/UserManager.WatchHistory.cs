/*
 * Fetches and records a user's anime watch history and looks up anime details through injected API
 * clients, gating calls on login state. The history methods first wait for a stable login status
 * and call the API only when logged in; otherwise they return an empty list or false. The detail
 * lookup waits only while a login is in progress, then calls the API whatever the login state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torlatro.Injection;
using Zensatec.ClientModel;

namespace AccountManagement
{
    internal partial class UserManager : GeneralInjected, IUserManager
    {
        public async Task<List<Zensatec.Entity.Model.UserPlayHistoryAnime>> GetUserWatchHistory(DateTime fromDate, DateTime toDate)
        {
            await WaitForStableLoginStatus();
            List<Zensatec.Entity.Model.UserPlayHistoryAnime> ans;
            if (Status.LoginStatus == LoginStatus.LoggedIn)
            {
                var result = await playHistoryApi.PlayHistoryGetUserPlayHistoryAsync(fromDate, toDate);
                // A failed call and a null history array both give an empty list, so this method
                // never returns null.
                if (result.success && result.playHistoryAnimes != null) ans = result.playHistoryAnimes.ToList();
                else ans = new List<Zensatec.Entity.Model.UserPlayHistoryAnime>(0);
            }
            else
            {
                ans = new List<Zensatec.Entity.Model.UserPlayHistoryAnime>();
            }

            return ans;
        }

        public async Task<Zensatec.Entity.Model.BangumiDetails> GetAnimeDetail(int animeId)
        {
            Zensatec.Entity.Model.BangumiDetails ans = null;
            // An id of zero or below skips the API call and returns null, as an unsuccessful
            // response does.
            if (animeId > 0)
            {
                // Logged-out callers still query details here; only an in-progress login is
                // awaited.
                if (Status.LoginStatus == LoginStatus.LoggingIn) await WaitForStableLoginStatus();
                var result = await bangumiApi.BangumiGetBangumiDetailsAsync(animeId);
                if (result.success) ans = result.bangumi;
                else ans = null;
            }

            return ans;
        }

        public async Task<bool> AddUserWatchHistory(long episodeId)
        {
            await WaitForStableLoginStatus();
            Zensatec.Entity.Model.UserAddPlayHistoryRequest request;
            if (Status.LoginStatus == LoginStatus.LoggedIn)
            {
                if (episodeId > 0)
                {
                    request = new Zensatec.Entity.Model.UserAddPlayHistoryRequest();
                    request.episodeIdList = new long[] { episodeId };
                    // The global connection config decides whether the episode is also added to
                    // favorites; the rating is sent as zero.
                    request.addToFavorite = Zensatec.Configuration.GlobalConfig.Connection.Config.AutoAddToFavorite;
                    request.rating = 0;
                    var result = await playHistoryApi.PlayHistoryAddPlayHistoryAsync(request);
                    return result.success;
                }
                return false;
            }
            else
            {
                return false;
            }
        }
    }
}
