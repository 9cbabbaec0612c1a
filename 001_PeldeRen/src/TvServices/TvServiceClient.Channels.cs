/*
 * Reads TV channel data from the service. Each call turns a configured address template into a
 * service URL, sends a GET through the shared client factory and deserializes the body into the
 * result type.
 */
namespace TvServices
{
    using System.Net.Http;
    using System.Threading.Tasks;
    using UrlExtensions;
    using Zensatec.Entity.ServiceEntity;
    using PeldeRen.ClientLibrary.Properties;
    using PeldeRen.ClientLibrary.Tool;

    internal partial class TvServiceClient
    {
        /// <summary>
        /// Get channel info.
        /// </summary>
        /// <param name="channelId">Channel identity.</param>
        /// <param name="token">Channel token.</param>
        /// <returns>Channel info.</returns>
        public async Task<PrivateChannelInfo> GetChannelInfo(string channelId, string token)
        {
            // The channel id and token replace their braces unescaped, so characters with meaning
            // in a URL reach the server as they are.
            string url = Settings.GetSetting("TvChannelInfoApi").ToServiceUrl().Replace("{channelId}", channelId).Replace("{token}", token);
            var response = await HttpClientFactory.Default.GetHttpClient().GetAsync(url);
            // The status code is not checked; whatever body comes back is read as
            // PrivateChannelInfo.
            return await response.Content.ReadAsAsync<PrivateChannelInfo>();
        }

        /// <summary>
        /// Get channel list.
        /// </summary>
        /// <returns>Channel list.</returns>
        public async Task<TvChannelList> GetChannelList()
        {
            string url = Settings.GetSetting("TvChannelListApi").ToServiceUrl();
            var response = await HttpClientFactory.Default.GetHttpClient().GetAsync(url);
            return await response.Content.ReadAsAsync<TvChannelList>();
        }
    }
}
