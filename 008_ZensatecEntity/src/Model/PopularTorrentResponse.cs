/*
 * Response listing torrents, each given by name, magnet string and an integer hot value.
 */
namespace Zensatec.Entity.Model;

/// <summary>
/// 当前热门种子
/// </summary>
public class PopularTorrentResponse : ResponseBase
{
    public PopularTorrentItem[] torrents { get; set; }
}

public class PopularTorrentItem
{
    public string name { get; set; }
    public string magnet { get; set; }
    public int hot { get; set; }
}
