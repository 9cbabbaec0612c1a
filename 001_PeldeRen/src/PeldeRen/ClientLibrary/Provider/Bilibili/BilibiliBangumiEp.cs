/*
 * JSON target for Bilibili bangumi episode data: the current episode and the full episode list.
 */
using Newtonsoft.Json;

namespace PeldeRen.ClientLibrary.Provider.Bilibili
{
    public class BilibiliBangumiEp
    {
        [JsonProperty("epInfo")]
        public EpInfo EpInfo { get; set; }

        [JsonProperty("epList")]
        public EpInfo[] EpList { get; set; }
    }
}
