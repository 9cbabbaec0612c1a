// Stand-in for FirstFloor.ModernUI.Presentation.ThemeMode (modified ModernUI).
namespace FirstFloor.ModernUI.Presentation
{
    public enum ThemeMode
    {
        Light,
        Dark
    }
}
