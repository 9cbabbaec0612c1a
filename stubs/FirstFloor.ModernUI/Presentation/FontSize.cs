// Stand-in for FirstFloor.ModernUI.Presentation.FontSize; the settings store the number, so the order stays.
namespace FirstFloor.ModernUI.Presentation
{
    public enum FontSize
    {
        Large,
        Small
    }
}
