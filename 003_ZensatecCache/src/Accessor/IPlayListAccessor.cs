/*
 * Contract for play lists identified by Guid, each holding file paths addressed by index, with one
 * list markable as default. Files are added and removed in batches. Order changes either by
 * swapping two indexes or through SwapItems with a set of selected files and a target file.
 */
using System;
using System.Collections.Generic;
using Zensatec.Cache.LiteEntity;

namespace Zensatec.Cache.Accessor.Implementation
{
    public interface IPlayListAccessor
    {
        Guid GetDefaultPlayListId();
        List<string> ReadPlayList(Guid playListId);
        void AddFilesToPlayList(Guid playListId, IEnumerable<string> filePathList);
        void SetPlayListAsDefault(Guid playListId);
        void RemoveFilesFromPlayList(Guid playListId, IEnumerable<string> filePathList);
        void ClearPlayList(Guid playListId);
        bool DeletePlayList(Guid playListId);
        List<PlayListLiteEntity> GetAllPlayList();
        PlayListLiteEntity CreateNewPlayList();
        void RenamePlayList(Guid playListId, string name);
        void SwapIndexes(Guid playListId, int index1, int index2);
        void SwapItems(Guid playlistId, string[] selectedFiles, string targetFile);
    }
}
