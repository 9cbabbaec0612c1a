using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torlatro.DmEngine;

namespace Zensatec.ClientModel
{
    /// <summary>
    /// Loads a video with its match and comments, and comment or subtitle files on their own.
    /// </summary>
    public interface ILoadManager
    {
        /// <summary>
        /// preAddFunc sees the file, its comments and their group; false keeps them off screen.
        /// </summary>
        Task LoadLocalCommentFileAsync(string filePath, Func<string, List<DmItem>, DmGroup, bool> preAddFunc = null);

        /// <summary>
        /// Matches the file and fetches its comments without playing it.
        /// </summary>
        Task<List<DmItem>> LoadCommentsAsync(string filePath, MatchContext context, bool supressWindow);

        /// <summary>
        /// Opens the context's current file or address in the player; false when it could not.
        /// </summary>
        Task<bool> LoadMediaFile(string path, Action<string> status, Action<double> progress);

        Task LoadSubtitleFile(string path);
    }
}
