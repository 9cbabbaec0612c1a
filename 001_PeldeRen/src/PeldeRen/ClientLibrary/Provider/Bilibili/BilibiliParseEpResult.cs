/*
 * Two data holders: EpInfo is filled from JSON by Newtonsoft.Json using the keys in its
 * attributes, and BilibiliParseEpResult carries a parse outcome.
 */
using Newtonsoft.Json;
using System;

namespace PeldeRen.ClientLibrary.Provider.Bilibili
{
    public class EpInfo
    {
        [JsonProperty("aid")]
        public long Aid { get; set; }
        [JsonProperty("cid")]
        public long Cid { get; set; }
        [JsonProperty("id")]
        public long EpId { get; set; }
        /// <summary>
        /// The short JSON key "i" is read into Page.
        /// </summary>
        [JsonProperty("i")]
        public long Page { get; set; }
    }
    public class BilibiliParseEpResult
    {
        public bool success { get; set; }
        public long aid { get; set; }
        public long page { get; set; }
        public long cid { get; set; }
        public string server { get; set; }
        public BilibiliParseEpResult()
        {
            // Server starts as an empty string rather than null until a value is assigned.
            server = String.Empty;
        }
    }
}
