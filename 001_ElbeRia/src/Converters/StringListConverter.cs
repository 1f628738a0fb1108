using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Converters
{
    public class StringListConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            var _lst_Rcps = (List<string>)value;

            string _s_Value = string.Empty;

            _lst_Rcps.ForEach(o =>
            {
                _s_Value += (_s_Value == string.Empty ? string.Empty : ";") + o;
            });

            return _s_Value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((string)value).Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }
}
