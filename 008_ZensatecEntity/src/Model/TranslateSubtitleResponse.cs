/*
 * Translation response holding a string-to-string dictionary, a language string, and the integers
 * usage and countRemain.
 */
using System.Collections.Generic;

namespace Zensatec.Entity.Model;

public class TranslateSubtitleResponse : ResponseBase
{
    public Dictionary<string, string> translation { get; set; }
    public string language { get; set; }
    public int usage { get; set; }
    public int countRemain { get; set; }
}
