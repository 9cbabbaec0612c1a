/*
 * Reads the signed-in user's bangumi queue and favorites from remote APIs, and removes favorites.
 * Every method first awaits WaitForStableLoginStatus before reading Status.LoginStatus or calling
 * bangumiApi or favoriteApi. Logged-out or failed calls return null for queue details, an empty
 * list for favorites and false for unfavoriting. A successful unfavorite also enqueues a
 * UserFavoriteChanged event on EventHub.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torlatro.Injection;
using Torlatro.EventService;
using Zensatec.ClientModel;
using System.Net.Http;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
using QRCoder;
using Zensatec;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Zensatec.Download;
using Zensatec.Entity.Model;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace AccountManagement
{
    internal partial class UserManager : Torlatro.Injection.GeneralInjected, Zensatec.ClientModel.IUserManager
    {
        public async Task<BangumiQueueDetailsResponseV2> GetBangumiQueueDetailAsync()
        {
            await WaitForStableLoginStatus();
            if (Status.LoginStatus == LoginStatus.LoggedIn)
            {
                var result = await bangumiApi.BangumiGetQueueDetailsAsync();
                // A failed response is turned into null, the same value as the logged-out case, so
                // callers cannot tell the two apart.
                if (!result.success)
                {
                    return null;
                }
                else
                {
                    return result;
                }
            }
            return null;
        }
        public async Task<BangumiQueueIntroResponseV2> GetBangumiQueueIntroAsync()
        {
            await WaitForStableLoginStatus();
            // There is no LoggedIn check here, and the response is returned as-is without looking
            // at its success flag.
            return await bangumiApi.BangumiGetQueueIntroAsync();

        }

        public async Task<List<UserFavoriteItem>> GetUserFavoriteAsync(bool onlyOnAir)
        {
            await WaitForStableLoginStatus();
            if (Status.LoginStatus == LoginStatus.LoggedIn)
            {
                var r = await favoriteApi.FavoriteGetUserFavoriteAsync(onlyOnAir);
                if (r.success)
                {
                    IEnumerable<UserFavoriteItem> favs = r.favorites;
                    // A successful response whose favorites is null still gives an empty list, so
                    // this method never returns null.
                    return (favs?.ToList() ?? new List<UserFavoriteItem>(0));
                }
                else
                {
                    return new List<UserFavoriteItem>();
                }
            }
            else
            {
                return new List<UserFavoriteItem>(0);
            }
        }
        public async Task<bool> UnFavoriteAnimeAsync(Int32 animeId, FavoriteStatus? favoriteStatus, Int32 rating, string comment)
        {

            await WaitForStableLoginStatus();
            if (Status.LoginStatus == LoginStatus.LoggedIn)
            {
                var result = await favoriteApi.FavoriteFavoriteUnAddAsync(animeId);
                if (result.success)
                {
                    // The event is enqueued only on success and awaited before the result is
                    // returned.
                    await EventHub.Enqueue("UserFavoriteChanged", this);
                }
                return result.success;
            }
            else
            {
                return false;
            }
        }
    }
}
