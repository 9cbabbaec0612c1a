/*
 * Profile operations of the user manager: changing the screen name, changing the password, caching
 * the avatar image as a local file, and reading play history between two dates. The profile and
 * history calls first await WaitForStableLoginStatus before using authApi or playHistoryApi. The
 * avatar's file path is kept in cachedUserToken, which all calls on the instance share.
 */
using Zensatec.ClientModel;
using Zensatec.Entity.Model;
using PeldeRen.ClientLibrary.Tool;
using Torlatro.Injection;
using Torlatro.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace AccountManagement
{
    partial class UserManager : GeneralInjected, IUserManager
    {
        public async Task<bool> UpdateMyInfoAsync(string screenName)
        {
            await WaitForStableLoginStatus();
            UserUpdateProfileResponseV2 resp = await this.authApi.AuthUpdateProfileAsync(new UserUpdateProfileRequest
            {
                screenName = screenName
            });
            // A failed response throws instead of returning false, so true is the only value this
            // method returns.
            if (!resp.success)
            {
                throw new Exception(resp.errorMessage ?? "Failed to update the profile.");
            }
            return true;
        }
        public async Task<bool> ChangePasswordAsync(string oldPassword, string newPassword)
        {
            await WaitForStableLoginStatus();
            UserUpdateProfileResponseV2 resp = await this.authApi.AuthUpdatePasswordAsync(new UserUpdatePasswordRequest
            {
                oldPassword = oldPassword,
                newPassword = newPassword
            });
            if (!resp.success)
            {
                throw new Exception(resp.errorMessage ?? "Failed to change the password.");
            }
            return true;
        }
        public async Task<string> GetUserHeadInfoAsync()
        {
            Logger.Info("Loading user avatar.");
            // The image is downloaded only while the field is blank. Later calls return the same
            // path without checking that the file still exists.
            if (string.IsNullOrWhiteSpace(cachedUserToken))
            {
                // If the download throws, the field stays blank and the next call tries again.
                byte[] data = await HttpClientFactory.Default.GetHttpClient().GetByteArrayAsync(Status.ProfileImageUrl);
                Logger.Info("Avatar:" + Status.ProfileImageUrl);
                // GetTempFileName creates an empty file, and WriteAllBytes then overwrites it with
                // the image bytes.
                cachedUserToken = Path.GetTempFileName();
                File.WriteAllBytes(cachedUserToken, data);
                return cachedUserToken;
            }
            return cachedUserToken;
        }
        async Task<List<UserPlayHistoryAnime>> GetRecentPlayHistoryGroupByDate(DateTime fromDate, DateTime toDate)
        {
            await WaitForStableLoginStatus();
            // The login wait sits outside the try, so its exceptions still reach the caller.
            try
            {
                UserPlayHistoryResponse resp = await this.playHistoryApi.PlayHistoryGetUserPlayHistoryAsync(fromDate, toDate).ConfigureAwait(continueOnCapturedContext: true);
                if (resp.success)
                {
                    return new List<UserPlayHistoryAnime>(resp.playHistoryAnimes);
                }
                // This throw is caught just below, so an unsuccessful response and any transport
                // error both give null to the caller.
                throw new Exception(resp.errorMessage);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
