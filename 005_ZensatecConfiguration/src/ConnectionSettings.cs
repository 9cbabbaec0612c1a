/*
 * Collects proxy, download, tracker, web host, peer networking and external downloader settings as
 * XML elements. These include a list of AutoDownloadRule objects and two nested integration blocks
 * whose ToString builds a connection string from scheme, host, port and path. There is no
 * ValidateValues override, so ports, limits and counts reach callers unchecked.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Zensatec.Configuration
{
    [Serializable]
    public class ConnectionSettings : ConfigurationBase
    {
        [XmlElement]
        public bool UseProxy;
        [XmlElement]
        public string ProxyServer = "127.0.0.1";
        /// <summary>
        /// Kept as a string, not a number; nothing in this class parses it or checks its range.
        /// </summary>
        [XmlElement]
        public string ProxyPort = "8080";

        [XmlElement]
        public int AcplayCommentThresholdCount = 800;

        /// <summary>
        /// A date written as text rather than a DateTime, so any comparison needs it parsed first.
        /// </summary>
        [XmlElement]
        public string LastEpTask = "2013-01-01";

        [XmlElement]
        public bool EnableMatchService = true;

        [XmlElement]
        public int UpdateChannel = 0;

        [XmlElement]
        public int BufferWaitingTime = 20;

        [XmlElement]
        public string DownloadSaveDirectory;

        [XmlElement]
        public int DownloadSpeedLimit;

        [XmlElement]
        public int UploadSpeedLimit;

        [XmlElement]
        public bool PreferCache = true;

        [XmlElement]
        public int CacheExpireDays = 14;

        [XmlElement]
        public string EndPoint = "";

        [XmlElement]
        public string ResourceServiceEndPoint = "";

        [XmlElement]
        public string M2tServiceEndPoint = "";

        [XmlElement]
        public string LoushaoMasterEndPoint = "";

        [XmlElement]
        public string SearchResourceUrl = "https://share.dmhy.org/topics/list?keyword={s}&from=zensatec";

        [XmlElement]
        public bool EnableAutoUpdate = true;

        [XmlElement]
        public bool NotifyOnUpdateDownloaded = true;

        [XmlElement] public int MaxDownloadTaskCount = 5;

        [XmlElement]
        public bool AutoAddToFavorite = true;

        [XmlElement]
        public int WebHostPort = 80;

        /// <summary>
        /// Serialized as an AutoDownloadRules element with one Rule child per entry. With no
        /// initializer, a new object holds null here, not an empty list.
        /// </summary>
        [XmlArray("AutoDownloadRules")]
        [XmlArrayItem("Rule")]
        public List<AutoDownloadRule> AutoDownloadRules;

        [XmlElement]
        public bool AutoDownloadNewResourceNotification = true;

        [XmlElement]
        public string DownloaderKernel = "dlbt";

        [XmlElement]
        public bool EnableStreamMode = false;

        [XmlElement]
        public bool AutoEnterAcceleration = true;

        [XmlElement]
        public bool EnableTrackerUpdate = true;

        /// <summary>
        /// Set from the clock when the object is constructed, one month back, so a fresh settings
        /// object does not start at DateTime.MinValue.
        /// </summary>
        [XmlElement]
        public DateTime LastTrackerUpdateTime = DateTime.Now.AddMonths(-1);

        /// <summary>
        /// Where the tracker list is fetched from; by default the public list.
        /// </summary>
        [XmlElement]
        public string TrackerListUrl = "https://cdn.jsdelivr.net/gh/ngosang/trackerslist@master/trackers_best.txt";

        /// <summary>
        /// Where the lottery reads a channel's commenters from (its user query appended); by
        /// default the lottery's data service.
        /// </summary>
        [XmlElement]
        public string LotteryServiceUrl = "http://203.0.113.10:23331/";

        [XmlElement]
        public int BtEnginePort = 13323;

        [XmlElement]
        public int StopSeedingMinutes = 120;

        /// <summary>
        /// Defaults to -1, unlike DefaultRemoteDownloadIntegration, which defaults to 0.
        /// </summary>
        [XmlElement]
        public int DefaultAutoDownloadIntegration = -1;

        [XmlElement]
        public bool EnableCustomTracker = true;

        [XmlElement]
        public string LastPrivateChannelId;

        [XmlElement]
        public string LastPrivateToken;

        [XmlElement]
        public string LastPrivateLiveSource;

        [XmlElement]
        public bool EnableUpnp = true;

        [XmlElement]
        public bool EnableDht = true;

        [XmlElement]
        public bool EnableHoleServer = true;

        [XmlElement]
        public bool EnableLocalDiscovery = true;

        [XmlElement]
        public bool WebHostAutoStart = false;

        [XmlElement]
        public bool CopyTorrentToFolder = true;

        [XmlElement]
        public bool WebHostEnableDebugTool;

        [XmlElement]
        public int DefaultRemoteDownloadIntegration = 0;

        /// <summary>
        /// Written under the element names Aria2Integration and TransmissionIntegration rather than
        /// the field names; both are null on a new object.
        /// </summary>
        [XmlElement("Aria2Integration")] public Aria2Integration Aria2;
        [XmlElement("TransmissionIntegration")] public TransmissionIntegration Transmission;
    }

    /// <summary>
    /// Holds the Aria2Integration connection options; ToString combines Host, Port, Path and
    /// EnableSsl into one endpoint string.
    /// </summary>
    public class Aria2Integration
    {
        public bool EnableAutoDownloadIntegration;

        public string Host = "localhost";

        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public int Port = 6800;

        public string Path="/jsonrpc";

        public bool EnableSsl;
        public string Token;

        /// <summary>
        /// Picks https or http from EnableSsl, then appends Host, a colon, the port and Path with
        /// no separator, so Path needs its own leading slash. A Port outside 1 to 65535, such as 0
        /// or 70000, is replaced by 6800 in the output only; the field keeps its value.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(EnableSsl ? "https://" : "http://");
            var port = Port > 0 && Port < 65536 ? Port : 6800;
            sb.Append(string.Format("{0}:{1}{2}", Host, port, Path));

            return sb.ToString();
        }
    }

    public class TransmissionIntegration
    {
        public string Host = "localhost";

        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public int Port = 9091;

        public string Path = "/transmission/rpc";

        public bool EnableSsl;

        public string Username = "admin";

        public string Password = "";

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(EnableSsl ? "https://" : "http://");
            // Follows the same scheme and port rule as Aria2Integration.ToString, but falls back
            // to 9091.
            var port = Port > 0 && Port < 65536 ? Port : 9091;
            sb.Append(string.Format("{0}:{1}{2}", Host, port, Path));

            return sb.ToString();
        }
    }
}
