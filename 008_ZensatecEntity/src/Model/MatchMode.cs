/*
 * Three matching modes, numbered 0 to 2 by their order of declaration.
 */
namespace Zensatec.Entity.Model
{
    public enum MatchMode
    {
        hashAndFileName,

        fileNameOnly,

        hashOnly,
    }
}
