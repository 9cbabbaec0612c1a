/*
 * Selects which inputs a forced match uses. All has the value zero, so it is the default.
 */
namespace Zensatec.ClientModel
{
    public enum ServiceForceMatchMode
    {
        All,
        OnlyFileName,
        OnlyHash,
    }
}
