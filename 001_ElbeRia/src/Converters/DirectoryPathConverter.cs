/*
 * Shows the folder part of a file path, so C:\Data\report.txt becomes C:\Data; converting back is
 * refused.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.IO;

namespace Converters
{
    public class DirectoryPathConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A root path such as C:\ yields null.
            return Path.GetDirectoryName(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
