/*
 * Associates a URL with an episode id, and the shift is a double, so fractional values are
 * allowed.
 */
namespace Zensatec.Entity.Model
{
    public class UserAddRelatedRequest
    {
        public long episodeId { get; set; }

        public string url { get; set; }

        /// <summary>
        /// 时间偏移，单位秒
        /// </summary>
        public double shift { get; set; }
    }
}
