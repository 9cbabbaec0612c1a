/*
 * Two update channels, and Stable is the enum's default value because it is implicitly 0.
 */
namespace Zensatec.Entity.Model
{
    public enum ProductUpdateChannel
    {
        Stable,

        Beta,
    }
}
