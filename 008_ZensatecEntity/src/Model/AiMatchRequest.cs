/*
 * Request types for asking which of several candidate episode matches fits one file. When the
 * object is validated, DataAnnotations attributes bound each string's length and the number of
 * candidates.
 */
using System.ComponentModel.DataAnnotations;

namespace Zensatec.Entity.Model;

/// <summary>
/// MinLength(1) and MaxLength(30) allow 1 to 30 candidates. A null matches array still passes
/// validation, because neither attribute rejects null and the property is not Required.
/// </summary>
public class AiMatchSuggestionRequest
{
    /// <summary>
    /// 文件名
    /// </summary>
    [Required]
    [StringLength(255, MinimumLength = 1)]
    public string fileName { get; set; }

    /// <summary>
    /// 文件路径
    /// </summary>
    [Required]
    [StringLength(1024, MinimumLength = 1)]
    public string filePath { get; set; }

    /// <summary>
    /// 候选匹配结果
    /// </summary>
    [MaxLength(30)]
    [MinLength(1)]
    public AiMatchRequestItem[] matches { get; set; }
}

public class AiMatchRequestItem
{
    public long episodeId { get; set; }
    /// <summary>
    /// 剧集标题
    /// </summary>
    [Required]
    [StringLength(100, MinimumLength = 1)]
    public string animeTitle { get; set; }

    /// <summary>
    /// 集标题
    /// </summary>
    [Required]
    [StringLength(100, MinimumLength = 1)]
    public string episodeTitle { get; set; }

    /// <summary>
    /// 剧集类型
    /// </summary>
    [Required]
    [StringLength(50, MinimumLength = 1)]
    public string type { get; set; }

    /// <summary>
    /// 剧集类型描述
    /// </summary>
    [Required]
    [StringLength(50, MinimumLength = 1)]
    public string typeDescription { get; set; }
}
