/*
 * Links finished downloads to the library and asks the service for extra acceleration sources.
 * AddDownloadedFilesToLibrary passes a task's downloaded file paths to the shared library view
 * model. LoadFileListAsync sets the task's EnteredAcceleration flag and returns either redirect
 * URLs or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PeldeRen.ClientLibrary.Tool;
using Zensatec.Provider;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Zensatec.Configuration;
using Zensatec.ClientModel;
using Zensatec.Player;
using Torlatro.Log;
using Transmission.API.RPC.Entity;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using FirstFloor.ModernUI.Windows.Navigation;
using Zensatec.Download;
using Torlatro.EventService;
using LibraryViewModels;

namespace Torlatro.DownloadCenter
{
    public partial class DownloadCenterViewModel : InjectedNotifyPropertyChanged
    {
        /// <summary>
        /// Refreshes the injected library view model before importing, so the import works against
        /// current library contents.
        /// </summary>
        private async void AddDownloadedFilesToLibrary(TaskItem taskItem)
        {
            var libraryViewModel = InjectionContext.GetObject<LibraryViewModel>();
            await libraryViewModel.RefreshAsync();
            var files = taskItem.Downloader.GetFiles().Select(f => f.FilePath).ToArray();
            await libraryViewModel.ImportFilesAsync(files);
        }

        /// <summary>
        /// 从服务器获取额外加速地址
        /// </summary>
        private async Task<string[]> LoadFileListAsync(TaskItem taskItem)
        {
            // Acceleration is tried only when the task enables it and the user is logged in.
            // Otherwise the flag is cleared and null returned, so callers must treat null as
            // meaning no extra sources.
            if (taskItem.EnableAcceleration)
            {
                var error = this.UserManager.Status.LoginStatus;
                if (error != LoginStatus.LoggedIn)
                {
                    taskItem.EnteredAcceleration = false;
                    return null;
                }
                    
            }
            else
            {
                taskItem.EnteredAcceleration = false;
                return null;
            }

            try
            {
                var httpClient = HttpClientFactory.Default.GetHttpClient();
                // The first response body must parse as an ErrorCode equal to NoError. Any other
                // text, including a failed parse, ends the attempt before the authenticated
                // request.
                var response = await httpClient.GetStringAsync("https://api.service.example/magnetpool/multiresource/" + taskItem.Id);
                if (!Enum.TryParse(response, out Zensatec.Entity.Model.ErrorCode errorCode) || errorCode != Zensatec.Entity.Model.ErrorCode.NoError)
                {
                    taskItem.EnteredAcceleration = false;
                    return null;
                }
                    
                // The UTC tick count makes each request URL distinct, and the user's JWT is passed
                // under the AUTH_TOKEN key.
                var responseMessage = await httpClient.GetAsync($"https://api.service.example/magnetpool/multiresource/{taskItem.Id}?t={DateTime.UtcNow.Ticks}", new Dictionary<string, string>()
                {
                    { "AUTH_TOKEN", "TOKEN_PREFIX " + this.UserManager.Status.JwtToken}
                });
                var result = await responseMessage.Content.ReadAsAsync<MultiFileInfoResponse>();

                // A non-blank error, or a null or empty redirect list, counts as failure, and the
                // error text is logged.
                if (!string.IsNullOrWhiteSpace(result.error) || result.redirectUrls == null || !result.redirectUrls.Any())
                {
                    taskItem.EnteredAcceleration = false;
                    Logger.Info(result.error);
                    return null;
                }

                taskItem.EnteredAcceleration = true;
                return result.redirectUrls;
            }
            catch (Exception e)
            {
                // Exceptions from either request or deserialisation are logged and end the same
                // way as other failures: the flag is cleared and null returned.
                Torlatro.Log.Logger.Warning(e, "获取番剧多文件加速失败", "api", 599);
                taskItem.EnteredAcceleration = false;
                return null;
            }

        }    
    }
}
