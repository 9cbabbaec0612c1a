/*
 * Sends objects to HTTP endpoints as encrypted JSON. Each object is serialized with Json.NET,
 * AES-encrypted, Base64-encoded, and the resulting string is then posted or put as JSON. Both
 * public methods share the private Encrypt step, which takes its key and IV from the string table
 * as Base64 text.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace JsonHttpExtensions
{
	internal static class HttpClientJsonExtensions
	{
		public static Task<HttpResponseMessage> PostJsonAsync<T>(this HttpClient client, string url, T data)
		{
			string value = HttpClientJsonExtensions.Encrypt<T>(JsonConvert.SerializeObject(data));
			// The server receives a JSON string literal holding the Base64 ciphertext, not the
			// object's own JSON.
			return HttpClientExtensions.PostAsJsonAsync<string>(client, url, value);
		}

		public static Task<HttpResponseMessage> PutJsonAsync<T>(this HttpClient client, string url, T data)
		{
			string value = HttpClientJsonExtensions.Encrypt<T>(JsonConvert.SerializeObject(data));
			return HttpClientExtensions.PutAsJsonAsync<string>(client, url, value);
		}

		private static string Encrypt<T>(string plainText)
		{
			string result;
			using (AesManaged aesManaged = new AesManaged())
			{
				aesManaged.Key = Convert.FromBase64String(StringTable.StringTable.Lookup(328));
				aesManaged.IV = Convert.FromBase64String(StringTable.StringTable.Lookup(420));
				using (ICryptoTransform transform = aesManaged.CreateEncryptor())
				{
					using (MemoryStream memoryStream = new MemoryStream())
					{
						using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
						{
							using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
							{
								streamWriter.Write(plainText);
							}
							// Disposing the writer flushes it and closes the crypto stream, which
							// writes the final padded block, so the buffer is read only after
							// that; ToArray still works on the closed MemoryStream.
							result = Convert.ToBase64String(memoryStream.ToArray());
						}
					}
				}
			}
			return result;
		}
	}
}
