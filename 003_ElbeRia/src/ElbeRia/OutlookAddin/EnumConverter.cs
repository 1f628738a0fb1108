/*
 * Converts enum values for WPF bindings, either to the enum's name or to a bool that tells whether
 * the name matches the converter parameter, ignoring case; ConvertBack parses a string, or the
 * parameter when the input is true, back into the target enum type.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Data;

namespace ElbeRia.OutlookAddin
{
	[ComVisible(false)]
	public class EnumConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!targetType.IsAssignableFrom(typeof(Boolean)) && !targetType.IsAssignableFrom(typeof(String)))
			{
				throw new ArgumentException("target type might be only boolean or string");
			}

			if (targetType == typeof(String))
			{
				return value.ToString();
			}

			// Example: value Always with parameter "always" gives true, and value Never with the
			// same parameter gives false.
			return (String.Compare(value.ToString(), (string)parameter, StringComparison.InvariantCultureIgnoreCase) == 0);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (targetType.IsAssignableFrom(typeof(Boolean)) && targetType.IsAssignableFrom(typeof(String)))
			{
				throw new ArgumentException("target type might be only boolean or string");
			}

			if (!targetType.IsEnum)
			{
				throw new ArgumentException("only enums is supported");
			}

			// A string input is parsed directly by enum name, ignoring case, so string bindings
			// round-trip without needing the parameter.
			if (value.GetType() == typeof(string))
			{
				return Enum.Parse(targetType, (string)value, true);
			}

			if ((bool)value == true)
			{
				return Enum.Parse(targetType, (string)parameter, true);
			}

			// A false input maps to no enum value and returns null.
			return (null);
		}
	}
}
