using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace IO.Swagger.Client
{
    /// <summary>
    /// Base of the API classes: sends their calls by one rule. The address is
    /// {BasePath}/{api}/{operation}: the api is the class name without "Api", the operation the
    /// calling method's name without the api prefix and the "Async" suffix. The scalar arguments
    /// go in the query by name (nulls left out); a body model is posted as JSON, a call without
    /// one is a GET. A successful reply is read into the return model; a failed status throws
    /// <see cref="ApiException"/>.
    /// </summary>
    public abstract class ApiClient
    {
        private static readonly object ClientLock = new object();
        private static HttpClient httpClient;
        private static IWebProxy httpClientProxy;

        private readonly string api;

        public Configuration Configuration { get; }

        protected ApiClient(Configuration configuration)
        {
            api = GetType().Name.Substring(0, GetType().Name.Length - "Api".Length);
            Configuration = configuration ?? Configuration.Default;
        }

        protected async Task<T> CallAsync<T>(object query = null, object body = null, [CallerMemberName] string method = null)
        {
            var operation = method.Substring(api.Length, method.Length - api.Length - "Async".Length);
            var url = Configuration.BasePath?.TrimEnd('/') + "/" + api + "/" + operation + BuildQuery(query);
            using (var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, url))
            {
                if (!string.IsNullOrEmpty(Configuration.UserAgent))
                    request.Headers.TryAddWithoutValidation("User-Agent", Configuration.UserAgent);
                if (!string.IsNullOrEmpty(Configuration.JwtToken))
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Configuration.JwtToken);
                if (body != null)
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

                using (var response = await GetHttpClient().SendAsync(request).ConfigureAwait(false))
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                        throw new ApiException((int)response.StatusCode, $"Error calling {method}: {(int)response.StatusCode} {response.ReasonPhrase}", content);
                    return JsonConvert.DeserializeObject<T>(content);
                }
            }
        }

        private static string BuildQuery(object query)
        {
            if (query == null) return "";
            var pairs = query.GetType().GetProperties()
                .Select(p => new { p.Name, Value = p.GetValue(query) })
                .Where(p => p.Value != null)
                .Select(p => p.Name + "=" + Uri.EscapeDataString(ToQueryValue(p.Value)))
                .ToArray();
            return pairs.Length == 0 ? "" : "?" + string.Join("&", pairs);
        }

        private static string ToQueryValue(object value)
        {
            switch (value)
            {
                case bool b:
                    return b ? "true" : "false";
                case DateTime d:
                    return d.ToString("o", CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        // One client for all APIs; it is built again when the configured proxy changes.
        private HttpClient GetHttpClient()
        {
            var proxy = (Configuration as GlobalConfiguration)?.Proxy;
            lock (ClientLock)
            {
                if (httpClient == null || httpClientProxy != proxy)
                {
                    var handler = new HttpClientHandler();
                    if (proxy != null) handler.Proxy = proxy;
                    httpClient = new HttpClient(handler);
                    httpClientProxy = proxy;
                }
                return httpClient;
            }
        }
    }
}
