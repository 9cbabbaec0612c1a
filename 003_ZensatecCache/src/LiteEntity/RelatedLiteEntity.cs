/*
 * Links a file name to a list of related URLs, each with a shift value, held as embedded
 * FileRelatedLiteEntity items inside one LiteDB document; IsEdited is a single flag for the whole
 * list.
 */
using LiteDB;
using System.Collections.Generic;

namespace Zensatec.Cache.LiteEntity
{
    public class RelatedLiteEntity
    {
        public const string CollectionName = "relateds";

        public ObjectId Id { get; set; }

        public string FileName { get; set; }

        public bool IsEdited { get; set; }

        public List<FileRelatedLiteEntity> Related { get; set; }
    }

    public class FileRelatedLiteEntity
    {
        public string Url { get; set; }

        public double Shift { get; set; }
    }
}
