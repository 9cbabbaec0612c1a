/*
 * Shows a byte count as text, dividing by 1024 until the value is below 1024 or the unit reaches
 * TB. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PeldeRen.Client.Pages.Converter
{
    internal class SizeToTextConverter : IValueConverter
    {
        private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is a byte count; e.g. 1572864 gives "1.50 MB".
            double size = System.Convert.ToDouble(value ?? 0L, culture);
            var unit = 0;
            // The largest unit is TB, so a larger count stays in it: 2^50 bytes gives "1024.00
            // TB".
            while (size >= 1024 && unit < Units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            // Bytes show no decimals, so 500 gives "500 B" and null gives "0 B". Larger units keep
            // two.
            return size.ToString(unit == 0 ? "0" : "0.00", culture) + " " + Units[unit];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing leaves the source value unchanged when the target is edited.
            return Binding.DoNothing;
        }
    }
}
