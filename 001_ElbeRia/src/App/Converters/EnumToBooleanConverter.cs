using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.Converters
{
	/// <summary>
	/// Reports whether an enum value equals the member named by the string parameter, and maps a
	/// checked control back to that member.
	/// </summary>
	public sealed class EnumToBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var stringValue = parameter as string;
			if (stringValue == null) return DependencyProperty.UnsetValue;
			// Undefined values, such as an out-of-range cast, yield UnsetValue instead of false.
			if (!Enum.IsDefined(value.GetType(), value)) return DependencyProperty.UnsetValue;
			var enumValue = Enum.Parse(value.GetType(), stringValue);
			return enumValue.Equals(value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var stringValue = parameter as string;
			if (stringValue == null) return DependencyProperty.UnsetValue;
			// Only the button that becomes checked sets the value; unchecking leaves it.
			if (!(value is bool && (bool)value)) return Binding.DoNothing;
			// Parses into targetType because value here is only the bool; Enum.Parse throws if the
			// parameter names no member.
			var enumValue = Enum.Parse(targetType, stringValue);
			return enumValue;
		}
	}
}
