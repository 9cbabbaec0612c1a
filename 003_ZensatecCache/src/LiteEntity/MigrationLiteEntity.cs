/*
 * Records a named, versioned migration with a finished flag and its creation and update times;
 * unlike the other entities, it declares no collection name constant.
 */
using LiteDB;
using System;

namespace Zensatec.Cache.LiteEntity
{
    public class MigrationLiteEntity
    {
        public ObjectId Id { get; set; }

        public string Name { get; set; }

        public int Version { get; set; }

        public bool IsFinished { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime UpdateTime { get; set; }
    }
}
