using System.Runtime.CompilerServices;
using Zensatec.ClientModel.Cache;
using PeldeRen.Client.Pages.Library;

namespace LibraryViewModels
{
    /// <summary>
    /// Sort keys and group setters of the library lists. Files are listed in path order, so the
    /// episodes of a folder follow their file names.
    /// </summary>
    internal sealed class GroupingSelectors
    {
        public static readonly GroupingSelectors Instance = new GroupingSelectors();

        public string GetSortValue(VideoFile videoFile) => videoFile.Path;

        private static readonly ConditionalWeakTable<VideoFile, string> sortStrings = new ConditionalWeakTable<VideoFile, string>();

        /// <summary>
        /// The sort string the library view model builds for a file; the path until it has one.
        /// </summary>
        public string GetSortString(VideoFile videoFile) => sortStrings.TryGetValue(videoFile, out var text) ? text : videoFile.Path;

        public static void SetSortString(VideoFile videoFile, string text)
        {
            sortStrings.Remove(videoFile);
            sortStrings.Add(videoFile, text);
        }

        public string GetSortKey(VideoFile videoFile) => videoFile.Path;

        public string GetSortLabel(VideoFile videoFile) => videoFile.Path;

        public string GetSortText(VideoFile videoFile) => videoFile.Path;

        public string GetSortOrder(VideoFile videoFile) => videoFile.Path;

        public string GetFilePath(VideoFile videoFile) => videoFile.Path;

        public string GetFileKey(VideoFile videoFile) => videoFile.Path;

        public string GetAnimeTitle(VideoFile videoFile) => videoFile.AnimeTitle;

        public string GetAnimeName(VideoFile videoFile) => videoFile.AnimeTitle;

        public string GetFileLocation(VideoFile videoFile) => System.IO.Path.GetDirectoryName(videoFile.Path);

        public static int ReadAnimeId(VideoFile videoFile) => videoFile.AnimeId;

        public static string ReadAnimeTitle(VideoFile videoFile) => videoFile.AnimeTitle;

        public static void SetGroupTitle(GroupingItem groupingItem, string title) => groupingItem.Title = title;

        public static void SetGroupType(GroupingItem groupingItem, GroupingType type) => groupingItem.Type = type;

        public static void SetGroupId(GroupingItem groupingItem, int id) => groupingItem.Id = id;
    }
}
