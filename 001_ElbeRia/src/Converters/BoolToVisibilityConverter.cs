/*
 * Turns a boolean into Visible or Collapsed for one-way bindings; a collapsed element takes no
 * layout space, and converting back is refused.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Converters
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value converts to false and so to Collapsed.
            return System.Convert.ToBoolean(value) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
