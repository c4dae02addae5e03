/*
 * Marks a property or field that holds a stored integer with the enum type the integer stands for.
 * The constructor accepts only an enum type, so EnumType is never null and never a non-enum type.
 */
using System;

namespace Privizo.Types
{
    /// <summary>
    /// DB の整数列がどの列挙型の値かを示す属性です。
    /// </summary>
    /// <example><c>[Types.EnumType(typeof(StackAreaType))]</c></example>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class EnumTypeAttribute : Attribute
    {
        /// <summary>コンストラクタ</summary>
        /// <param name="enumType">列挙型</param>
        public EnumTypeAttribute(Type enumType)
        {
            if (enumType == null) throw new ArgumentNullException(nameof(enumType));
            // An attribute's constructor runs only when the attribute is read through reflection.
            // A type such as typeof(int) therefore fails with this ArgumentException at that
            // point, not at compile time.
            if (!enumType.IsEnum) throw new ArgumentException($"{enumType.FullName} は列挙型ではありません。", nameof(enumType));
            EnumType = enumType;
        }

        /// <summary>列挙型</summary>
        public Type EnumType { get; }
    }
}
