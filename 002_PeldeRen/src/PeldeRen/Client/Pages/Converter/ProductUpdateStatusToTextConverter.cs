/*
 * Maps a ProductUpdateStatus binding value to a fixed Chinese display label. Conversion back is
 * not supported and throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Zensatec.ClientModel;

namespace PeldeRen.Client.Pages.Converter
{
    public class ProductUpdateStatusToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-enum values become the enum's zero value instead of failing the cast,
            // and then take whichever case matches zero.
            var status = (value as ProductUpdateStatus?).GetValueOrDefault();
            switch (status)
            {
                case ProductUpdateStatus.Idle:
                    return "未知状态";
                case ProductUpdateStatus.Checking:
                    return "已申请";
                case ProductUpdateStatus.Downloading:
                    return "已接受";
                case ProductUpdateStatus.Installing:
                    return "已挂起";
                case ProductUpdateStatus.WaitForDownloading:
                    return "发布";
                case ProductUpdateStatus.Installed:
                    return "过期";
                case ProductUpdateStatus.NoUpdate:
                    return "已取消";
                case ProductUpdateStatus.UpdateFailed:
                    return "已撤回";
                // An integer cast to the enum that matches no case ends here and throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
