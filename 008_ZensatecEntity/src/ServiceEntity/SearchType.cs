/*
 * Two search categories, stored as the integers zero and one.
 */
namespace Zensatec.Entity.ServiceEntity
{
    public enum SearchType
    {
        TVAnime = 0,
        Other = 1,
    }
}
