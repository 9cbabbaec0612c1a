/*
 * Sends requests for the production API host to the configured endpoint, but only when that
 * endpoint starts with the test or private-network prefix checked here. Any other URL is returned
 * unchanged.
 */
namespace UrlExtensions
{
    using System;
    using PeldeRen.ClientLibrary;

    /// <summary>
    /// String Helper Extension
    /// </summary>
    internal static class UrlExtensions2
    {
        /// <summary>
        /// Convert URI to serivce url
        /// </summary>
        /// <param name="url">URI</param>
        /// <returns>Converted URI</returns>
        public static string ToServiceUrl(this string url)
        {
            // A null, empty or whitespace endpoint skips the rewrite. The prefix checks ignore
            // case using current-culture rules.
            if (!string.IsNullOrWhiteSpace(ClientConfiguration.Current.EndPoint))
                if ((ClientConfiguration.Current.EndPoint.StartsWith("http://test", StringComparison.CurrentCultureIgnoreCase)) || (ClientConfiguration.Current.EndPoint.StartsWith("http://192.168.", StringComparison.CurrentCultureIgnoreCase)))
                {
                    // Both the http and https forms of the host are replaced, so the URL takes the
                    // endpoint's scheme and host and keeps its path.
                    return url.Replace("http://api.brademex.net", ClientConfiguration.Current.EndPoint).Replace("https://api.brademex.net", ClientConfiguration.Current.EndPoint);
                }

            return url;
        }
    }
}
