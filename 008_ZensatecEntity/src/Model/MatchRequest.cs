/*
 * File match request that is checked by hand in IsValidate rather than through attributes.
 */
using System.Text.RegularExpressions;

namespace Zensatec.Entity.Model;

public class MatchRequest
{
    static readonly Regex _hashRegex = new Regex("^[0-9a-zA-Z]+$");
    public string fileName { get; set; }
    public string fileHash { get; set; }
    public long fileSize { get; set; }
    public int videoDuration { get; set; }
    public MatchMode matchMode { get; set; }

    public bool IsValidate()
    {
        // The hash must be 32 or 45 letters or digits, while size and duration may be 0. The regex
        // runs only when these checks pass, so it never receives a null hash.
        bool result = !string.IsNullOrWhiteSpace(fileName) &&
                      fileSize >= 0 &&
                      videoDuration >= 0 &&
                      !string.IsNullOrWhiteSpace(fileHash) &&
                      fileHash.Length is 32 or 45;

        return result && _hashRegex.IsMatch(fileHash);
    }
}
