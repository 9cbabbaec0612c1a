/*
 * Turns an integer transfer direction into a label: 0 means download and any other integer means
 * upload.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PeldeRen.Client.Pages.Converter
{
    public class DirectionToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-int values fall back to 0 and so show the download label.
            return (value as int? ?? 0) == 0 ? "下载" : "上传";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
