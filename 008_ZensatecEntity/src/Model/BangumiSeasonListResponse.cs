/*
 * Response returning an array of BangumiSeason entries alongside the shared ResponseBase fields.
 */
namespace Zensatec.Entity.Model;

public class BangumiSeasonListResponse : ResponseBase
{
    public BangumiSeason[] seasons { get; set; }
}
