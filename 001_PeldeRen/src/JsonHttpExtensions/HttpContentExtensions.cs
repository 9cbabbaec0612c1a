using Newtonsoft.Json;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace System.Net.Http
{
	/// <summary>
	/// Reads a reply body into an object: XML replies (the service entities carry [XmlRoot]) go
	/// through XmlSerializer, any other body is read as JSON.
	/// </summary>
	public static class HttpContentExtensions
	{
		public static async Task<T> ReadAsAsync<T>(this HttpContent content)
		{
			string text = await content.ReadAsStringAsync();
			if (text.TrimStart().StartsWith("<"))
			{
				using (var reader = new StringReader(text))
				{
					return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
				}
			}
			return JsonConvert.DeserializeObject<T>(text);
		}
	}
}
