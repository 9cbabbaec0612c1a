/*
 * Turns a date, or a string that parses as one, into a relative Chinese label for a WPF binding.
 * Today, yesterday and the day before get a prefix plus the HH:mm time, days three to six back get
 * fixed labels, and older dates fall into widening ranges up to 365 days back.
 */
#region

using System;
using System.Globalization;
using System.Windows.Data;

#endregion

namespace PeldeRen.Client.Pages.Converter
{
    internal class DateToTextConverter : IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            DateTime? nullable;
            var now = DateTime.Now.Date;
            var d = value as string;
            // A string is parsed first. A boxed DateTime also passes the nullable type test below,
            // while null or any other type returns the converter parameter's text, or an empty
            // string.
            if (d != null)
            {
                DateTime result;
                // A string that fails to parse becomes DateTime.MinValue, which the next check
                // turns into the no-last-play label.
                nullable = new DateTime?(DateTime.TryParse(d, out result) ? result : DateTime.MinValue);
            }
            else if (value is DateTime?)
                nullable = (DateTime?)value;
            else
                return parameter?.ToString() ?? string.Empty;
            if (nullable == DateTime.MinValue)
            {
                return "无最后播放";
            }
            var dateTime = nullable.Value.Date;
            if (now == dateTime)
            {
                return "今天 " + nullable.Value.ToString("HH:mm");
            }
            if (now.AddDays(-1d) == dateTime)
            {
                return "昨天 " + nullable.Value.ToString("HH:mm");
            }
            if (now.AddDays(-2d) == dateTime)
            {
                return "前天 " + nullable.Value.ToString("HH:mm");
            }
            if (now.AddDays(-3d) == dateTime)
            {
                return "上个周前";
            }
            if (now.AddDays(-4d) == dateTime)
            {
                return "上上个周二";
            }
            if (now.AddDays(-5d) == dateTime)
            {
                return "上个周";
            }
            if (now.AddDays(-6d) == dateTime)
            {
                return "上上个周二";
            }
            // Each range below is open at its older end and closed at its newer end. For example,
            // a date 10 days back satisfies -14 < d <= -7 and takes this branch, while a date
            // exactly 14 days back goes to the next one.
            if (now.AddDays(-14d) < dateTime && now.AddDays(-7d) >= dateTime)
            {
                return "上个周二";
            }
            if (now.AddDays(-21d) < dateTime && now.AddDays(-14d) >= dateTime)
            {
                return "两周前";
            }
            if (now.AddDays(-30d) < dateTime && now.AddDays(-21d) >= dateTime)
            {
                return "三周前";
            }
            if (now.AddDays(-60d) < dateTime && now.AddDays(-30d) >= dateTime)
            {
                return "一个月前";
            }
            if (now.AddDays(-90d) < dateTime && now.AddDays(-60d) >= dateTime)
            {
                return "两个月前";
            }
            if (now.AddDays(-180d) < dateTime && now.AddDays(-90d) >= dateTime)
            {
                return "三个月前";
            }
            if (now.AddDays(-365d) < dateTime && now.AddDays(-180d) >= dateTime)
            {
                return "半年前";
            }
            // Dates after today, and dates 365 or more days back, reach this fixed fallback.
            return "<unreadable>";
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
