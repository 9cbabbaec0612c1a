/*
 * Comment record holding a long cid and two plain string properties, p and m.
 */
using Newtonsoft.Json;

namespace Zensatec.Entity.Model;

public class CommentData
{
    public long cid { get; set; }

    /// <summary>
    /// 格式：时间,模式,颜色,用户编号
    /// </summary>
    public string p { get; set; }
    public string m { get; set; }
}
