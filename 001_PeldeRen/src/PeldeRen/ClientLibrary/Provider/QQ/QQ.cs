/*
 * Plain data holders for QQ danmu: a wrapper whose comments array holds items with id, text,
 * sender name and time point.
 */
using System.Xml.Serialization;
namespace PeldeRen.ClientLibrary.Provider.QQ
{
    public class QQDanmu
    {
        public QQDanmuItem[] comments { get; set; }
    }

    public class QQDanmuItem
    {
        public string commentId { get; set; }
        public string content { get; set; }
        public string opername { get; set; }
        /// <summary>
        /// A float here, so positions can be fractional.
        /// </summary>
        public float timepoint { get; set; }
    }
}
