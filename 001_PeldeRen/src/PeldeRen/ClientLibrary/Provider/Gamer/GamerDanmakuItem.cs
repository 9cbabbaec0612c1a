/*
 * Holds one danmaku entry in a shape Json.NET can read and write. Each property only stores and
 * returns its private field, with no checks or conversion. Only SerialNumber is mapped to a
 * different JSON key, "sn"; the other properties use their own lowercase names as keys.
 */
using Newtonsoft.Json;
using System.ComponentModel.Composition;

namespace PeldeRen.ClientLibrary.Provider.Gamer
{
    /// <summary>
    /// A data model to store Gamer's weird danmaku format.
    /// </summary>
    public class GamerDanmakuItem
    {
        /// <summary>
        /// Members missing from the JSON keep their defaults: null for the strings and 0 for the
        /// numbers. So a time or size of 0 may mean the key was absent.
        /// </summary>
        private string _text;
        private string _color;
        private int _size;
        private int _position;
        private int _time;
        private long _sn;
        private string _userid;

        /// <summary>
        /// The actual danmaku text
        /// </summary>
        public string text
        {
            get
            {
                return _text;
            }

            set
            {
                _text = value;
            }
        }

        public string color
        {
            get
            {
                return _color;
            }

            set
            {
                _color = value;
            }
        }

        public int size
        {
            get
            {
                return _size;
            }

            set
            {
                _size = value;
            }
        }

        public int position
        {
            get
            {
                return _position;
            }

            set
            {
                _position = value;
            }
        }

        public int time
        {
            get
            {
                return _time;
            }

            set
            {
                _time = value;
            }
        }

        /// <summary>
        /// The "sn" value is held as a long, so numbers beyond the int range still fit.
        /// </summary>
        [JsonProperty("sn")]
        public long SerialNumber
        {
            get
            {
                return _sn;
            }

            set
            {
                _sn = value;
            }
        }

        public string userid
        {
            get
            {
                return _userid;
            }

            set
            {
                _userid = value;
            }
        }
    }
}
