/*
 * Describes one item of a JSON reply as a flat set of text and number fields. Every property
 * carries an explicit JsonProperty name equal to its camelCase key, so renaming a C# property
 * leaves the JSON binding unchanged. The properties only store and return their private fields,
 * with no validation or conversion.
 */
using System.ComponentModel.Composition;
using Newtonsoft.Json;

namespace PeldeRen.ClientLibrary.Provider.Iqiyi
{
    /// <summary>
    /// A small class for assembling Iqiyi JSON API
    /// </summary>
    public class IqiyiTvInfo_Backup
    {
        private string _name;
        private string _description;
        /// <summary>
        /// tvId, albumId and channelId are held as long, while vid stays a string, so vid values
        /// are kept exactly as text rather than parsed as numbers.
        /// </summary>
        private long _tvId;
        private string _vid;
        private string _url;
        private long _albumId;
        private long _channelId;
        /// <summary>
        /// Stays 0 when the key is missing, which cannot be told apart from a real zero duration.
        /// </summary>
        private int _duration;

        [JsonProperty("name")]
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        [JsonProperty("description")]
        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                _description = value;
            }
        }

        [JsonProperty("tvId")]
        public long TvId
        {
            get
            {
                return _tvId;
            }

            set
            {
                _tvId = value;
            }
        }



        [JsonProperty("vid")]
        public string Vid
        {
            get
            {
                return _vid;
            }

            set
            {
                _vid = value;
            }
        }

        /// <summary>
        /// Url is stored as received; nothing here checks that it is well formed.
        /// </summary>
        [JsonProperty("url")]
        public string Url
        {
            get
            {
                return _url;
            }

            set
            {
                _url = value;
            }
        }

        [JsonProperty("albumId")]
        public long AlbumId
        {
            get
            {
                return _albumId;
            }

            set
            {
                _albumId = value;
            }
        }

        [JsonProperty("channelId")]
        public long ChannelId
        {
            get
            {
                return _channelId;
            }

            set
            {
                _channelId = value;
            }
        }

        [JsonProperty("duration")]
        public int Duration
        {
            get
            {
                return _duration;
            }

            set
            {
                _duration = value;
            }
        }
    }
}
