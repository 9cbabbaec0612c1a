/*
 * Turns a date, given as a DateTime or as parseable text, into a relative label. Today, yesterday
 * and tomorrow get a word plus the short time; other days get the short date or a caller-supplied
 * format. The binding parameter serves both as the fallback text for unsupported value types and
 * as that custom format string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PeldeRen.Client.Pages.Converter
{
    public class DateTimeTextToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime? dt;

            const string dfTime = @"t";

            if (value is string)
            {
                DateTime dt2;
                // Parsing uses the thread's current culture, not the culture argument. Text that
                // fails to parse becomes MinValue and so gets the infinity label below.
                dt = DateTime.TryParse((string) value, out dt2) ? dt2 : DateTime.MinValue;
            }
            else if (value is DateTime)
            {
                dt = (DateTime?) value;
            }
            else
            {
                return parameter != null ? parameter.ToString() : string.Empty;
            }

            if (!dt.HasValue || dt.GetValueOrDefault() == DateTime.MinValue) return "发布于 ∞";

            var timeSpan = dt.Value;
            string result;
            // Dates are compared with the local clock's date. A value of yesterday at 14:05 yields
            // "昨天" plus the culture's short time, for example "昨天 14:05".
            if (timeSpan.Date == DateTime.Now.Date)
            {
                result = "今天";
            }
            else if (timeSpan.Date == DateTime.Now.Date.AddDays(-1))
            {
                result = "昨天";
            }
            else if (timeSpan.Date == DateTime.Now.Date.AddDays(1))
            {
                result = "明天";
            }
            else
            {
                var format = parameter == null ? null : parameter.ToString();
                // A custom format replaces the whole output, and no time is appended.
                if (!string.IsNullOrWhiteSpace(format)) return timeSpan.ToString(format);

                result = dt.Value.ToShortDateString();
            }

            return result + @" " + timeSpan.ToString(dfTime);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
