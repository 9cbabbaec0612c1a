/*
 * Lists five filter kinds: text, regex text, user, color and mode.
 */
namespace PeldeRen.Client.Model.Implementation
{
    public enum FilterMode
    {
        Text,
        RegexText,
        User,
        Color,
        Mode
    }
}
