/*
 * Maps a day of the week to a Chinese label for that weekday in the previous week, for one-way WPF
 * bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PeldeRen.Client.Pages.Converter
{
    internal class DayOfWeekToTextConverter : IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // The as-cast to a nullable works on a boxed DayOfWeek, so null or any other type
            // yields an empty string.
            var nullable = value as DayOfWeek?;
            if (nullable == null)
            {
                return string.Empty;
            }
            var local = nullable.Value;
            switch (local)
            {
                case DayOfWeek.Sunday:
                    return "上周日";

                case DayOfWeek.Monday:
                    return "上周一";

                case DayOfWeek.Tuesday:
                    return "上周二";

                case DayOfWeek.Wednesday:
                    return "上周三";

                case DayOfWeek.Thursday:
                    return "上周四";

                case DayOfWeek.Friday:
                    return "上周五";

                case DayOfWeek.Saturday:
                    return "上周六";
            }
            // Reached only for integers cast to DayOfWeek that fall outside Sunday through
            // Saturday.
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Conversion back is unsupported, so bindings that use this converter must be one-way.
        /// </summary>
        public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
