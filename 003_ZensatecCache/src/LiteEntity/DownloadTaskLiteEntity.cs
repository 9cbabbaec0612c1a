/*
 * Describes a download task as a LiteDB document whose id is a string set by the caller, with a
 * state code, progress and byte counters, timestamps, acceleration and delete flags, and an
 * embedded list of files.
 */
using LiteDB;
using System;
using System.Collections.Generic;

namespace Zensatec.Cache.LiteEntity
{
    public class DownloadTaskLiteEntity
    {
        public const string CollectionName = "downloadtasks";

        /// <summary>
        /// [BsonId] makes this string the document _id. LiteDB does not generate string ids, so Id
        /// must be set and unique before insert.
        /// </summary>
        [BsonId]
        public string Id { get; set; }

        public string Title { get; set; }

        public int State { get; set; }

        public double Progress { get; set; }

        public long TotalBytes { get; set; }

        public long DownloadedBytes { get; set; }

        public string SavePath { get; set; }

        public string Ignore { get; set; }

        public DateTime? CreatedTime { get; set; }

        public DateTime? FirstFinishTime { get; set; }

        public DateTime? UpdatedTime { get; set; }

        public bool EnableAcceleration { get; set; }

        public bool EnteredAcceleration { get; set; }

        public bool IsDeleted { get; set; }

        public List<DownloadTaskFileLiteEntity> Files { get; set; }
    }
}
