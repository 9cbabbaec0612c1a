/*
 * Enumerates item kinds; Comment, valued zero, is the only member.
 */
namespace ItemKinds
{
    internal enum ItemKind
    {
        Comment = 0
    }
}
