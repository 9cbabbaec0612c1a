/*
 * Renders an integer rating as a row of five stars, with one filled star per point and empty stars
 * for the rest.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PeldeRen.Client.Pages.Converter
{
    internal class RatingToStarConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-int values count as 0. The clamp below keeps the switch within 0 to 5,
            // so 7 becomes 5 and -2 becomes 0.
            var rating = value as int? ?? 0;
            if (rating < 0)
                rating = 0;
            if (rating > 5)
                rating = 5;
            switch (rating)
            {
                case 0:
                    return "☆☆☆☆☆";
                case 1:
                    return "★☆☆☆☆";
                case 2:
                    return "★★☆☆☆";
                case 3:
                    return "★★★☆☆";
                case 4:
                    return "★★★★☆";
                // After clamping, only 5 reaches this branch, giving five filled stars.
                default:
                    return "★★★★★";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
