/*
 * Match endpoints exposed through IMatchApi. One sends a match request as the body; the other
 * pairs an episode id query value with the match to add as the body.
 */
using System.Threading.Tasks;
using IO.Swagger.Client;
using Zensatec.Entity.Model;

namespace IO.Swagger.Api
{
    public interface IMatchApi
    {
        Task<MatchResponseV2> MatchMatchAsyncAsync(MatchRequest body);
        Task<UserAddMatchResponse> MatchAddMatchAsync(long episodeId, UserAddMatchRequest body);
    }

    public class MatchApi : ApiClient, IMatchApi
    {
        public MatchApi(Configuration configuration = null) : base(configuration)
        {
        }

        public Task<MatchResponseV2> MatchMatchAsyncAsync(MatchRequest body) =>
            CallAsync<MatchResponseV2>(body: body);

        public Task<UserAddMatchResponse> MatchAddMatchAsync(long episodeId, UserAddMatchRequest body) =>
            CallAsync<UserAddMatchResponse>(new { episodeId }, body);
    }
}
