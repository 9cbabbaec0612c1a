/*
 * Response carrying two separate arrays of BangumiQueueDetailsV2 entries on top of the shared
 * ResponseBase fields.
 */
namespace Zensatec.Entity.Model;

public class BangumiQueueDetailsResponseV2 : ResponseBase
{
    /// <summary>
    /// 正在追的番剧列表
    /// </summary>
    public BangumiQueueDetailsV2[] bangumiList { get; set; }

    /// <summary>
    /// 近期未观看的番剧列表
    /// </summary>
    public BangumiQueueDetailsV2[] unwatchedBangumiList { get; set; }
}
