/*
 * Three match modes. Normal has the value zero, so it is the default.
 */
namespace Zensatec.ClientModel
{
    public enum MatchType
    {
        Normal,
        MatchDirectly,
        MatchNone
    }
}
