/*
 * Declares a lookup that maps a name string to a title string.
 */
namespace TitleProviders
{
    internal interface ITitleProvider
    {
        string GetTitle(string name);
    }
}
