using Newtonsoft.Json;

namespace PeldeRen.ClientLibrary.Provider.Bilibili
{
    /// <summary>
    /// Paging totals of a search reply, bound by Newtonsoft.Json through the JsonProperty names.
    /// Missing keys leave each value at zero.
    /// </summary>
    public class Bangumi
    {
        /// <summary>
        /// Held as long so large counts from the reply fit without overflow during deserialization.
        /// </summary>
        private long _pages;
        private long _numResults;
        private long _total;

        /// <summary>
        /// Gets or sets the pages
        /// </summary>
        [JsonProperty("pages")]
        public long Pages
        {
            get { return _pages; }
            set { _pages = value; }
        }

        /// <summary>
        /// Gets or sets the num results
        /// </summary>
        [JsonProperty("numResults")]
        public long NumResults
        {
            get { return _numResults; }
            set { _numResults = value; }
        }

        /// <summary>
        /// Gets or sets the total
        /// </summary>
        [JsonProperty("total")]
        public long Total
        {
            get { return _total; }
            set { _total = value; }
        }
    }
}
