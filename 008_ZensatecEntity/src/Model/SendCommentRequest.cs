namespace Zensatec.Entity.Model;

public class SendCommentRequest
{
    /// <summary>
    /// 弹幕时间（单位为秒)
    /// </summary>
    public double time{ get; set; }
    /// <summary>
    /// 模式（1：普通滚动；4：底部；5：顶部)
    /// </summary>
    public int mode{ get; set; }
    /// <summary>
    /// 颜色
    /// </summary>
    public int color{ get; set; }
    public string comment { get; set; }
}
