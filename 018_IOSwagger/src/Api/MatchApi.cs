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

    public class MatchApi : IMatchApi
    {
        private readonly ApiClient apiClient;

        public MatchApi(Configuration configuration = null)
        {
            apiClient = new ApiClient("Match", configuration);
        }

        public Task<MatchResponseV2> MatchMatchAsyncAsync(MatchRequest body) =>
            apiClient.CallAsync<MatchResponseV2>(body: body);

        public Task<UserAddMatchResponse> MatchAddMatchAsync(long episodeId, UserAddMatchRequest body) =>
            apiClient.CallAsync<UserAddMatchResponse>(new { episodeId }, body);
    }
}
