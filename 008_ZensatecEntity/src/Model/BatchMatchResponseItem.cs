/*
 * Per-file outcome keyed by fileHash, with a success flag and a MatchResultV2.
 */
namespace Zensatec.Entity.Model;

public class BatchMatchResponseItem
{
    public bool success { get; set; }
    public string fileHash { get; set; }
    public MatchResultV2 matchResult { get; set; }
}
