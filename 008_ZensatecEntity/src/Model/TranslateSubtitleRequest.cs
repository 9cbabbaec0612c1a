/*
 * Translation request sending subtitle texts with source and target languages, a file name and an
 * integer service id.
 */
namespace Zensatec.Entity.Model;

public class TranslateSubtitleRequest
{
    public string[] texts { get; set; }
    public string fromLanguage { get; set; }
    public string toLanguage { get; set; }
    public string fileName { get; set; }
    public int service { get; set; }
}
