using Newtonsoft.Json;

namespace PeldeRen.ClientLibrary.Provider.Bilibili
{
    /// <summary>
    /// One search reply split into result groups. Each array stays null when its key is absent, so
    /// callers must check before enumerating.
    /// </summary>
    public class Result
    {
        /// <summary>
        /// Groups typed as object[] keep whatever JSON arrives: Newtonsoft.Json fills them with
        /// JToken values, so elements must be cast or queried rather than read as typed models.
        /// </summary>
        private object[] _card;
        private object[] _tag;
        private object[] _article;
        private object[] _activity;
        /// <summary>
        /// The bangumi group is typed, so a change in its JSON shape can make deserialization throw
        /// instead of passing through loosely.
        /// </summary>
        private OtherBangumi[] _bangumi;
        private object[] _movie;
        private object[] _liveRoom;
        private Special[] _special;
        private object[] _tv;
        private object[] _user;
        private object[] _topic;
        private object[] _upuser;
        private OtherVideo[] _video;
        /// <summary>
        /// Unlike the arrays, this is a single object and is null when the reply has no
        /// main_section key.
        /// </summary>
        private MainSection _mainSection;

        /// <summary>
        /// Gets or sets the card
        /// </summary>
        [JsonProperty("card")]
        public object[] Card
        {
            get { return _card; }
            set { _card = value; }
        }

        /// <summary>
        /// Gets or sets the tag
        /// </summary>
        [JsonProperty("tag")]
        public object[] Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        /// <summary>
        /// Gets or sets the article
        /// </summary>
        [JsonProperty("article")]
        public object[] Article
        {
            get { return _article; }
            set { _article = value; }
        }

        /// <summary>
        /// Gets or sets the activity
        /// </summary>
        [JsonProperty("activity")]
        public object[] Activity
        {
            get { return _activity; }
            set { _activity = value; }
        }

        /// <summary>
        /// Gets or sets the bangumi
        /// </summary>
        [JsonProperty("bangumi")]
        public OtherBangumi[] Bangumi
        {
            get { return _bangumi; }
            set { _bangumi = value; }
        }

        /// <summary>
        /// Gets or sets the movie
        /// </summary>
        [JsonProperty("movie")]
        public object[] Movie
        {
            get { return _movie; }
            set { _movie = value; }
        }

        /// <summary>
        /// Gets or sets the liveRoom
        /// </summary>
        [JsonProperty("live_room")]
        public object[] LiveRoom
        {
            get { return _liveRoom; }
            set { _liveRoom = value; }
        }

        /// <summary>
        /// Gets or sets the special
        /// </summary>
        [JsonProperty("special")]
        public Special[] Special
        {
            get { return _special; }
            set { _special = value; }
        }

        /// <summary>
        /// Gets or sets the tv
        /// </summary>
        [JsonProperty("tv")]
        public object[] Tv
        {
            get { return _tv; }
            set { _tv = value; }
        }

        /// <summary>
        /// Gets or sets the user
        /// </summary>
        [JsonProperty("user")]
        public object[] User
        {
            get { return _user; }
            set { _user = value; }
        }

        /// <summary>
        /// Gets or sets the topic
        /// </summary>
        [JsonProperty("topic")]
        public object[] Topic
        {
            get { return _topic; }
            set { _topic = value; }
        }

        /// <summary>
        /// Gets or sets the upuser
        /// </summary>
        [JsonProperty("upuser")]
        public object[] Upuser
        {
            get { return _upuser; }
            set { _upuser = value; }
        }

        /// <summary>
        /// Gets or sets the video
        /// </summary>
        [JsonProperty("video")]
        public OtherVideo[] Video
        {
            get { return _video; }
            set { _video = value; }
        }

        /// <summary>
        /// Gets or sets the mainSection
        /// </summary>
        [JsonProperty("main_section")]
        public MainSection MainSection
        {
            get { return _mainSection; }
            set { _mainSection = value; }
        }
    }
}
