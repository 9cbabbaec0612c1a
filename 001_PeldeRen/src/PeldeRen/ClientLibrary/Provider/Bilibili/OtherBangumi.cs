using Newtonsoft.Json;

namespace PeldeRen.ClientLibrary.Provider.Bilibili
{
    /// <summary>
    /// One series match from a search reply. Numeric members default to zero and strings and arrays
    /// to null when a key is missing, so zero cannot be told apart from absent.
    /// </summary>
    public class OtherBangumi
    {
        /// <summary>
        /// Episode entries are left as raw JSON values; a caller needing typed episodes has to
        /// convert them itself.
        /// </summary>
        private object[] _eplist;
        private string _newestSeason;
        /// <summary>
        /// Catlist declares no members, so Newtonsoft.Json only confirms an object is present and
        /// drops its contents.
        /// </summary>
        private Catlist _catlist;
        private object[] _bgmlist;
        private long _bangumiId;
        private string _brief;
        private string _cv;
        private string _cover;
        private long _danmakuCount;
        /// <summary>
        /// Kept as a number rather than a bool, so any nonzero value arrives unchanged and the
        /// caller decides what counts as finished.
        /// </summary>
        private long _isFinish;
        private long _favorites;
        private string _evaluate;
        /// <summary>
        /// An array of strings; a non-string element in the reply would fail deserialization of the
        /// whole result.
        /// </summary>
        private string[] _hitColumns;
        /// <summary>
        /// Episode and season identifiers are long; narrowing them to int could overflow on large
        /// ids.
        /// </summary>
        private long _newestEpId;
        private string _newestCat;
        /// <summary>
        /// The newest episode index is text, not a number, so a caller comparing episodes must
        /// parse it and handle values that are not numeric.
        /// </summary>
        private string _newestEpIndex;
        private long _seasonId;
        private string _styles;
        /// <summary>
        /// A raw numeric value; no time conversion is applied here, so callers must convert it
        /// themselves.
        /// </summary>
        private long _pubdate;
        private long _playCount;
        /// <summary>
        /// A long, so a fractional score in the reply would make Newtonsoft.Json throw rather than
        /// round.
        /// </summary>
        private long _rankScore;
        private string _staff;
        /// <summary>
        /// Read as its own key, separate from season_id and bangumi_id, with no check that any of
        /// them agree.
        /// </summary>
        private long _spid;
        private long _status;
        /// <summary>
        /// A count taken from the reply as sent, not computed from eplist, so it may differ from
        /// that array's length.
        /// </summary>
        private long _totalCount;
        private string _title;
        /// <summary>
        /// Plain string; no mapping to a fixed set of values is done here.
        /// </summary>
        private string _type;
        private string _typeurl;

        /// <summary>
        /// Gets or sets the eplist
        /// </summary>
        [JsonProperty("eplist")]
        public object[] Eplist
        {
            get { return _eplist; }
            set { _eplist = value; }
        }

        /// <summary>
        /// Gets or sets the newestSeason
        /// </summary>
        [JsonProperty("newest_season")]
        public string NewestSeason
        {
            get { return _newestSeason; }
            set { _newestSeason = value; }
        }

        /// <summary>
        /// Gets or sets the catlist
        /// </summary>
        [JsonProperty("catlist")]
        public Catlist Catlist
        {
            get { return _catlist; }
            set { _catlist = value; }
        }

        /// <summary>
        /// Gets or sets the bgmlist
        /// </summary>
        [JsonProperty("bgmlist")]
        public object[] Bgmlist
        {
            get { return _bgmlist; }
            set { _bgmlist = value; }
        }

        /// <summary>
        /// Gets or sets the bangumiId
        /// </summary>
        [JsonProperty("bangumi_id")]
        public long BangumiId
        {
            get { return _bangumiId; }
            set { _bangumiId = value; }
        }

        /// <summary>
        /// Gets or sets the brief
        /// </summary>
        [JsonProperty("brief")]
        public string Brief
        {
            get { return _brief; }
            set { _brief = value; }
        }

        /// <summary>
        /// Gets or sets the cv
        /// </summary>
        [JsonProperty("cv")]
        public string Cv
        {
            get { return _cv; }
            set { _cv = value; }
        }

