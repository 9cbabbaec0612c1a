/*
 * Holds one room record as a plain mutable object: twenty-nine private fields, each exposed
 * through a public property whose getter returns the field and whose setter overwrites it with no
 * check. Nothing is initialised, so the twenty-three string fields and four list fields read as
 * null and the two int fields read as 0 until a setter runs. The list properties hand out and
 * accept the same list references, so any holder of such a list shares it with this object. Data
 * is the type reached through DyRoot.data, and its gift list holds Gift objects.
 */
using System.Collections.Generic;

namespace PeldeRen.Client.Pages.Live
{
    /// <summary>
    /// There is no constructor of its own, so the default one leaves every field at its default
    /// value. Equals is not overridden, so two instances with identical values still compare
    /// unequal, because they are compared by reference.
    /// </summary>
    public class Data
    {
        /// <summary>
        /// Each backing field is private and read or written only by its own property, so that
        /// property is the single path into and out of the field.
        /// </summary>
        private string _roomId;
        private string _roomSrc;
        /// <summary>
        /// Ids are kept as strings, so comparisons are text comparisons: "07" and "7" are different
        /// values here even if they look like the same number.
        /// </summary>
        private string _cateId;
        private string _roomName;
        private string _vodQuality;
        private string _showStatus;
        private string _showTime;
        private string _ownerUid;
        private string _specificCatalog;
        private string _specificStatus;
        /// <summary>
        /// _online is an int, so unlike the string fields it can never be null, and an unset value
        /// and a real zero both read as 0.
        /// </summary>
        private int _online;
        private string _nickname;
        private string _url;
        private string _gameUrl;
        private string _gameName;
        private string _rtmpUrl;
        private string _rtmpLive;
        private string _rtmpCdn;
        private string _hlsUrl;
        /// <summary>
        /// _servers stays null until a setter runs, so a foreach over servers on a fresh object
        /// throws NullReferenceException unless the caller checks for null first.
        /// </summary>
        private List<Server> _servers;
        private string _useP2p;
        /// <summary>
        /// _roomDmDelay is an int and, like _online, defaults to 0, so a value that was never set
        /// cannot be told apart from an explicit zero.
        /// </summary>
        private int _roomDmDelay;
        /// <summary>
        /// _black is typed as a list of object, so readers must cast each entry, and nothing here
        /// limits what those entries are.
        /// </summary>
        private List<object> _black;
        private string _showDetails;
        private string _ownerAvatar;
        /// <summary>
        /// Nothing stops _cdns from holding null entries or the same string more than once.
        /// </summary>
        private List<string> _cdns;
        private string _ownerWeight;
        /// <summary>
        /// _fans is a string rather than a number, so code that needs a count must parse it and
        /// handle text that is empty or not numeric.
        /// </summary>
        private string _fans;
        private List<Gift> _gift;

        public string room_id
        {
            // NoInlining keeps this accessor a real method call rather than letting the JIT fold
            // it into the caller. Every accessor in this file carries the same attribute, so each
            // read or write costs one call.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._roomId;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // The value is stored as given, so null, an empty string or any other text
                // replaces the previous room id without a check.
                this._roomId = value;
            }
        }

        public string room_src
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._roomSrc;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._roomSrc = value;
            }
        }

        /// <summary>
        /// cate_id is text as well, so "012" and "12" are two different categories to any code
        /// comparing this property.
        /// </summary>
        public string cate_id
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._cateId;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._cateId = value;
            }
        }

        public string room_name
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._roomName;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._roomName = value;
            }
        }

        public string vod_quality
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._vodQuality;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._vodQuality = value;
            }
        }

        public string show_status
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._showStatus;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._showStatus = value;
            }
        }

        public string show_time
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._showTime;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._showTime = value;
            }
        }

        public string owner_uid
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._ownerUid;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._ownerUid = value;
            }
        }

        /// <summary>
        /// specific_catalog and specific_status are independent strings, and nothing here keeps
        /// them consistent with cate_id or show_status.
        /// </summary>
        public string specific_catalog
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._specificCatalog;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._specificCatalog = value;
            }
        }

        public string specific_status
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._specificStatus;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._specificStatus = value;
            }
        }

        /// <summary>
        /// Returns 0 both for a fresh object and for a record that really reported zero, because
        /// the int field has no null state.
        /// </summary>
        public int online
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._online;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._online = value;
            }
        }

        public string nickname
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._nickname;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._nickname = value;
            }
        }

        public string url
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._url;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._url = value;
            }
        }

        public string game_url
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._gameUrl;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._gameUrl = value;
            }
        }

        public string game_name
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._gameName;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._gameName = value;
            }
        }

        /// <summary>
        /// rtmp_url, rtmp_live and rtmp_cdn are three independent strings. Nothing here joins them
        /// or checks that they agree, so any combination, including some set and some null, is left
        /// to the caller.
        /// </summary>
        public string rtmp_url
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._rtmpUrl;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._rtmpUrl = value;
            }
        }

        public string rtmp_live
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._rtmpLive;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._rtmpLive = value;
            }
        }

        public string rtmp_cdn
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._rtmpCdn;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._rtmpCdn = value;
            }
        }

        /// <summary>
        /// hls_url is stored apart from the RTMP fields, so any one of them can be null while the
        /// others are set.
        /// </summary>
        public string hls_url
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._hlsUrl;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._hlsUrl = value;
            }
        }

        /// <summary>
        /// The getter returns the stored list itself, not a copy, so Add or Remove called through
        /// it changes this object's state.
        /// </summary>
        public List<Server> servers
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._servers;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Keeps the caller's reference, so later changes the caller makes to that list are
                // seen here too. Assigning null clears the list back to its initial state.
                this._servers = value;
            }
        }

        /// <summary>
        /// use_p2p is a string, not a bool, so any text is accepted, and the caller decides which
        /// values count as enabled.
        /// </summary>
        public string use_p2p
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._useP2p;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._useP2p = value;
            }
        }

        /// <summary>
        /// The int range is not checked, so negative values are stored as given.
        /// </summary>
        public int room_dm_delay
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._roomDmDelay;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._roomDmDelay = value;
            }
        }

        /// <summary>
        /// Hands out the same list instance on every read. Casting its object entries is left to
        /// the caller.
        /// </summary>
        public List<object> black
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._black;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._black = value;
            }
        }

        public string show_details
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._showDetails;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._showDetails = value;
            }
        }

        public string owner_avatar
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._ownerAvatar;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._ownerAvatar = value;
            }
        }

        /// <summary>
        /// Like the other list properties, this shares the list instance with every caller. An
        /// empty list and null are different states here.
        /// </summary>
        public List<string> cdns
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._cdns;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._cdns = value;
            }
        }

        public string owner_weight
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._ownerWeight;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._ownerWeight = value;
            }
        }

        /// <summary>
        /// Holds the text exactly as set, so leading zeros or separators are kept and parsing is
        /// left to readers.
        /// </summary>
        public string fans
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._fans;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this._fans = value;
            }
        }

        /// <summary>
        /// Each Gift in this list carries its own id, but nothing here stops two entries from
        /// sharing an id, so lookups by id may find more than one match.
        /// </summary>
        public List<Gift> gift
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._gift;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // The stored reference is the caller's list, so replacing or mutating it elsewhere
                // changes what this record reports.
                this._gift = value;
            }
        }
    }

}
