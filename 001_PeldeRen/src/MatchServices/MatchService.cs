/*
 * Wraps a remote matching service: each method reads a URL template from settings, turns it into a
 * service URL and fills its bracketed placeholders, then sends a GET or a JSON POST through the
 * default client from the shared factory. GET calls pass an "Operator" entry of "RelatedItems" and
 * deserialize the response body into a response type. POST calls report only whether the status
 * code was a success. The methods share no state of their own beyond settings and the client
 * factory, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Zensatec.Entity.ServiceEntity;
using JsonHttpExtensions;
using PeldeRen.ClientLibrary.Properties;
using PeldeRen.ClientLibrary.Service;
using UrlExtensions;
using Tool = PeldeRen.ClientLibrary.Tool;

namespace MatchServices
{
  internal partial class MatchService : IMatchService
  {
    public async Task<List<RelatedItem>> GetRelateds(long episodeId)
    {
      // Fails fast with a WebException before building the URL when no network interface is up, so
      // callers must be ready to catch it.
      if (!NetworkInterface.GetIsNetworkAvailable())
        throw new WebException("㞞Ⴀ嬪뛑⣙됍㝬녰剧ﬕﹷﳙ⳻⫱垠ㅡ称");
      // The URL template comes from settings; placeholders are replaced with plain text.
      string url = UrlExtensions2.ToServiceUrl(Settings.GetSetting("RelatedUrl")).Replace("[EPISODE_ID]", episodeId.ToString());
      HttpResponseMessage response = await Tool.HttpClientExtensions.GetAsync(Tool.HttpClientFactory.Default.GetHttpClient(), url, new Dictionary<string, string>()
      {
        {
          "Operator",
          "RelatedItems"
        }
      });
      // A null deserialized body becomes an empty list rather than null, so callers can enumerate
      // the result directly.
      RelatedResponse relatedResponse = await response.Content.ReadAsAsync<RelatedResponse>();
      if (relatedResponse != null)
        return relatedResponse.Relateds.ToList<RelatedItem>();
      return new List<RelatedItem>();
    }

    public async Task<bool> PostRelated(string episodeId, string provider, string url, float shift = 0.0f, bool downvote = false, int userId = 0, int token = 0)
    {
      // A null or empty episode id returns false without sending anything.
      if (string.IsNullOrEmpty(episodeId))
        return false;
      // The vote flag becomes a digit: downvote true gives [VOTE]=1 and false gives 0. Only the
      // episode id is escaped, as the other values are numbers; for example, userId 5 and token 9
      // give [USER_ID]=5 and [TOKEN]=9.
      string requestUrl = UrlExtensions2.ToServiceUrl(Settings.GetSetting("PostRelated")).Replace("[VOTE]", (!downvote ? 0 : 1).ToString()).Replace("[EPISODE_ID]", Uri.EscapeDataString(episodeId)).Replace("[USER_ID]", userId.ToString()).Replace("[TOKEN]", token.ToString());
      HttpResponseMessage response = await HttpClientJsonExtensions.PostJsonAsync<RelatedItem>(Tool.HttpClientFactory.Default.GetHttpClient(), requestUrl, new RelatedItem()
      {
        Provider = provider,
        Url = url,
        Shift = shift
      });
      return response.IsSuccessStatusCode;
    }

    public async Task<bool> PostMatch(MatchResult chosenMatch, VideoInformation videoInfo, int userId, int token)
    {
      // Nothing is posted unless both arguments are present and IsNormalMatch accepts the match.
      if (chosenMatch == null || videoInfo == null || !MatchResultExtensions.IsNormalMatch(chosenMatch))
        return false;
      HttpResponseMessage response = await HttpClientJsonExtensions.PostJsonAsync<PostMatchItem>(Tool.HttpClientFactory.Default.GetHttpClient(), UrlExtensions2.ToServiceUrl(Settings.GetSetting("UploadSubmitItem")), new PostMatchItem()
      {
        EpisodeId = int.Parse(chosenMatch.EpisodeId),
        FileName = videoInfo.FileName,
        Hash = videoInfo.Hash,
        UserId = userId,
        Token = token
      });
      return response.IsSuccessStatusCode;
    }

    public async Task<List<MatchResult>> SearchMatch(SearchType type, string animeName, string episodeName)
    {
      // Uri.EscapeDataString throws on null, so both names must be non-null here.
      string url = UrlExtensions2.ToServiceUrl(Settings.GetSetting("SearchMatchUrl")).Replace("[SEARCH_TYPE]", type.ToString()).Replace("[ANIME]", Uri.EscapeDataString(animeName)).Replace("[EPISODE]", Uri.EscapeDataString(episodeName));
      HttpResponseMessage response = await Tool.HttpClientExtensions.GetAsync(Tool.HttpClientFactory.Default.GetHttpClient(), url, new Dictionary<string, string>()
      {
        {
          "Operator",
          "RelatedItems"
        }
      });
      MatchResponse matchResponse = await response.Content.ReadAsAsync<MatchResponse>();
      MatchResult[] matches = matchResponse.Matches;
      // A null match array becomes an empty list.
      if (matches == null)
        return new List<MatchResult>();
      return matches.ToList<MatchResult>();
    }

    public async Task<SearchResponse> SearchAll(string anime, string episode)
    {
      // A null episode becomes empty so escaping does not throw and [EPISODE] is simply removed;
      // anime is not guarded.
      if (episode == null)
        episode = "";
      string url = UrlExtensions2.ToServiceUrl(Settings.GetSetting("SearchAnime")).Replace("[ANIME]", Uri.EscapeDataString(anime)).Replace("[EPISODE]", Uri.EscapeDataString(episode));
      HttpResponseMessage response = await Tool.HttpClientExtensions.GetAsync(Tool.HttpClientFactory.Default.GetHttpClient(), url, new Dictionary<string, string>()
      {
        {
          "Operator",
          "RelatedItems"
        }
      });
      return await response.Content.ReadAsAsync<SearchResponse>();
    }

    public async Task<AnimeListResponse> SearchAnime(string anime, int userId = 0, int token = 0)
    {
      // A null anime becomes empty, so [ANIME] is removed instead of escaping throwing.
      string url = UrlExtensions2.ToServiceUrl(Settings.GetSetting("SearchAnimeOnly")).Replace("[ANIME]", Uri.EscapeDataString(anime ?? string.Empty)).Replace("[USER_ID]", userId.ToString()).Replace("[TOKEN]", token.ToString());
      HttpResponseMessage response = await Tool.HttpClientExtensions.GetAsync(Tool.HttpClientFactory.Default.GetHttpClient(), url, new Dictionary<string, string>()
      {
        {
          "Operator",
          "RelatedItems"
        }
      });
      return await response.Content.ReadAsAsync<AnimeListResponse>();
    }
  }
}
