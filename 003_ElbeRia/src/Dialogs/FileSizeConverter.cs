/*
 * Turns a long value into display text through Formatter.FormatDataSize for one-way bindings;
 * ConvertBack always returns null.
 */
using System;
using System.Windows.Data;
using ElbeRia.OutlookAddin.Helpers;

namespace Dialogs
{
	[ValueConversion(typeof(long), typeof(String))]
	sealed internal class FileSizeConverter : IValueConverter
	{
		public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			// A boxed int or a null value fails this check and shows as null.
			if (!(value is long))
			{
				return null;
			}

			return Formatter.FormatDataSize((long)value, null);
		}

		public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
