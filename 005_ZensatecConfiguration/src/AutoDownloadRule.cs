/*
 * Describes one automatic-download rule and supplies a shared comparer. The comparer treats two
 * rules as the same when their keyword, subgroup, type and folder match, and ignores every other
 * property, such as Id, MaxCount or IsEnabled. Callers can pass AutoDownloadRuleComparer to any
 * collection or LINQ method that takes an IEqualityComparer to find duplicate rules.
 */
using System;
using System.Collections.Generic;

namespace Zensatec.Configuration
{
    public class AutoDownloadRule
    {
        public static IEqualityComparer<AutoDownloadRule> AutoDownloadRuleComparer { get; } = new AutoDownloadRuleEqualityComparer();

        public string Id { get; set; }
        public string Description { get; set; }
        public string Keyword { get; set; }

        public bool IsEnabled { get; set; } = true;
        public int MaxCount { get; set; } = 10;
        public bool AutoStart { get; set; } = true;
        public bool ChooseNewerIfDuplicate { get; set; } = true;

        public int? SubgroupId { get; set; }
        public int? TypeId { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime LastDownloadTime { get; set; }
        public DateTime? StartTime { get; set; }

        public string SubgroupName { get; set; }
        public string TypeName { get; set; }

        public string Folder { get; set; }

        public int LimitFileSize { get; set; }

        public long Version { get; set; }

        public bool IsShared { get; set; }

        private sealed class AutoDownloadRuleEqualityComparer : IEqualityComparer<AutoDownloadRule>
        {
            public bool Equals(AutoDownloadRule x, AutoDownloadRule y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (x == null) return false;
                if (y == null) return false;
                // The exact runtime types must match, so an instance of a subclass never equals a
                // plain AutoDownloadRule with the same field values.
                if (x.GetType() != y.GetType()) return false;
                // Keyword and Folder are compared with the current culture, ignoring case. A rule
                // with Keyword abc and Folder D equals one with ABC and d when SubgroupId and
                // TypeId also match, and two null ids count as a match.
                return string.Equals(x.Keyword, y.Keyword, StringComparison.CurrentCultureIgnoreCase) && x.SubgroupId == y.SubgroupId && x.TypeId == y.TypeId && string.Equals(x.Folder, y.Folder, StringComparison.CurrentCultureIgnoreCase);
            }

            public int GetHashCode(AutoDownloadRule obj)
            {
                unchecked
                {
                    // Hashes the same four fields that Equals compares, with the same
                    // case-insensitive culture comparer, so equal rules get equal hashes. A null
                    // Keyword, Folder or id adds 0, and unchecked lets the multiply by 397 wrap on
                    // overflow.
                    var hashCode = (obj.Keyword != null ? StringComparer.CurrentCultureIgnoreCase.GetHashCode(obj.Keyword) : 0);
                    hashCode = (hashCode * 397) ^ obj.SubgroupId.GetHashCode();
                    hashCode = (hashCode * 397) ^ obj.TypeId.GetHashCode();
                    hashCode = (hashCode * 397) ^ (obj.Folder != null
                                   ? StringComparer.CurrentCultureIgnoreCase.GetHashCode(obj.Folder)
                                   : 0);
                    return hashCode;
                }
            }
        }
    }
}
