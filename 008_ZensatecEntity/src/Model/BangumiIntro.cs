namespace Zensatec.Entity.Model;

public class BangumiIntro
{
    /// <summary>
    /// 作品Id
    /// </summary>
    public int animeId { get; set; }

    /// <summary>
    /// A string id kept separate from the integer animeId.
    /// </summary>
    public string bangumiId { get; set; }

    /// <summary>
    /// 作品标题
    /// </summary>
    public string animeTitle { get; set; }

    /// <summary>
    /// 作品封面
    /// </summary>
    public string imageUrl { get; set; }

    /// <summary>
    /// 搜索简短关键词
    /// </summary>
    public string searchKeyword { get; set; }

    /// <summary>
    /// 是否播出中
    /// </summary>
    public bool isOnAir { get; set; }

    /// <summary>
    /// 播出星期
    /// </summary>
    public int airDay { get; set; }

    /// <summary>
    /// 用户是否追番
    /// </summary>
    public bool isFavorited { get; set; }
    
    /// <summary>
    /// 评分
    /// </summary>
    public decimal rating { get; set; }
}
