/*
 * Fetches homepage and bangumi listings for the client, first waiting for any login in progress to
 * finish so each request runs against a settled login state.
 */
using Zensatec.ClientModel;
using Torlatro.Injection;
using System;
using System.Threading.Tasks;

using Zensatec.Entity.Model;
using IO.Swagger.Api;

namespace AccountManagement
{
    partial class UserManager : GeneralInjected, IUserManager
    {
        public async Task WaitForStableLoginStatus()
        {
            // Polls every 500 ms and returns at once when the status is anything other than
            // LoggingIn.
            while (Status.LoginStatus == LoginStatus.LoggingIn)
                await Task.Delay(500);
        }

        public async Task<HomepageResponseV2> GetHomepage()
        {
            await WaitForStableLoginStatus();
            return await homepageApi.HomepageGetHomepageAsync(PeldeRen.Client.App.IsUwp);
        }
        public async Task<Zensatec.Entity.Model.BangumiIntro[]> GetAnimeOnAir(int year, int month)
        {
            await WaitForStableLoginStatus();
            var ret = await bangumiApi.BangumiGetSeasonBangumiOfAnimeAsync(year, month, PeldeRen.Client.App.IsUwp);
            // A null response or null list becomes an empty array, so callers get no null.
            return ret?.bangumiList ?? new BangumiIntro[0];
        }
        public async Task<Zensatec.Entity.Model.BangumiIntro[]> GetAnimeShinBan()
        {
            await WaitForStableLoginStatus();
            var ret = await bangumiApi.BangumiGetShinBangumiAsync(PeldeRen.Client.App.IsUwp);
            // Same null handling as GetAnimeOnAir.
            return ret?.bangumiList ?? new BangumiIntro[0];
        }
    }
}
