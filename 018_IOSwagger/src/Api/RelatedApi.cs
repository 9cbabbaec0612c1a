using System.Threading.Tasks;
using IO.Swagger.Client;
using Zensatec.Entity.Model;

namespace IO.Swagger.Api
{
    public interface IRelatedApi
    {
        Task<RelatedResponseV2> RelatedGetRealtedAsyncAsync(long episodeId);
        Task<UserAddRelatedResponse> RelatedAddRelatedAsync(long episodeId, UserAddRelatedRequest body);
        Task<UserDeleteRelatedResponse> RelatedDeleteRelatedAsync(long episodeId, string url);
    }

    public class RelatedApi : IRelatedApi
    {
        private readonly ApiClient apiClient;

        public RelatedApi(Configuration configuration = null)
        {
            apiClient = new ApiClient("Related", configuration);
        }

        public Task<RelatedResponseV2> RelatedGetRealtedAsyncAsync(long episodeId) =>
            apiClient.CallAsync<RelatedResponseV2>(new { episodeId });

        public Task<UserAddRelatedResponse> RelatedAddRelatedAsync(long episodeId, UserAddRelatedRequest body) =>
            apiClient.CallAsync<UserAddRelatedResponse>(new { episodeId }, body);

        public Task<UserDeleteRelatedResponse> RelatedDeleteRelatedAsync(long episodeId, string url) =>
            apiClient.CallAsync<UserDeleteRelatedResponse>(new { episodeId, url });
    }
}
