/*
 * Turns a favorite flag into a brush for a binding: true gives red, false gives gray, and any
 * non-bool value, null included, gives gray as well.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;

namespace PeldeRen.Client.Pages.Homepage
{
    public partial class FavoriteToColorConverter : IValueConverter
    {
        public FavoriteToColorConverter()
        {
        }

        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                // A new brush is created on each call.
                return new SolidColorBrush((bool)value ? Colors.Red : Colors.Gray);
            }
            return new SolidColorBrush(Colors.Gray);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings can use this converter, since converting back throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
