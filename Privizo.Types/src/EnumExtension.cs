/*
 * Reads the Display name of any enum value, with a process-wide cache, and converts integers or
 * numeric strings into a given enum type. Every ToEnum overload ends in ConvertToEnum or
 * GetValidEnum. A value that is neither a declared member nor, for a Flags enum, a combination of
 * declared flags is replaced by the caller's default. If that default is itself undeclared,
 * GetValidEnum picks a replacement, so invalid input never throws unless the enum has no members.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Privizo.Types
{
    /// <summary>
    /// EnumExtension Class
    /// </summary>
    public static class EnumExtension
    {
        /// <summary>
        /// The cache is keyed by the boxed enum value, and Enum equality includes the type, so
        /// equal numbers from different enums keep separate entries. Entries are never removed, so
        /// the cache grows with every distinct value ever asked for.
        /// </summary>
        static readonly ConcurrentDictionary<System.Enum, string> DisplayNameLookup = new ConcurrentDictionary<System.Enum, string>();

        /// <summary>
        /// 列挙されたメンバーの表示名を取得するメソッド
        /// </summary>
        public static string GetDisplayName(this System.Enum key)
        {
            string getName(System.Enum k)
            {
                // The null-conditional access makes a missing field and a field without
                // DisplayAttribute both yield null, which the caller treats as "no name found
                // yet".
                string displayName(System.Reflection.FieldInfo field) =>
                    (field?.GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false).FirstOrDefault()
                        as System.ComponentModel.DataAnnotations.DisplayAttribute)?.Name;

                // For a combined Flags value such as CombineType 3, ToString gives "NoProrate,
                // Prorate" and GetField finds no field of that name, so the method returns that
                // text. An undeclared value such as 99 likewise returns "99".
                var valueFieldInfo = k.GetType().GetField(k.ToString());
                var name = displayName(valueFieldInfo);
                if (name == null && valueFieldInfo != null)
                {
                    // An alias (another member with the same value) may be the one that carries
                    // the Display attribute; ToString picks any one of the names of a value.
                    name = k.GetType()
                        .GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                        .Where(f => Equals(f.GetValue(null), k))
                        .Select(displayName)
                        .FirstOrDefault(n => n != null);
                }
                return name ?? k.ToString();
            }

            // GetOrAdd may run getName more than once when threads race on a new key, but each run
            // returns the same text for a given value, so whichever copy is stored is equivalent.
            return DisplayNameLookup.GetOrAdd(key, getName);
        }

        /// <summary>
        /// 文字列を指定した列挙型へ変換する
        /// 文字列が不正な場合デフォルト値を返す
        /// デフォルト値も無い場合は列挙型の値の中の最初に定義されている値を返す
        /// </summary>
        /// <typeparam name="TEnum">列挙型</typeparam>
        /// <param name="value">値</param>
        /// <param name="defaultValue">不正な時に返したいデフォルト値</param>
        /// <returns>存在しないものやNullは指定したデフォルト値を返す</returns>
        public static TEnum ToEnum<TEnum>(this string value, TEnum defaultValue = default)
            where TEnum : System.Enum
        {
            // Only numeric text is accepted. A member name such as "Labor" fails TryParse and,
            // like null, goes to the default path.
            if (!int.TryParse(value, out int convertValue))
            {
                return GetValidEnum(defaultValue);
            }

            return ConvertToEnum(convertValue, defaultValue);
        }

        /// <summary>
        /// longを指定した列挙型へ変換する
        /// 不正な値の場合デフォルト値を返す
        /// デフォルト値も無い場合は列挙型の値の中の最初に定義されている値を返す
        /// </summary>
        /// <typeparam name="TEnum">列挙型</typeparam>
        /// <param name="value">値</param>
        /// <param name="defaultValue">不正な時に返したいデフォルト値</param>
        /// <returns>存在しないものやNullは指定したデフォルト値を返す</returns>
        public static TEnum ToEnum<TEnum>(this long? value, TEnum defaultValue = default)
            where TEnum : System.Enum
        {
            // A null value takes the same default path as unparsable text.
            if (!value.HasValue)
            {
                return GetValidEnum(defaultValue);
            }

            return ConvertToEnum(value.Value, defaultValue);
        }

        /// <summary>
        /// longを指定した列挙型へ変換する
        /// 不正な値の場合デフォルト値を返す
        /// デフォルト値も無い場合は列挙型の値の中の最初に定義されている値を返す
        /// </summary>
        /// <typeparam name="TEnum">列挙型</typeparam>
        /// <param name="value">値</param>
        /// <param name="defaultValue">不正な時に返したいデフォルト値</param>
        /// <returns>存在しないものやNullは指定したデフォルト値を返す</returns>
        public static TEnum ToEnum<TEnum>(this long value, TEnum defaultValue = default)
            where TEnum : System.Enum
        {
            return ConvertToEnum(value, defaultValue);
        }

        /// <summary>
        /// intを指定した列挙型へ変換
        /// 不正な値の場合デフォルト値を返す
        /// デフォルト値も無い場合は列挙型の値の中の最初に定義されている値を返す
        /// </summary>
        /// <typeparam name="TEnum">列挙型</typeparam>
        /// <param name="value">値</param>
        /// <param name="defaultValue">不正な時に返したいデフォルト値</param>
        /// <returns>存在しないものやNullは指定したデフォルト値を返す</returns>
        public static TEnum ToEnum<TEnum>(this int value, TEnum defaultValue = default)
            where TEnum : System.Enum
        {
            return ConvertToEnum(value, defaultValue);
        }

        /// <summary>
        /// shortを指定した列挙型へ変換する
        /// 不正な値の場合デフォルト値を返す
        /// デフォルト値も無い場合は列挙型の値の中の最初に定義されている値を返す
        /// </summary>
        /// <typeparam name="TEnum">列挙型</typeparam>
        /// <param name="value">値</param>
        /// <param name="defaultValue">不正な時に返したいデフォルト値</param>
        /// <returns>存在しないものやNullは指定したデフォルト値を返す</returns>
        public static TEnum ToEnum<TEnum>(this short value, TEnum defaultValue = default)
            where TEnum : System.Enum
        {
            return ConvertToEnum(value, defaultValue);
        }



        /// <summary>
        /// enumに変換
        /// </summary>
        private static TEnum ConvertToEnum<TEnum>(object value, TEnum defaultValue = default)
            where TEnum : System.Enum
        {
            // Enum.ToObject accepts the boxed int, long or short passed in by the overloads and
            // wraps it in TEnum without checking it; the next line decides whether the result is
            // valid.
            var enumItem = (TEnum)Enum.ToObject(typeof(TEnum), value);
            // IsDefined rejects multi-flag combinations, so a second test follows. CombineType 3
            // passes through IsDefinedFlags, while CombineType 1024, whose bit belongs to no
            // declared member, falls back to the default.
            if (!Enum.IsDefined(typeof(TEnum), enumItem) && !IsDefinedFlags(enumItem))
            {
                // 未定義
                System.Diagnostics.Debug.WriteLine($"指定された{value}は列挙型{typeof(TEnum).Name}に存在しません。");
                // Debug.WriteLine is compiled only into debug builds, so a release build replaces
                // the value without any output.
                return GetValidEnum(defaultValue);
            }

            return enumItem;
        }

        /// <summary>
        /// Flags列挙型で定義済みの値の組み合わせか判定する
        /// </summary>
        private static bool IsDefinedFlags<TEnum>(TEnum value)
            where TEnum : System.Enum
        {
            if (!typeof(TEnum).IsDefined(typeof(FlagsAttribute), false))
            {
                return false;
            }

            // For a Flags enum, ToString returns member names joined by commas when every set bit
            // belongs to a declared member, and the plain number otherwise. A leading digit or
            // minus sign therefore marks a value with bits that no member names.
            var text = value.ToString();
            return !char.IsDigit(text[0]) && text[0] != '-';
        }

        /// <summary>
        /// 不正な値の時に使う候補を返す
        /// </summary>
        private static TEnum GetValidEnum<TEnum>(TEnum value)
            where TEnum : System.Enum
        {
            // The default is returned only if it is itself a declared single member. A combined
            // Flags default such as NoProrate | Prorate is not, so it is replaced below.
            if (Enum.IsDefined(typeof(TEnum), value))
            {
                return value;
            }

            // Enum.GetValues orders members by unsigned value, not by declaration, so the fallback
            // is the lowest non-negative value and a -1 member sorts last. For example,
            // ConstructionPackageFormulaType has no 0, so
            // "x".ToEnum<ConstructionPackageFormulaType>() returns DEFAULT (1).
            var enums = Enum.GetValues(typeof(TEnum)).OfType<TEnum>();
            // Only an enum with no members gets past this check and reaches the exception.
            if (enums.Any())
            {
                return enums.First();
            }

            // 列挙型に値が無い
            throw new Exception("enumに値が無い");
        }
    }
}
