/*
 * Converts a boolean binding value to 1 or 0 and back, so a true/false flag can drive a numeric
 * binding.
 */
using System;
using System.Windows.Data;
using ElbeRia.Models;
using ElbeRia.Core;

namespace Converters
{
    public class BoolToIntConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ToBoolean(value) ? 1 : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Only exactly 1 maps back to true; 0, 2 or -1 all give false.
            return System.Convert.ToInt32(value) == 1;

        }
    }

}
