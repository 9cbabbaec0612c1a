/*
 * Favorite endpoints exposed through IFavoriteApi: listing, adding and two removal calls. Only
 * adding sends a request body; the others pass query values through an anonymous object.
 */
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

    public class FavoriteApi : ApiClient, IFavoriteApi
    {
        public FavoriteApi(Configuration configuration = null) : base(configuration)
        {
        }

        public Task<UserFavoriteResponse> FavoriteGetUserFavoriteAsync(bool? onlyOnAir) =>
            CallAsync<UserFavoriteResponse>(new { onlyOnAir });

        public Task<UserAddFavoriteResponse> FavoriteAddFavoriteAsync(UserAddFavoriteRequest body) =>
            CallAsync<UserAddFavoriteResponse>(body: body);

        public Task<UserDeleteFavoriteResponse> FavoriteDeleteFavoriteAsync(int animeId) =>
            CallAsync<UserDeleteFavoriteResponse>(new { animeId });

        /// <summary>
        /// Takes the same argument and returns the same response type as
        /// FavoriteDeleteFavoriteAsync; in this class the two differ only in their names.
        /// </summary>
        public Task<UserDeleteFavoriteResponse> FavoriteFavoriteUnAddAsync(int animeId) =>
            CallAsync<UserDeleteFavoriteResponse>(new { animeId });
    }
}
