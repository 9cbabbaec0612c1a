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
            // Anything that is not a decimal, including null, counts as 0.
            var num = (value as decimal?).GetValueOrDefault();
            if (num < 0)
                num = 0;
            if (num > 10)
                num = 10;
            // A score of 0, including one clamped up from a negative, gets its own text and no
            // stars.
            if (num == 0)
                return "<unreadable>";
            var str = new StringBuilder();
            // One full star per two points, shown only above 2; 7 gives three full stars.
            if (num > 2)
                str.Append('★', (int)num / 2);
            // An odd or fractional remainder adds one half star; 7.5 leaves 1.5, giving one half
            // star.
            if (num % 2 > 0)
                str.Append('☆', (int)num % 2);
            str.Append(string.Format("<unreadable> {0}", num));
            return str.ToString();
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
