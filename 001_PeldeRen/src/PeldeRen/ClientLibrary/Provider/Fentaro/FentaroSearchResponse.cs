/*
 * Models a Fentaro search reply for Newtonsoft.Json deserialization: FentaroSearchResponse wraps
 * Data, which holds one Page of results with paging counts and entry lists. Properties without a
 * JsonProperty attribute bind to JSON keys by their own names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PeldeRen.ClientLibrary.Provider.Fentaro
{
    public class Page
    {
        public int pageNo { get; set; }
        public int pageSize { get; set; }
        public int totalCount { get; set; }
        /// <summary>
        /// The short JSON keys sp, ai and list map onto longer property names; sp entries stay
        /// untyped objects.
        /// </summary>
        [JsonProperty("sp")]
        public List<object> SpEntries { get; set; }
        [JsonProperty("ai")]
        public List<BangumiInfo> AiEntries { get; set; }
        [JsonProperty("list")]
        public List<List> ListEntries { get; set; }
        public int greenCount { get; set; }
        public int spCount { get; set; }
        public int aiCount { get; set; }
        public int userCount { get; set; }
        public int videoCount { get; set; }
    }

    public class Data
    {
        public Page Page { get; set; }
    }

    public class FentaroSearchResponse
    {
        public int status { get; set; }
        public Data Data { get; set; }
        [JsonProperty("msg")]
        public string Message { get; set; }
        public bool success { get; set; }
    }


}
