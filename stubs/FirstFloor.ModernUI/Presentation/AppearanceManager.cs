// Stand-in for FirstFloor.ModernUI.Presentation.AppearanceManager (modified ModernUI): writes accent, theme
// brushes, font size and font family into the application resources that the window styles read.
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace FirstFloor.ModernUI.Presentation
{
    public class AppearanceManager : NotifyPropertyChanged
    {
        public static AppearanceManager Current { get; } = new AppearanceManager();

        FontSize fontSize;

        AppearanceManager()
        {
            LightThemeCommand = new RelayCommand(_ => ApplyTheme(ThemeMode.Light));
            DarkThemeCommand = new RelayCommand(_ => ApplyTheme(ThemeMode.Dark));
        }

        public ICommand LightThemeCommand { get; }

        public ICommand DarkThemeCommand { get; }

        public Color AccentColor
        {
            get => Application.Current.Resources["AccentColor"] is Color color ? color : SystemColors.HighlightColor;
            set
            {
                Application.Current.Resources["AccentColor"] = value;
                Application.Current.Resources["Accent"] = new SolidColorBrush(value);
                OnPropertyChanged();
            }
        }

        public FontSize FontSize
        {
            get => fontSize;
            set
            {
                fontSize = value;
                Application.Current.Resources["DefaultFontSize"] = value == FontSize.Large ? 13D : 11D;
                OnPropertyChanged();
            }
        }

        public FontFamily DefaultFontFamily
        {
            set => Application.Current.Resources["DefaultFontFamily"] = value;
        }

        public ThemeMode PreferredThemeMode
        {
            set => ApplyTheme(value);
        }

        void ApplyTheme(ThemeMode mode)
        {
            var dark = mode == ThemeMode.Dark;
            Application.Current.Resources["WindowBackground"] = new SolidColorBrush(dark ? Color.FromRgb(0x25, 0x25, 0x26) : Colors.White);
            Application.Current.Resources["WindowText"] = new SolidColorBrush(dark ? Color.FromRgb(0xD1, 0xD1, 0xD1) : Color.FromRgb(0x33, 0x33, 0x33));
        }
    }
}
