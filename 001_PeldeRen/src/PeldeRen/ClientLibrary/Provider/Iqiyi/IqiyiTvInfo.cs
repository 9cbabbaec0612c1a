/*
 * Models a JSON reply whose useful fields sit under a top-level "data" object. IqiyiTvInfo holds
 * that object as TvData, and Data carries the three values read from inside it.
 */
using Newtonsoft.Json;
using System.ComponentModel.Composition;

namespace PeldeRen.ClientLibrary.Provider.Iqiyi
{
    public class IqiyiTvInfo
    {
        /// <summary>
        /// Stays null if the reply has no "data" key, so callers must check TvData before reading
        /// its members.
        /// </summary>
        private Data _data;


        [JsonProperty("data")]
        public Data TvData
        {
            get
            {
                return _data;
            }

            set
            {
                _data = value;
            }
        }


    }

    public class Data
    {
        private int _plg;
        private long _albumId;
        private long _cid;

        [JsonProperty("plg")]
        public int PlayLength
        {
            get
            {
                return _plg;
            }

            set
            {
                _plg = value;
            }
        }

        /// <summary>
        /// albumId and cid have no JsonProperty attribute and bind by their property names.
        /// </summary>
        public long albumId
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

        public long cid
        {
            get
            {
                return _cid;
            }

            set
            {
                _cid = value;
            }
        }
    }
}
