/*
 * Contract for per-video playback preferences keyed by file path. Find, Create, Save and
 * DeleteByFilePath handle whole entities. The Set, Add and Remove helpers change one setting for a
 * path: subtitle, audio track, external files, local comment files or opening time ranges.
 */
using Zensatec.Cache.LiteEntity;
using System.Collections.Generic;

namespace Zensatec.Cache.Accessor
{
	public interface IVideoPreferenceCacheAccessor
	{
		VideoPreferenceLiteEntity FindByFilePath(string filePath);
		VideoPreferenceLiteEntity Create(string filePath);
		void Save(VideoPreferenceLiteEntity entity);
		bool DeleteByFilePath(string filePath);

		void SetExternalAudioFile(string filePath, string externalAudioFile);
		void SetExternalSubtitleFile(string filePath, string externalSubtitleFile);
		void AddLocalCommentFile(string filePath, string localCommentFile);
		void RemoveLocalCommentFile(string filePath, string localCommentFile);
		void SetSubtitleName(string filePath, string subtitleName);
		void SetAudioTrackName(string filePath, string audioTrackName);
		void SetOpeningTimeRanges(string filePath, TimeRange[] timeRanges);
		List<TimeRange> GetOpeningTimeRanges(string filePath);
	}
}
