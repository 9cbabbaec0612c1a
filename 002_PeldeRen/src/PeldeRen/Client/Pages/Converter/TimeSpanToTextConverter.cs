/*
 * Formats a TimeSpan as a clock-style duration, or as "00:00" for any other value.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PeldeRen.Client.Pages.Converter
{
    internal class TimeSpanToTextConverter : IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is TimeSpan)
            {
                var val = (TimeSpan)value;
                // The Hours component picks the format: 1h 5m 3s gives "1:05:03", while 4m 7s
                // gives "04:07".
                return val.ToString(val.Hours >= 1 ? @"h\:mm\:ss" : @"mm\:ss");
            }
            return "00:00";
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
