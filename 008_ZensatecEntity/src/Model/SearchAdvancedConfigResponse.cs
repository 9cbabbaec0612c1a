/*
 * Advanced search options as lists for types, tags and sorts, each an int key with a string value,
 * plus the searchable year range.
 */
namespace Zensatec.Entity.Model;

public class SearchAdvancedConfigResponse : ResponseBase
{
    public ConfigKey[] types { get; set; }
    public ConfigKey[] tags { get; set; }
    public ConfigKey[] sorts { get; set; }

    /// <summary>
    /// 可搜索最小年份
    /// </summary>
    public int minYear { get; set; }

    /// <summary>
    /// 可搜索最大年份
    /// </summary>
    public int maxYear { get; set; }
}

public class ConfigKey
{
    public int key { get; set; }
    public string value { get; set; }
}
