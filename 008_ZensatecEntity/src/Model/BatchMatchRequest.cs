/*
 * Batch request wrapping several MatchRequest entries, each of which can be checked with its own
 * IsValidate.
 */
namespace Zensatec.Entity.Model;

public class BatchMatchRequest
{
    public MatchRequest[] requests { get; set; }
}
