/*
 * Shows a string list as one semicolon-separated text and turns edited text back into a new list.
 */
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

            var recipients = (List<string>)value;

            string text = string.Empty;

            recipients.ForEach(o =>
            {
                // A semicolon goes only between items: [a, b, c] gives "a;b;c", and an empty list
                // gives an empty string.
                text += (text == string.Empty ? string.Empty : ";") + o;
            });

            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Empty pieces are dropped, so "a;;b;" gives [a, b]; spaces around items are kept.
            return ((string)value).Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }
}
