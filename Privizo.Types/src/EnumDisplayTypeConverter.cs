/*
 * A TypeConverter that turns enum values into their Display names through GetDisplayName.
 * Conversions from a string, and to any type other than string, are left to EnumConverter.
 */
using System;
using System.ComponentModel;

namespace Privizo.Types
{
    /// <summary>
    /// 列挙の表示言語
    /// </summary>
    public class EnumDisplayTypeConverter : EnumConverter
    {
        /// <summary>コンストラクタ.</summary>
        public EnumDisplayTypeConverter(Type type)
            : base(type)
        {
        }

        /// <summary>ITypeDescriptorContextに基づいて指定されたオブジェクトを別の型に変換します。</summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                var key = value as Enum;
                // A value that is not an Enum, including null, becomes an empty string instead of
                // reaching the base converter.
                return key != null ? key.GetDisplayName() : string.Empty;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

}
