/*
 * Match response where isMatched is true only when exactly one result exists; null or several
 * results give false.
 */
namespace Zensatec.Entity.Model;

public class MatchResponseV2 : ResponseBase
{
    public bool isMatched => matches?.Length == 1;
    public MatchResultV2[] matches { get; set; }

}
