/*
 * Filter items count as equal when their text and regex flag both match; the hash XORs those same
 * two values to stay consistent.
 */
using System.Collections.Generic;

namespace FilterComparison
{
    class FilterItemComparer : IEqualityComparer<Zensatec.Entity.FilterItem>
    {
        public bool Equals(Zensatec.Entity.FilterItem a, Zensatec.Entity.FilterItem b)
        {
            return (a.FilterString == b.FilterString && a.IsRegex == b.IsRegex);
        }

        public int GetHashCode(Zensatec.Entity.FilterItem a)
        {
            return (a.FilterString.GetHashCode() ^ a.IsRegex.GetHashCode());
        }
    }
}
