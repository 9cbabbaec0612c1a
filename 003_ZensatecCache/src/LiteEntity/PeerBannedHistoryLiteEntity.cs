/*
 * Logs one peer ban as a LiteDB document: the reason, the peer id, IP and URI, the task name, and
 * the time of the ban.
 */
using LiteDB;
using System;

namespace Zensatec.Cache.LiteEntity
{
    public class PeerBannedHistoryLiteEntity
    {
        public const string CollectionName = "peerbannedhistory";

        public ObjectId Id { get; set; }

        public string Reason { get; set; }

        public string PeerId { get; set; }

        public string Ip { get; set; }

        public string Uri { get; set; }

        public string TaskName { get; set; }

        public DateTime BanTime { get; set; }
    }
}
