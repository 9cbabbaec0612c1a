using System.Collections.Generic;
using System.Net;

namespace Torlatro.EventService.Event
{
    /// <summary>
    /// 打开文件（支持Magnet、ed2k链接）
    /// </summary>
    public class LoadEvent : EventBase
    {
        /// <summary>
        /// 文件链接路径，支持 HTTP/FTP 链接。
        /// </summary>
        public string[] FilesOrUrl { get; set; }

        /// <summary>
        /// 附加声轨
        /// </summary>
        public string AdditionalAudioFile { get; set; }

        /// <summary>
        /// 加载下标
        /// </summary>
        public int LoadIndex { get; set; }

        /// <summary>
        /// HTTP/FTP 链接时，用于下载文件的 HTTP Headers
        /// </summary>
        public IDictionary<string, string> HttpHeaders { get; set; }

        /// <summary>
        /// 用于缓冲 HTTP/FTP 下载文件的目录、文件名，直接读取列表中的第一条。
        /// 加载完成后删除
        /// </summary>
        public string TempFullPathForUri { get; set; }

        /// <summary>
        /// 从 HTTP/FTP 链接得到的标题
        /// </summary>
        public string TempTitle { get; set; }

        /// <summary>
        /// 从 HTTP/FTP 链接得到的哈希值
        /// </summary>
        public string TempHash { get; set; }

        /// <summary>
        /// FTP 凭证
        /// </summary>
        public NetworkCredential Credential { get; set; }

        /// <summary>
        /// 使用的协议类型
        /// </summary>
        public string InternalProtocol { get; set; }

        /// <summary>
        /// 加载结果
        /// </summary>
        public bool Result { get; set; } = true;

        /// <summary>
        /// With no arguments, params gives an empty array, not null.
        /// </summary>
        public LoadEvent(params string[] filesOrUrl)
        {
            FilesOrUrl = filesOrUrl;
        }

        /// <summary>
        /// 上次加载事件
        /// </summary>
        public static LoadEvent LastLoadEvent { get; set; }
        
        /// <summary>
        /// Reload uses IDENTIFY_RELOAD instead, passed to EventHub.Enqueue directly, since Identify
        /// always returns "Load".
        /// </summary>
        public override string Identify
        {
            get
            {
                return IDENTIFY;
            }
        }

        public const string IDENTIFY = "Load";
        public const string IDENTIFY_RELOAD = "Reload";

        /// <summary>
        /// FilesOrUrl must not be null here; string.Join throws on a null array, and Enqueue logs
        /// through ToString.
        /// </summary>
        public override string ToString()
        {
            return $"FilesOrUrl: {string.Join(", ", FilesOrUrl)}, " +
                $"AdditionalFile: {AdditionalAudioFile}, LoadIndex: {LoadIndex}";
        }
    }
}