        /// <summary>
        /// Gets or sets the cover
        /// </summary>
        [JsonProperty("cover")]
        public string Cover
        {
            get { return _cover; }
            set { _cover = value; }
        }

        /// <summary>
        /// Gets or sets the danmakuCount
        /// </summary>
        [JsonProperty("danmaku_count")]
        public long DanmakuCount
        {
            get { return _danmakuCount; }
            set { _danmakuCount = value; }
        }

        /// <summary>
        /// Gets or sets the isFinish
        /// </summary>
        [JsonProperty("is_finish")]
        public long IsFinish
        {
            get { return _isFinish; }
            set { _isFinish = value; }
        }

        /// <summary>
        /// Gets or sets the favorites
        /// </summary>
        [JsonProperty("favorites")]
        public long Favorites
        {
            get { return _favorites; }
            set { _favorites = value; }
        }

        /// <summary>
        /// Gets or sets the evaluate
        /// </summary>
        [JsonProperty("evaluate")]
        public string Evaluate
        {
            get { return _evaluate; }
            set { _evaluate = value; }
        }

        /// <summary>
        /// Gets or sets the hitColumns
        /// </summary>
        [JsonProperty("hit_columns")]
        public string[] HitColumns
        {
            get { return _hitColumns; }
            set { _hitColumns = value; }
        }

        /// <summary>
        /// Gets or sets the newestEpId
        /// </summary>
        [JsonProperty("newest_ep_id")]
        public long NewestEpId
        {
            get { return _newestEpId; }
            set { _newestEpId = value; }
        }

        /// <summary>
        /// Gets or sets the newestCat
        /// </summary>
        [JsonProperty("newest_cat")]
        public string NewestCat
        {
            get { return _newestCat; }
            set { _newestCat = value; }
        }

        /// <summary>
        /// Gets or sets the newestEpIndex
        /// </summary>
        [JsonProperty("newest_ep_index")]
        public string NewestEpIndex
        {
            get { return _newestEpIndex; }
            set { _newestEpIndex = value; }
        }

        /// <summary>
        /// Gets or sets the seasonId
        /// </summary>
        [JsonProperty("season_id")]
        public long SeasonId
        {
            get { return _seasonId; }
            set { _seasonId = value; }
        }

        /// <summary>
        /// Gets or sets the styles
        /// </summary>
        [JsonProperty("styles")]
        public string Styles
        {
            get { return _styles; }
            set { _styles = value; }
        }

        /// <summary>
        /// Gets or sets the pubdate
        /// </summary>
        [JsonProperty("pubdate")]
        public long Pubdate
        {
            get { return _pubdate; }
            set { _pubdate = value; }
        }

        /// <summary>
        /// Gets or sets the playCount
        /// </summary>
        [JsonProperty("play_count")]
        public long PlayCount
        {
            get { return _playCount; }
            set { _playCount = value; }
        }

        /// <summary>
        /// Gets or sets the rankScore
        /// </summary>
        [JsonProperty("rank_score")]
        public long RankScore
        {
            get { return _rankScore; }
            set { _rankScore = value; }
        }

        /// <summary>
        /// Gets or sets the staff
        /// </summary>
        [JsonProperty("staff")]
        public string Staff
        {
            get { return _staff; }
            set { _staff = value; }
        }

        /// <summary>
        /// Gets or sets the spid
        /// </summary>
        [JsonProperty("spid")]
        public long Spid
        {
            get { return _spid; }
            set { _spid = value; }
        }

        /// <summary>
        /// Gets or sets the status
        /// </summary>
        [JsonProperty("status")]
        public long Status
        {
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// Gets or sets the totalCount
        /// </summary>
        [JsonProperty("total_count")]
        public long TotalCount
        {
            get { return _totalCount; }
            set { _totalCount = value; }
        }

        /// <summary>
        /// Gets or sets the title
        /// </summary>
        [JsonProperty("title")]
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// Gets or sets the type
        /// </summary>
        [JsonProperty("type")]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Gets or sets the typeurl
        /// </summary>
        [JsonProperty("typeurl")]
        public string Typeurl
        {
            get { return _typeurl; }
            set { _typeurl = value; }
        }
    }
}
