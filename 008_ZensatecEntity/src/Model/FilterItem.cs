/*
 * Filter text with a regex flag, stored by XmlSerializer as an attribute and element text. The
 * comparer counts two filters as equal only when the text matches case-sensitively and the flags
 * agree.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Zensatec.Entity.Model;

public class FilterItem
{
    [XmlAttribute]
    public bool IsRegex { get; set; }
    [XmlText]
    public string FilterString { get; set; }
}

public class FilterItemComparer : IEqualityComparer<FilterItem>
{
    public bool Equals(FilterItem x, FilterItem y)
    {
        return x.FilterString.Equals(y.FilterString) && x.IsRegex == y.IsRegex;
    }

    public int GetHashCode(FilterItem obj)
    {
        return obj.FilterString.GetHashCode() ^ obj.IsRegex.GetHashCode();
    }
}
