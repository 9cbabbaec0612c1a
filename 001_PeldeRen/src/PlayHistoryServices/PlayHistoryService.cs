/*
 * Wraps remote play-history, favorite and bangumi-queue endpoints as async calls over the shared
 * client from HttpClientFactory.Default. Each method reads a URL template from Settings and fills
 * in ids by string replacement. It then sends a GET, a JSON POST or a DELETE. Most methods
 * deserialize the response body; the add and delete calls return only whether the status code was
 * a success.
 */
using Zensatec.Entity.ServiceEntity;
using PeldeRen.ClientLibrary.Service;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using PeldeRen.ClientLibrary.Properties;
using PeldeRen.ClientLibrary.Tool;
using Newtonsoft.Json;
using JsonHttpExtensions;
using UrlExtensions;

namespace PlayHistoryServices
{
	class PlayHistoryService : IPlayHistoryService
	{
		/// <summary>
		/// Yields true only for a success status code; if the send itself fails, reading
		/// putTask.Result throws instead of yielding false.
		/// </summary>
		public async Task<bool> AddPlayHistory(AddPlayHistoryRequest request)
		{
			return await HttpClientFactory.Default.GetHttpClient()
				.PostJsonAsync(UrlExtensions2.ToServiceUrl(Settings.GetSetting("PlayHistory.AddPlayHistory")), request)
				.ContinueWith(putTask => putTask.Result.IsSuccessStatusCode);
		}

		public async Task<PlayHistoryResponse> GetPlayHistory(PlayHistoryRequest request)
		{
			// The body is read as PlayHistoryResponse without checking the status code first.
			return await (await HttpClientFactory.Default.GetHttpClient()
					.PostJsonAsync(Settings.GetSetting("PlayHistory.GetPlayHistory"), request))
				.Content.ReadAsAsync<PlayHistoryResponse>();
		}

		public async Task<PlayHistoryAnimeItem> GetPlayHistoryOfAnime(int animeId, int userId, int token)
		{
			// Each {userId}, {token} and {animeId} placeholder becomes the int's decimal text, so
			// animeId 42 puts "42" in the URL.
			return await (await HttpClientFactory.Default.GetHttpClient()
				.GetAsync(Settings.GetSetting("PlayHistory.GetPlayHistoryOfAnime").Replace("{userId}", userId.ToString())
					.Replace("{token}", token.ToString())
					.Replace("{animeId}", animeId.ToString()))).Content.ReadAsAsync<PlayHistoryAnimeItem>();
		}

		public async Task<BangumiQueueIntroResponse> GetBangumiQueueIntro(int userId, int token)
		{
			return await (await HttpClientFactory.Default.GetHttpClient().GetAsync(Settings
				.GetSetting("PlayHistory.Acplay.BangumiQueue.Intro").Replace("{userId}", userId.ToString())
				.Replace("{token}", token.ToString()))).Content.ReadAsAsync<BangumiQueueIntroResponse>();
		}

		public async Task<BangumiQueueDetailsResponse> GetBangumiQueueDetails(int userId, int token)
		{
			return await (await HttpClientFactory.Default.GetHttpClient().GetAsync(Settings
					.GetSetting("PlayHistory.Acplay.BangumiQueue.Details").Replace("{userId}", userId.ToString())
					.Replace("{token}", token.ToString())))
				.Content.ReadAsAsync<BangumiQueueDetailsResponse>();
		}
		/// <summary>
		/// Passes 0 for both userId and token, so those placeholders become "0".
		/// </summary>
		public async Task<PlayHistoryAnimeItem> GetPlayHistoryOfAnime(int animeId)
		{
			return await GetPlayHistoryOfAnime(animeId, 0, 0);
		}

		/// <summary>
		/// Builds the GetUserFavoriteListRequest body from the three arguments.
		/// </summary>
		public async Task<UserFavoriteListResponse> GetFavorite(int userId, int token, bool onlyOnAir)
		{
			return await (await HttpClientFactory.Default.GetHttpClient()
					.PostJsonAsync(Settings.GetSetting("PlayHistory.GetFavorite"), new GetUserFavoriteListRequest()
					{
						UserId = userId,
						Token = token,
						OnlyOnAir = onlyOnAir
					}))
				.Content.ReadAsAsync<UserFavoriteListResponse>();
		}

		public async Task<bool> AddFavorite(AddFavoriteRequest request)
		{
			return await HttpClientFactory.Default.GetHttpClient()
					.PostJsonAsync(UrlExtensions2.ToServiceUrl(Settings.GetSetting("PlayHistory.AddFavorite")), request)
				.ContinueWith(putTask => putTask.Result.IsSuccessStatusCode);
		}

		/// <summary>
		/// The setting goes through ToServiceUrl before its placeholders are replaced. The result
		/// is true only for a success status code.
		/// </summary>
		public async Task<bool> DeleteFavorite(int userId, int token, int animeId)
		{
			return (await HttpClientFactory.Default.GetHttpClient().DeleteAsync(
					UrlExtensions2.ToServiceUrl(Settings.GetSetting("PlayHistory.DeleteFavorite")).Replace("{userId}", userId.ToString())
						.Replace("{token}", token.ToString())
						.Replace("{animeId}", animeId.ToString()),
					new Dictionary<string, string>()
					{
						{"Content-Type", "application/json"}
					})).IsSuccessStatusCode;
		}
	}
}
