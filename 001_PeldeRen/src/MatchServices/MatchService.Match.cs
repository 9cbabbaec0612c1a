/*
 * Builds the match address from the "Match" setting by filling its placeholders with the video's
 * details and the force flag. It sends a GET, reads the body as a MatchResponse and returns its
 * matches as a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Zensatec.Entity.ServiceEntity;
using PeldeRen.ClientLibrary.Properties;
using UrlExtensions;
using Tool = PeldeRen.ClientLibrary.Tool;

namespace MatchServices
{
  internal partial class MatchService
  {
    public async Task<List<MatchResult>> Match(VideoInformation vi, int force = 0)
    {
      // Only the file name is URL-escaped, and a null name becomes empty. The hash and the numbers
      // go in as they are. For example, force 1 puts "1" where "[FORCE]" stood.
      string url = UrlExtensions2.ToServiceUrl(Settings.GetSetting("Match")).Replace("[HASH]", vi.Hash).Replace("[FILE_NAME]", Uri.EscapeDataString(vi.FileName ?? string.Empty)).Replace("[FILE_SIZE]", vi.FileSize.ToString()).Replace("[VIDEO_LENGTH]", vi.VideoLength.ToString()).Replace("[FORCE]", force.ToString());
      HttpResponseMessage response = await Tool.HttpClientFactory.Default.GetHttpClient().GetAsync(url);
      MatchResponse matchResponse = await response.Content.ReadAsAsync<MatchResponse>();
      // A body that reads as null, or one with no Matches, gives an empty list rather than null.
      if (matchResponse?.Matches == null)
        return new List<MatchResult>();
      return matchResponse.Matches.ToList<MatchResult>();
    }
  }
}
