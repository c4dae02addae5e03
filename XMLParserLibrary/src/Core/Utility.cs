/*
 * Extension helpers that pull the first number, or the characters before a word, out of XML text.
 */
using Privizo.Common.Format;
using System.Globalization;
using System.Text.RegularExpressions;

namespace XMLParserLibrary.Core
{
    /// <summary>
    /// 文字列から数値・日付の一部を取り出します
    /// </summary>
    internal static class Utility
    {
        /// <summary>
        /// 文字列中の最初の整数を取り出します（桁区切りのカンマは無視、max を超える値や数字がなければnull）
        /// </summary>
        public static int? TakeOutInt(this string text, int max = int.MaxValue)
        {
            // The match is parsed as a long and then checked against max and int.MinValue before
            // the cast. With max 100, "1,200" becomes 1200 and returns null.
            var match = TakeOutNumber(text, @"-?\d+");
            if (match == null || !long.TryParse(match, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var value) || value > max || value < int.MinValue)
            {
                return null;
            }
            return (int)value;
        }

        /// <summary>
        /// 文字列中の最初の数値（小数を含む）を取り出します
        /// </summary>
        public static double? TakeOutDouble(this string text)
        {
            // The fraction part is optional, so "12." yields 12 and "3.50" yields 3.5.
            var match = TakeOutNumber(text, @"-?\d+(\.\d+)?");
            if (match == null || !double.TryParse(match, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            {
                return null;
            }
            return value;
        }

        /// <summary>
        /// 指定語の直前 count 文字を返します（語がなければ空文字）
        /// </summary>
        public static string TakeOutSpecificWordCharactersAgoWord(this string text, string word, int count)
        {
            var index = string.IsNullOrEmpty(text) ? -1 : text.IndexOf(word);
            if (index < 0)
            {
                return string.Empty;
            }
            // Clamps the start at 0 when fewer than count characters precede the word, and only
            // the first occurrence of the word is used. For "abcXYZ" with word "XYZ" and count 5,
            // the result is "abc".
            var start = index < count ? 0 : index - count;
            return text.Substring(start, index - start);
        }

        static string TakeOutNumber(string text, string pattern)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            // The text goes through PrivizoFormating.VBReplaceNarrow and has its commas removed
            // before matching, so thousands separators do not split a number.
            var match = Regex.Match(PrivizoFormating.VBReplaceNarrow(text).Replace(",", ""), pattern);
            return match.Success ? match.Value : null;
        }
    }
}
