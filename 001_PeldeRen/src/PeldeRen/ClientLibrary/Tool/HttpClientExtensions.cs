/*
 * Adds HttpClient extension overloads for GET, DELETE and GET-as-string that accept an optional
 * header dictionary. Each one builds a fresh HttpRequestMessage, copies the headers onto it and
 * sends it with SendAsync. The headers therefore apply to that single request, not to the client's
 * default headers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;

namespace PeldeRen.ClientLibrary.Tool
{
    public static class HttpClientExtensions
    {
        public static Task<HttpResponseMessage> GetAsync(this HttpClient client, string requestUri, Dictionary<string, string> headers = null)
        {
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, requestUri);
            if (headers != null)
            {
                foreach (var keyValuePair in headers)
                {
                    // TryAddWithoutValidation skips format checks and returns false instead of
                    // throwing, so a header that the request collection rejects, such as a content
                    // header, is silently dropped.
                    requestMessage.Headers.TryAddWithoutValidation(keyValuePair.Key, keyValuePair.Value);
                }
            }
            return client.SendAsync(requestMessage);
        }

        public static Task<HttpResponseMessage> DeleteAsync(this HttpClient client, string requestUri, Dictionary<string, string> headers = null)
        {
            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, requestUri);
            if (headers != null)
            {
                foreach (var keyValuePair in headers)
                {
                    requestMessage.Headers.TryAddWithoutValidation(keyValuePair.Key, keyValuePair.Value);
                }
            }
            return client.SendAsync(requestMessage);
        }

        public static async Task<string> GetStringAsync(this HttpClient client, string requestUri, Dictionary<string, string> headers = null)
        {
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, requestUri);
            if (headers != null)
            {
                foreach (var keyValuePair in headers)
                {
                    requestMessage.Headers.TryAddWithoutValidation(keyValuePair.Key, keyValuePair.Value);
                }
            }
            // ResponseContentRead waits until the whole body is buffered. The status code is not
            // checked, so the body of an error response is returned as text.
            var responseMessage = await client.SendAsync(requestMessage, HttpCompletionOption.ResponseContentRead);
#pragma warning disable CC0022
            return await responseMessage.Content.ReadAsStringAsync();
#pragma warning restore CC0022
        }
    }
}
