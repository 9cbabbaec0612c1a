/*
 * Shows a duration given in whole seconds as a clock-style string, adding the hour field only when
 * it is nonzero.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PeldeRen.Client.Pages.Converter
{
    internal class DurationToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var v = (value as int?).GetValueOrDefault();
            var time = TimeSpan.FromSeconds(v);
            // Hours is the hour component: 3725 seconds gives "01:02:05" while 125 gives "02:05".
            // Null or non-int input shows "00:00".
            if (time.Hours > 0)
                return time.ToString(@"hh\:mm\:ss");
            return time.ToString(@"mm\:ss");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
