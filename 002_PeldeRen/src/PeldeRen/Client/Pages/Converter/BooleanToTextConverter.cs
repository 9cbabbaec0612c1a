/*
 * Picks one of two texts packed into the converter parameter as "trueText|falseText", based on a
 * boolean value.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PeldeRen.Client.Pages.Converter
{
    internal class BooleanToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-bool values count as false. The parameter must be non-null and contain a
            // '|', so "On|Off" gives "Off" for null.
            if (value as bool? ?? false)
                return parameter.ToString().Split('|')[0];
            return parameter.ToString().Split('|')[1];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
