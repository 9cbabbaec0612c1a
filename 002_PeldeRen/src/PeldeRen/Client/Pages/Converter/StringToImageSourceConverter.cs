/*
 * Loads an image from a URI string for a WPF image binding, returning null when the value isn't a
 * string or the image can't be created.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace PeldeRen.Client.Pages.Converter
{
    [ValueConversion(typeof(string),typeof(System.Windows.Media.ImageSource))]
    internal class StringToImageSourceConverter : IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            var url = value as string;
            if (url == null)
                return null;
            try
            {
                // IgnoreImageCache skips the shared image cache, and OnLoad decodes the whole
                // image immediately. A malformed or relative URI string, or a load failure, lands
                // in the catch.
                return BitmapFrame.Create(new Uri(url), BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad);
            }
            catch
            {
                return null;
            }
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
