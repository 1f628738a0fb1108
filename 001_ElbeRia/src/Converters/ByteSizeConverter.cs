/*
 * Formats a byte count as a readable size with a unit suffix for display; converting back is
 * refused.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Converters
{
    class ByteSizeConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            long bytes = 0;
            // Input that does not parse leaves bytes at 0, giving "0 bytes".
            long.TryParse(value.ToString(), out bytes);

            string[] SIZE_SUFFIXES = { "bytes", "Kb", "Mb", "Gb", "Tb", "Pb" };

            var size = (double)bytes;

            int i = 0;
            // Divides by 1024 while the size is strictly above 1024, stopping at Pb: 1536 gives
            // 1.5 Kb, but exactly 1024 stays "1024 bytes".
            for (i = 0; size > 1024 && i < SIZE_SUFFIXES.Length - 1; size /= 1024, i++) { }

            // Shows up to two decimals with trailing zeros dropped, using the current culture's
            // decimal separator.
            return String.Format("{0:0.##} {1}", size, SIZE_SUFFIXES[i]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
