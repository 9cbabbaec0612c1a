/*
 * Keeps playback-preference records per video path in the LiteDB collection "videopreferences".
 * Each setter reads, modifies and writes: it finds the record or builds an unsaved one with
 * Create, changes one field, then upserts it with Save. Blank paths make setters return without
 * effect and readers return null, false or an empty list.
 */
using Zensatec.Cache.LiteEntity;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zensatec.Cache.Accessor.Implementation
{
	public class VideoPreferenceCacheAccessor : IVideoPreferenceCacheAccessor
	{
		public VideoPreferenceLiteEntity FindByFilePath(string filePath)
		{
			if (string.IsNullOrWhiteSpace(filePath))
			{
				return null;
			}

			return LiteDb.Default.Run(db =>
			{
				var col = db.GetCollection<VideoPreferenceLiteEntity>("videopreferences");
				col.EnsureIndex(x => x.FilePath);
				// FirstOrDefault gives null when no record has this path; if several share it,
				// only the first is used.
				return col.Find(x => x.FilePath == filePath).FirstOrDefault();
			});
		}

		/// <summary>
		/// 创建一个新的播放偏好设置实体，但不保存到数据库
		/// </summary>
		public VideoPreferenceLiteEntity Create(string filePath)
		{
			if (string.IsNullOrWhiteSpace(filePath))
			{
				throw new ArgumentNullException(nameof(filePath));
			}

			// A fresh ObjectId makes Save insert this entity as a new document.
			return new VideoPreferenceLiteEntity
			{
				Id = ObjectId.NewObjectId(),
				FilePath = filePath
			};
		}

		public void Save(VideoPreferenceLiteEntity entity)
		{
			LiteDb.Default.Run(db =>
			{
				var col = db.GetCollection<VideoPreferenceLiteEntity>("videopreferences");
				col.EnsureIndex(x => x.FilePath);
				// Upsert matches on Id, not FilePath, so saving a Create result for a path that
				// already has a record adds a second one. The setters try FindByFilePath first for
				// that reason.
				col.Upsert(entity);
			});
		}

		public bool DeleteByFilePath(string filePath)
		{
			if (string.IsNullOrWhiteSpace(filePath))
			{
				return false;
			}

			return LiteDb.Default.Run(db =>
			{
				var col = db.GetCollection<VideoPreferenceLiteEntity>("videopreferences");
				col.EnsureIndex(x => x.FilePath);
				return col.DeleteMany(x => x.FilePath == filePath) > 0;
			});
		}

		public void SetSubtitleName(string filePath, string subtitleName)
		{
			if (string.IsNullOrWhiteSpace(filePath))
			{
				return;
			}

			// For example, on a path with no record this saves a new record holding only the path
			// and the subtitle name.
			var entity = FindByFilePath(filePath) ?? Create(filePath);
			entity.SubtitleName = subtitleName;
			Save(entity);
		}

		public void SetAudioTrackName(string filePath, string audioTrackName)
		{
			if (string.IsNullOrWhiteSpace(filePath))
			{
				return;
			}

			var entity = FindByFilePath(filePath) ?? Create(filePath);
			entity.AudioTrackName = audioTrackName;
			Save(entity);
		}

		public void SetExternalAudioFile(string filePath, string externalAudioFile)
		{
			if (string.IsNullOrWhiteSpace(filePath))
			{
				return;
			}

			var entity = FindByFilePath(filePath) ?? Create(filePath);
			entity.ExternalAudioFile = externalAudioFile;
			Save(entity);
		}

		public void SetExternalSubtitleFile(string filePath, string externalSubtitleFile)
		{
			if (string.IsNullOrWhiteSpace(filePath))
			{
				return;
			}

			var entity = FindByFilePath(filePath) ?? Create(filePath);
			entity.ExternalSubtitleFile = externalSubtitleFile;
			Save(entity);
		}

		public void AddLocalCommentFile(string filePath, string localCommentFile)
		{
			if (string.IsNullOrWhiteSpace(filePath))
			{
				return;
			}

			var entity = FindByFilePath(filePath) ?? Create(filePath);
			// A found or newly created record may have no list yet, so one is created before the
			// duplicate check.
			entity.LocalCommentFiles = entity.LocalCommentFiles ?? new List<string>();
			// The check ignores case under the current culture, so "A.xml" is not added when
			// "a.xml" is present; Save runs either way.
			if (!entity.LocalCommentFiles.Contains(localCommentFile, StringComparer.CurrentCultureIgnoreCase))
			{
				entity.LocalCommentFiles.Add(localCommentFile);
			}
			Save(entity);
		}

		public void RemoveLocalCommentFile(string filePath, string localCommentFile)
		{
			if (string.IsNullOrWhiteSpace(filePath))
			{
				return;
			}

			var entity = FindByFilePath(filePath);
			// No record is created here, and Save runs only when the file is listed, so a missing
			// entry leaves the database untouched.
			if (entity?.LocalCommentFiles?.Contains(localCommentFile, StringComparer.CurrentCultureIgnoreCase) == true)
			{
				entity.LocalCommentFiles.Remove(localCommentFile);
				Save(entity);
			}
		}

		public void SetOpeningTimeRanges(string filePath, TimeRange[] timeRanges)
		{
			if (string.IsNullOrWhiteSpace(filePath))
			{
				return;
			}

			var entity = FindByFilePath(filePath) ?? Create(filePath);
			// A null array replaces the stored ranges with an empty list.
			entity.OpeningTimes = timeRanges?.ToList() ?? new List<TimeRange>();
			Save(entity);
		}

		public List<TimeRange> GetOpeningTimeRanges(string filePath)
		{
			if (string.IsNullOrWhiteSpace(filePath))
			{
				return new List<TimeRange>();
			}

			var entity = FindByFilePath(filePath);
			// Callers always get a list; changes to it are not stored unless passed back through
			// SetOpeningTimeRanges.
			return entity?.OpeningTimes ?? new List<TimeRange>();
		}
	}
}
