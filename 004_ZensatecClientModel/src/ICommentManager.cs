using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torlatro.DmEngine;
using Zensatec.Entity.ServiceEntity;

namespace Zensatec.ClientModel
{
    /// <summary>
    /// Sends the user's comments and fetches the comments of an episode or another site's page.
    /// </summary>
    public interface ICommentManager
    {
        Task SendComment(DmItem dmItem);

        Task<bool> SendCommentByEpisodeId(long episodeId, DmItem dmItem);

        /// <summary>
        /// Sends the comments kept while no match was known; chooseMatch picks one of a file's
        /// matches.
        /// </summary>
        Task SendCommentsInCache(Func<MatchResult[], string, MatchResult> chooseMatch);

        Task<List<DmItem>> GetComments(string episodeId, long from = 0L);

        Task<List<DmItem>> GetExtComments(string url);
    }
}
