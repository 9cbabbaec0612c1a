/*
 * Reduces any value's string form to a non-negative integer hash for use in bindings, treating
 * null as an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PeldeRen.Client.Pages.Converter
{
    internal class StringHashCodeConverter : IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            var str = value?.ToString() ?? string.Empty;
            return Math.Abs(str.GetHashCode());
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
