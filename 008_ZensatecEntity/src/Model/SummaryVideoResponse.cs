/*
 * Summary response with an id, a topic list, summary text, and the integers usage and countRemain.
 */
namespace Zensatec.Entity.Model;

public class SummaryVideoResponse: ResponseBase
{
    public int summaryId { get; set; }
    public SummaryVideoTopic[] topics { get; set; }
    public string summary { get; set; }
    public int usage { get; set; }
    public int countRemain { get; set; }
}
