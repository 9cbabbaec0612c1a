using System.Threading.Tasks;
using IO.Swagger.Client;
using Zensatec.Entity.Model;

namespace IO.Swagger.Api
{
    public interface IFavoriteApi
    {
        Task<UserFavoriteResponse> FavoriteGetUserFavoriteAsync(bool? onlyOnAir);
        Task<UserAddFavoriteResponse> FavoriteAddFavoriteAsync(UserAddFavoriteRequest body);
        Task<UserDeleteFavoriteResponse> FavoriteDeleteFavoriteAsync(int animeId);
        Task<UserDeleteFavoriteResponse> FavoriteFavoriteUnAddAsync(int animeId);
    }

    public class FavoriteApi : IFavoriteApi
    {
        private readonly ApiClient apiClient;

        public FavoriteApi(Configuration configuration = null)
        {
            apiClient = new ApiClient("Favorite", configuration);
        }

        public Task<UserFavoriteResponse> FavoriteGetUserFavoriteAsync(bool? onlyOnAir) =>
            apiClient.CallAsync<UserFavoriteResponse>(new { onlyOnAir });

        public Task<UserAddFavoriteResponse> FavoriteAddFavoriteAsync(UserAddFavoriteRequest body) =>
            apiClient.CallAsync<UserAddFavoriteResponse>(body: body);

        public Task<UserDeleteFavoriteResponse> FavoriteDeleteFavoriteAsync(int animeId) =>
            apiClient.CallAsync<UserDeleteFavoriteResponse>(new { animeId });

        public Task<UserDeleteFavoriteResponse> FavoriteFavoriteUnAddAsync(int animeId) =>
            apiClient.CallAsync<UserDeleteFavoriteResponse>(new { animeId });
    }
}
