/*
 * Search endpoints exposed through ISearchApi: episode search, anime search, the option set for
 * advanced search, and advanced search itself. Each method forwards its arguments to CallAsync as
 * an anonymous object of query values and never sends a body.
 */
using System.Threading.Tasks;
using IO.Swagger.Client;
using Zensatec.Entity.Model;

namespace IO.Swagger.Api
{
    public interface ISearchApi
    {
        Task<SearchEpisodesResponse> SearchSearchEpisodesAsyncAsync(string anime, string episode);
        Task<SearchAnimeResponse> SearchSearchAnimeAsyncAsync(string keyword, int? type);
        Task<SearchAdvancedConfigResponse> SearchGetSearchAdvConfigAsync();
        Task<SearchBangumiResponse> SearchSearchAdvancedAsync(string keyword, int? type, string tags, int? year, int? month, int? minRate, int? maxRate, bool? restricted, int? sort);
    }

    public class SearchApi : ApiClient, ISearchApi
    {
        public SearchApi(Configuration configuration = null) : base(configuration)
        {
        }

        public Task<SearchEpisodesResponse> SearchSearchEpisodesAsyncAsync(string anime, string episode) =>
            CallAsync<SearchEpisodesResponse>(new { anime, episode });

        public Task<SearchAnimeResponse> SearchSearchAnimeAsyncAsync(string keyword, int? type) =>
            CallAsync<SearchAnimeResponse>(new { keyword, type });

        public Task<SearchAdvancedConfigResponse> SearchGetSearchAdvConfigAsync() =>
            CallAsync<SearchAdvancedConfigResponse>();

        /// <summary>
        /// All nine filters are optional and forwarded under their parameter names. Nothing here
        /// checks ranges, so for example a minRate above maxRate is passed on unchanged.
        /// </summary>
        public Task<SearchBangumiResponse> SearchSearchAdvancedAsync(string keyword, int? type, string tags, int? year, int? month, int? minRate, int? maxRate, bool? restricted, int? sort) =>
            CallAsync<SearchBangumiResponse>(new { keyword, type, tags, year, month, minRate, maxRate, restricted, sort });
    }
}
