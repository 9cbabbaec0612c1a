/*
 * Renders a decimal rating on a 0–10 scale as star characters followed by a labelled number.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace PeldeRen.Client.Pages.Converter
{
    internal class Rating10ToStarAndTextConverter : IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Null, or any value not boxed as a decimal, reads as 0. The value is then clamped to
            // 0–10, and 0 returns a fixed text.
            var rating = (value as decimal?).GetValueOrDefault();
            if (rating < 0)
                rating = 0;
            if (rating > 10)
                rating = 10;
            if (rating == 0)
                return "<unreadable>";
            var str = new StringBuilder();
            // For a rating of 7, (int)7 / 2 gives three filled stars and 7 % 2 gives one hollow
            // star before the number.
            if (rating > 2)
                str.Append('★', (int)rating / 2);
            if (rating % 2 > 0)
                str.Append('☆', (int)rating % 2);
            str.Append(string.Format("<unreadable> {0}", rating));
            return str.ToString();
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
