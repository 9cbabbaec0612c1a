/*
 * Summary topic with its order number, title and parts, each part a start string plus content
 * text.
 */
namespace Zensatec.Entity.Model;

public class SummaryVideoTopic
{
    public int order { get; set; }
    public string title { get; set; }
    public SummaryVideoTopicPart[] parts { get; set; }
}

public class SummaryVideoTopicPart
{
    public string start { get; set; }
    public string content { get; set; }
}
