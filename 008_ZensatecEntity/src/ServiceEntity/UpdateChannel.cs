/*
 * Two update tracks, stable and beta, stored as zero and one.
 */
namespace Zensatec.Entity.ServiceEntity
{
    public enum UpdateChannel
    {
        Stable = 0,
        Beta = 1,
    }
}
