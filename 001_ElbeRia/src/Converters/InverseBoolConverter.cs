/*
 * Negates a boolean in both directions, so a control can react to a flag being false.
 */
using System;
using System.Windows.Data;

namespace Converters
{
    [ValueConversion(typeof(bool), typeof(bool))]
    class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-bool value fails the cast and is caught, so it yields false rather
            // than an error; ConvertBack behaves the same.
            try
            {
                return !(bool)value;
            }
            catch
            {
                return false;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                return !(bool)value;
            }
            catch
            {
                return false;
            }
        }
    }
}
