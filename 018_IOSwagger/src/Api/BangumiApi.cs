/*
 * Read-only wrappers for the bangumi endpoints. Query values go to CallAsync as an anonymous
 * object whose property names match the parameter names, and no method sends a body.
 */
using System.Threading.Tasks;
using IO.Swagger.Client;
using Zensatec.Entity.Model;

namespace IO.Swagger.Api
{
    public class BangumiApi : ApiClient
    {
        public BangumiApi(Configuration configuration = null) : base(configuration)
        {
        }

        public Task<BangumiDetailsResponse> BangumiGetBangumiDetailsAsync(int animeId) =>
            CallAsync<BangumiDetailsResponse>(new { animeId });

        /// <summary>
        /// Year and month are forwarded as given; nothing here checks their range.
        /// </summary>
        public Task<BangumiListResponse> BangumiGetSeasonBangumiOfAnimeAsync(int year, int month, bool? isUwp) =>
            CallAsync<BangumiListResponse>(new { year, month, isUwp });

        public Task<BangumiListResponse> BangumiGetShinBangumiAsync(bool? isUwp) =>
            CallAsync<BangumiListResponse>(new { isUwp });

        public Task<BangumiQueueIntroResponseV2> BangumiGetQueueIntroAsync() =>
            CallAsync<BangumiQueueIntroResponseV2>();

        public Task<BangumiQueueDetailsResponseV2> BangumiGetQueueDetailsAsync() =>
            CallAsync<BangumiQueueDetailsResponseV2>();
    }
}
