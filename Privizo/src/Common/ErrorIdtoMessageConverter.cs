/*
 * Looks up display text in ErrorMessageResource for one status code or a list of codes, and falls
 * back to the code itself when there is no entry. Any other input gives null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using Privizo.Properties;

namespace Privizo.Common
{
	/// <summary>
	/// エラーメッセージ取得クラス
	/// </summary>
	public class ErrorIdtoMessageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is Core.Elements.StatusCodeElement)
			{
				return ErrorMessageResource.ResourceManager.GetString((value as Core.Elements.StatusCodeElement).Value) ?? (value as Core.Elements.StatusCodeElement).Value;
			}
			else if (value is IEnumerable<string>)
			{
				var sb = new System.Text.StringBuilder();
				foreach (var statusProperty in value as IEnumerable<string>)
				{
					sb.AppendLine(ErrorMessageResource.ResourceManager.GetString(statusProperty) ?? statusProperty);
				}
				// Each code becomes one line, so for codes A and B where only A has an entry the
				// result is A's message, a line break, then B; TrimEnd drops the final break.
				return sb.ToString().TrimEnd();
			}

			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
