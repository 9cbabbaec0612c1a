/*
 * Three favorite states, numbered 0, 1 and 2 by their order of declaration.
 */
namespace Zensatec.Entity.Model
{
    public enum FavoriteStatus
    {
        favorited,

        finished,

        abandoned,
    }
}
