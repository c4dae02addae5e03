/*
 * Turns an EnumStatusType into a new SolidColorBrush for text: Error gives red, Warning yellow,
 * and Normal or any other status transparent. A value that is not a status gives null, and
 * ConvertBack always returns null, so the converter works one way only.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using static Privizo.Types.StatusType;

namespace Privizo.Common
{
	/// <summary>
	/// 異常を文字色に変換するコンバータ
	/// </summary>
	public class ErrorColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is EnumStatusType)
			{
				var retValue = new SolidColorBrush();

				if (value is EnumStatusType)
				{
					switch ((EnumStatusType)value)
					{
						case EnumStatusType.Error:
							retValue.Color = Colors.Red;
							return retValue;

						case EnumStatusType.Warning:
							retValue.Color = Colors.Yellow;
							return retValue;

						case EnumStatusType.Normal:
							retValue.Color = Colors.Transparent;
							return retValue;
					}
				}
				// Reached for status values outside the three cases, so they draw nothing instead
				// of failing.
				retValue.Color = Colors.Transparent;
				return retValue;
			}
			else
			{
				return null;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
