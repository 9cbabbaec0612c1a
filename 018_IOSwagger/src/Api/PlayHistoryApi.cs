using System;
using System.Threading.Tasks;
using IO.Swagger.Client;
using Zensatec.Entity.Model;

namespace IO.Swagger.Api
{
    public class PlayHistoryApi
    {
        private readonly ApiClient apiClient;

        public PlayHistoryApi(Configuration configuration = null)
        {
            apiClient = new ApiClient("PlayHistory", configuration);
        }

        public Task<UserPlayHistoryResponse> PlayHistoryGetUserPlayHistoryAsync(DateTime? from, DateTime? to) =>
            apiClient.CallAsync<UserPlayHistoryResponse>(new { from, to });

        public Task<UserAddPlayHistoryResponse> PlayHistoryAddPlayHistoryAsync(UserAddPlayHistoryRequest body) =>
            apiClient.CallAsync<UserAddPlayHistoryResponse>(body: body);
    }
}
