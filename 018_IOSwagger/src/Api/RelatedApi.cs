/*
 * Related-resource endpoints exposed through IRelatedApi, all keyed by episode id. Reading and
 * deleting send only query values, while adding also sends a body.
 */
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

    public class RelatedApi : ApiClient, IRelatedApi
    {
        public RelatedApi(Configuration configuration = null) : base(configuration)
        {
        }

        public Task<RelatedResponseV2> RelatedGetRealtedAsyncAsync(long episodeId) =>
            CallAsync<RelatedResponseV2>(new { episodeId });

        public Task<UserAddRelatedResponse> RelatedAddRelatedAsync(long episodeId, UserAddRelatedRequest body) =>
            CallAsync<UserAddRelatedResponse>(new { episodeId }, body);

        /// <summary>
        /// The url to delete is sent with the query values, not in a body.
        /// </summary>
        public Task<UserDeleteRelatedResponse> RelatedDeleteRelatedAsync(long episodeId, string url) =>
            CallAsync<UserDeleteRelatedResponse>(new { episodeId, url });
    }
}
