/*
 * Serializes a value with Json.NET into a UTF-8 "application/json" body. It then posts or puts
 * that body to the given address and returns the client's response task without awaiting it.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace JsonHttpExtensions
{
	/// <summary>
	/// Sends a value as a JSON body.
	/// </summary>
	internal static class HttpClientExtensions
	{
		public static Task<HttpResponseMessage> PostAsJsonAsync<T>(this HttpClient client, string url, T value)
		{
			// The content object is created fresh for each call, so one value can be sent more
			// than once.
			return client.PostAsync(url, new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json"));
		}

		public static Task<HttpResponseMessage> PutAsJsonAsync<T>(this HttpClient client, string url, T value)
		{
			return client.PutAsync(url, new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json"));
		}
	}
}
