/*
 * Video summary request carrying the file name, hash, titles and timed transcription lines. Only
 * fileHash is constrained, to at most 32 characters, and a null hash passes that check.
 */
using System.ComponentModel.DataAnnotations;

namespace Zensatec.Entity.Model;

public class SummaryVideoRequest
{
    /// <summary>
    /// 建议传入文件完整路径
    /// </summary>
    public string fileName { get; set; }

    [MaxLength(32)]
    public string fileHash { get; set; }

    /// <summary>
    /// 视频标题（一般指剧集名称）
    /// </summary>
    public string videoTitle { get; set; }

    /// <summary>
    /// 视频子标题（一般指集数标题）
    /// </summary>
    public string videoSubtitle { get; set; }
    
    public Transcription[] transcriptions { get; set; }
}

public class Transcription
{
    public string start { get; set; }
    public string content { get; set; }
}
