/*
 * Deletes or adds an anime favorite for the user through favoriteApi. Each method first awaits
 * WaitForStableLoginStatus, then returns false without a request when the user isn't logged in or
 * the id isn't positive; otherwise it returns the response's success flag.
 */
using System;
using System.Threading.Tasks;
using Zensatec.ClientModel;
using IO.Swagger.Api;
using Zensatec.Entity.Model;

namespace AccountManagement
{
    partial class UserManager : Torlatro.Injection.GeneralInjected, IUserManager
    {
        public async Task<bool> DeleteFavoriteAsync(int animeId)
        {
            await WaitForStableLoginStatus();
            if (Status.LoginStatus != LoginStatus.LoggedIn) return false;
            // An id of zero or below, such as 0 or -3, is rejected locally, so the API never sees
            // it.
            if (animeId <= 0) return false;
            var res = await favoriteApi.FavoriteDeleteFavoriteAsync(animeId);
            return res.success;
        }
        public async Task<bool> AddFavoriteAsync(int animeId, FavoriteStatus? favoriteStatus = null, int rating = 0, string comment = null)
        {
            await WaitForStableLoginStatus();
            if (Status.LoginStatus != LoginStatus.LoggedIn) return false;
            if (animeId <= 0) return false;
            // Optional arguments pass through unchanged, so a call with only an id sends a null
            // status, a rating of 0 and a null comment.
            var res = await favoriteApi.FavoriteAddFavoriteAsync(new UserAddFavoriteRequest()
            {
                animeId = animeId,
                favoriteStatus = favoriteStatus,
                rating = rating,
                comment = comment,
            });
            return res.success;
        }
    }
}
