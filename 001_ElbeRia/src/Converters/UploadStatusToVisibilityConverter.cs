/*
 * Shows an element only while an upload item is queued or uploading; converting back is refused.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Converters
{
    public class UploadStatusToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be an ItemUploadStatus; a value of any other type fails the cast and
            // throws.
            var status = (ElbeRia.Core.ItemUploadStatus)value;

            switch (status)
            {
                case ElbeRia.Core.ItemUploadStatus.Queued:
                    return Visibility.Visible;
                case ElbeRia.Core.ItemUploadStatus.Uploading:
                    return Visibility.Visible;
                default:
                    break;
            }

            // Every other status gives Hidden, which keeps the element's layout space, unlike
            // Collapsed.
            return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
