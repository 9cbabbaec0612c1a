/*
 * Response with an array of queue intro items and a hasMore flag that signals further results.
 */
namespace Zensatec.Entity.Model;

public class BangumiQueueIntroResponseV2 : ResponseBase
{
    public bool hasMore { get; set; }

    public BangumiQueueIntroV2[] bangumiList { get; set; }
}
