/*
 * Holds one entry of Special.Videos, binding four JSON keys to string properties.
 */
using Newtonsoft.Json;
namespace PeldeRen.ClientLibrary.Provider.Bilibili
{
    public class Video
    {
        [JsonProperty("pic")]
        public string Pic { get; set; }
        [JsonProperty("aid")]
        public string Aid { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
