/*
 * Turns a boolean binding value into a WPF font weight so that true renders bold and everything
 * else renders normal, and reads a weight back as a boolean.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PeldeRen.Client.Pages.Converter
{
    public class BooleanToFontBoldConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
                if (value is bool)
                {
                    if ((bool) value)
                        return FontWeights.Bold;
                }
                else
                {
                    return FontWeights.Normal;
                }
            else
            {
                return FontWeights.Normal;
            }

            // Reached only when the value is a bool that is false, because every other branch has
            // already returned.
            return FontWeights.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || !(value is FontWeight))
                return false;

            // Any weight other than Normal reads back as true, so SemiBold or Black also give
            // true.
            return (FontWeight) value != FontWeights.Normal;
        }
    }
}
