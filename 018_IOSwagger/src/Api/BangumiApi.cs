using System.Threading.Tasks;
using IO.Swagger.Client;
using Zensatec.Entity.Model;

namespace IO.Swagger.Api
{
    public class BangumiApi
    {
        private readonly ApiClient apiClient;

        public BangumiApi(Configuration configuration = null)
        {
            apiClient = new ApiClient("Bangumi", configuration);
        }

        public Task<BangumiDetailsResponse> BangumiGetBangumiDetailsAsync(int animeId) =>
            apiClient.CallAsync<BangumiDetailsResponse>(new { animeId });

        public Task<BangumiListResponse> BangumiGetSeasonBangumiOfAnimeAsync(int year, int month, bool? isUwp) =>
            apiClient.CallAsync<BangumiListResponse>(new { year, month, isUwp });

        public Task<BangumiListResponse> BangumiGetShinBangumiAsync(bool? isUwp) =>
            apiClient.CallAsync<BangumiListResponse>(new { isUwp });

        public Task<BangumiQueueIntroResponseV2> BangumiGetQueueIntroAsync() =>
            apiClient.CallAsync<BangumiQueueIntroResponseV2>();

        public Task<BangumiQueueDetailsResponseV2> BangumiGetQueueDetailsAsync() =>
            apiClient.CallAsync<BangumiQueueDetailsResponseV2>();
    }
}
