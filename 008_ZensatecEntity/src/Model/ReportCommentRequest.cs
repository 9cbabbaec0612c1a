using System.ComponentModel.DataAnnotations;

namespace Zensatec.Entity.Model;

public class ReportCommentRequest
{
    /// <summary>
    /// 剧集Id（必须大于10000）
    /// </summary>
    [Range(10001, long.MaxValue)]
    public long episodeId { get; set; }
    /// <summary>
    /// 弹幕Id
    /// </summary>
    [Range(1, long.MaxValue)]
    public long cid{ get; set; }
    /// <summary>
    /// 是否为第三方的弹幕库
    /// </summary>
    public bool isExternalCid { get; set; }
    /// <summary>
    ///弹幕时间（单位为秒)
    /// </summary>
    [Range(0, 18000)]
    public float time { get; set; }
    /// <summary>
    /// 弹幕来源
    /// </summary>
    [MaxLength(200)]
    public string source { get; set; }
    /// <summary>
    /// 弹幕发送者的原始用户Id
    /// </summary>
    [MaxLength(50)]
    public string originalUserId{ get; set; }
    /// <summary>
    /// 弹幕文本
    /// </summary>
    [Required]
    [MaxLength(200)]
    public string message { get; set; }
    /// <summary>
    /// 举报理由Id
    /// </summary>
    [Range(0, 50)]
    public int reasonId { get; set; }
    /// <summary>
    /// 原因描述
    /// </summary>
    [MaxLength(200)]
    public string reason { get; set; }
}
