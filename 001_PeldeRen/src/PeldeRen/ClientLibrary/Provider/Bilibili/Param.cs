/*
 * Carries the season_id found under mediaInfo.param; an absent key leaves 0.
 */
using Newtonsoft.Json;

namespace PeldeRen.ClientLibrary.Provider.Bilibili
{
    public class Param
    {
        [JsonProperty("season_id")]
        public int SeasonId { get; set; }
    }
}
