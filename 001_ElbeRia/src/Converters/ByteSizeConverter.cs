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
            long _x_Result = 0;
            long.TryParse(value.ToString(), out _x_Result);

            string[] SIZE_SUFFIXES = { "bytes", "Kb", "Mb", "Gb", "Tb", "Pb" };

            var _df_FileLenght = (double)_x_Result;

            int i = 0;
            for (i = 0; _df_FileLenght > 1024 && i < SIZE_SUFFIXES.Length - 1; _df_FileLenght /= 1024, i++) { }

            return String.Format("{0:0.##} {1}", _df_FileLenght, SIZE_SUFFIXES[i]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
