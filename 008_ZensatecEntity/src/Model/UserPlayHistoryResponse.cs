/*
 * Response that adds an optional array of play history anime to ResponseBase.
 */
namespace Zensatec.Entity.Model
{
    public class UserPlayHistoryResponse : ResponseBase
    {
        public UserPlayHistoryAnime[]? playHistoryAnimes { get; set; }
    }
}
