/*
 * Declares one read-only Brush that an implementer supplies as a background.
 */
namespace BrushProviders
{
    using System.Windows.Media;

    internal interface IBackgroundProvider
    {
        Brush BackgroundBrush { get; }
    }
}
