/*
 * Fetches update information from a remote service and installs provider updates. Every request
 * builds its address from a stored setting via ToServiceUrl, fetches text with the shared
 * HttpClientFactory client, and turns it into a typed result with XmlConverter.
 * CheckProviderUpdate compares the remote provider list with locally loaded providers and returns
 * download URLs. Those URLs are meant for DownloadProviderUpdate, which saves each file into the
 * provider plugin folder. Failures are caught and become null, empty or zero results rather than
 * exceptions.
 */
using PeldeRen.ClientLibrary.Service;
using System;
using System.Collections.Generic;
using PeldeRen.ClientLibrary.Provider;
using System.Threading.Tasks;
using System.Net.Http;
using System.Linq;
using Zensatec.Entity.ServiceEntity;
using PeldeRen.ClientLibrary.Tool;
using PeldeRen.ClientLibrary.Properties;
using System.IO;
using UrlExtensions;
using App.Serialization;

namespace UpdateServices
{
    class UpdateService : IUpdateService
    {
        internal static UpdateService Instance;


        /// <summary>
        /// Any failure in fetching or converting is swallowed, so callers get null both when the
        /// request fails and when there is no result.
        /// </summary>
        public async Task<ProductUpdateResult> CheckProductUpdate(UpdateChannel channel = UpdateChannel.Stable)
        {
            ProductUpdateResult result = null;
            try
            {
                result = await GetProductUpdateResult(channel);
            }
            catch (Exception)
            {
            }
            return result;
        }
        private async Task<ProductUpdateResult> GetProductUpdateResult(UpdateChannel channel)
        {
            string url;
            // Every channel other than Stable reads the beta address setting.
            if (channel == UpdateChannel.Stable)
            {
                url = UrlExtensions2.ToServiceUrl(Settings.GetSetting(ServerAddress.P_CHECK_PRODUCT_UPDATE));
            }
            else
            {

                url = UrlExtensions2.ToServiceUrl(Settings.GetSetting(ServerAddress.P_CHECK_PRODUCT_UPDATE_BETA));
            }
            string getJson = await HttpClientFactory.Default.GetHttpClient()
                .GetStringAsync(url);

            return new XmlConverter<ProductUpdateResult>().DeserializeFromString(getJson);
        }

        public async Task<List<string>> CheckProviderUpdate()
        {
            List<string> updateUrls;
            HttpClient httpClient = HttpClientFactory.Default.GetHttpClient();
            CheckProviderUpdateResult result = new CheckProviderUpdateResult
            {
                ProviderList = new ProviderUpdateDetails[0]
            };
            try
            {
                string json = await httpClient.GetStringAsync(UrlExtensions2.ToServiceUrl(Settings.GetSetting(ServerAddress.P_CHECK_PROVIDER_UPDATE)));
                result = new XmlConverter<CheckProviderUpdateResult>().DeserializeFromString(json);
            }
            catch
            {
                // On any request or conversion failure, an empty list is returned, never null.
                updateUrls = new List<string>(0);
                return updateUrls;
            }
            var localProvider = CommentProviderFactory.GetAllProviders();
            // Only providers already installed locally can be offered, matched by display name
            // ignoring case under the current culture; a strictly higher remote version is
            // required, so remote 1.3 against local 1.2 is kept, while an equal version or an
            // unknown name is dropped.
            var canUpdate = result.ProviderList.Where(p =>
            {
                var provider = localProvider.FirstOrDefault(cp => cp.DisplayName.Equals(p.Name, StringComparison.CurrentCultureIgnoreCase));
                if (provider != null)
                {
                    return p.Version > provider.Version;
                }
                else
                {
                    return false;
                }
            });
            updateUrls = canUpdate.Select(p => p.Url).ToList();
            return updateUrls;
        }

        /// <summary>
        /// Returns how many URLs were downloaded and written successfully; an empty list returns 0.
        /// </summary>
        public async Task<int> DownloadProviderUpdate(IEnumerable<string> urlList)
        {
            int updatedCount = 0;
            foreach (var url in urlList)
            {
                // The saved file takes the last segment of the URL as its name, so two URLs ending
                // in the same name write to the same file.
                string fileName = Path.GetFileName(url);
                string appPath = Environment.CurrentDirectory;
                // The folder is resolved from the current working directory, so it moves if the
                // process changes directory.
                string providersPath = Path.Combine(appPath,"Plugin"+Path.DirectorySeparatorChar+"Provider");
                if (!Directory.Exists(providersPath))
                {
                    Directory.CreateDirectory(providersPath);
                }
                string fullname = Path.Combine(providersPath, fileName);
                try
                {
                    var data = await HttpClientFactory.Default.GetHttpClient().GetByteArrayAsync(url);
                    // File.Create replaces any existing file with the same name, so an older
                    // provider file is overwritten.
                    using (var dll = File.Create(fullname))
                    {
                        await dll.WriteAsync(data, 0, data.Length);
                    }
                    updatedCount++;
                }
                catch
                {
                    // A failed URL is skipped and not counted, and the remaining URLs are still
                    // processed.
                    continue;
                }
            }
            return updatedCount;
        }

        public async Task<AnnouncementResponse> GetAnnouncement()
        {
            AnnouncementResponse response;
            HttpClient httpClient = HttpClientFactory.Default.GetHttpClient();
            try
            {
                string json = await httpClient.GetStringAsync(UrlExtensions2.ToServiceUrl(Settings.GetSetting(ServerAddress.P_GET_ANNOUNCEMENT)));
                response = new XmlConverter<AnnouncementResponse>().DeserializeFromString(json);
                // A missing announcement array becomes an empty one, so callers can enumerate it
                // without a null check.
                response.UrlAnnouncements = response.UrlAnnouncements ?? new UrlAnnouncement[0];
            }
            catch (Exception)
            {
                // On failure, callers still get a response object whose announcement array is
                // empty.
                response = new AnnouncementResponse
                {
                    UrlAnnouncements = new UrlAnnouncement[0]
                };
            }
            return response;
        }
    }
}
