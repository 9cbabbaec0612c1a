namespace TvServices
{
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;
    using UrlExtensions;
    using PeldeRen.ClientLibrary.Properties;
    using PeldeRen.ClientLibrary.Service;
    using PeldeRen.ClientLibrary.Tool;

    /// <summary>
    /// TV Channel Service.
    /// </summary>
    internal partial class TvServiceClient : ITvService
    {
        /// <summary>
        /// Add ad log.
        /// </summary>
        /// <param name="channelId">Ad channel.</param>
        /// <param name="token">Ad channel token.</param>
        /// <param name="adIds">Ad identities.</param>
        /// <returns>Reult.</returns>
        public Task AddAdLog(string channelId, string token, IEnumerable<string> adIds)
        {
            // The host is rewritten before the placeholders are filled, so the substituted values
            // never go through the host replacement.
            string url = Settings.GetSetting("TvAdLogApi").ToServiceUrl().Replace("{channelId}", channelId).Replace("{token}", token);
            // The ids go as one comma-joined body, so ["a","b"] sends "a,b" and an empty list
            // sends an empty body. A null list throws before any request is made. The response
            // status is never checked here.
            return HttpClientFactory.Default.GetHttpClient().PostAsync(url, new StringContent(string.Join(",", adIds)));
        }

        /// <summary>
        /// Add user channel.
        /// </summary>
        /// <param name="channelId">Channel identity.</param>
        /// <param name="title">Title.</param>
        /// <param name="isLike">Is like.</param>
        /// <param name="currentPos">Current position.</param>
        /// <param name="length">Channel length.</param>
        /// <returns>Result.</returns>
        public Task AddUserChannel(string channelId, string title, int isLike, int currentPos, int length)
        {
            // The title is free text, so it is escaped before going into the URL. The numbers are
            // formatted with the current culture.
            string url = Settings.GetSetting("UserChannelApi").ToServiceUrl().Replace("{channelId}", channelId).Replace("{title}", System.Uri.EscapeDataString(title)).Replace("{islike}", isLike.ToString()).Replace("{currentPos}", currentPos.ToString()).Replace("{token}", length.ToString());
            // PUT is sent with an explicit empty body, because all the data travels in the URL.
            return HttpClientFactory.Default.GetHttpClient().PutAsync(url, new ByteArrayContent(new byte[] { }));
        }

        /// <summary>
        /// Delete user channel.
        /// </summary>
        /// <param name="channelId">Channel identity.</param>
        /// <param name="currentPos">Current position.</param>
        /// <param name="length">Channel length.</param>
        /// <returns>Result.</returns>
        public Task DeleteUserChannel(string channelId, int currentPos, int length)
        {
            // This uses the same "UserChannelApi" template as AddUserChannel, and only the
            // channel, position and "{token}" placeholders are filled.
            string url = Settings.GetSetting("UserChannelApi").ToServiceUrl().Replace("{channelId}", channelId).Replace("{currentPos}", currentPos.ToString()).Replace("{token}", length.ToString());
            return HttpClientFactory.Default.GetHttpClient().DeleteAsync(url);
        }
    }
}
