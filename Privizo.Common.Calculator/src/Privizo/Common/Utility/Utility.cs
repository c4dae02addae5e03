/*
 * Decimal arithmetic helpers convert their operands to BigDecimalGm, compute there, and return
 * through RoundToDecimal. Each result is therefore rounded half up only once, to fit decimal. The
 * other helpers are independent of each other: they pick the pair of round formulas, check whether
 * a file can be written, search Japanese text loosely, and read items from collection-change
 * events.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using Deveel.Math;
using Privizo.Common.Calculator.Types;

namespace Privizo.Common.Utility
{
    /// <summary>
    /// 誤差の出ない decimal 計算（BigDecimalGm 経由）と、端数計算式・ファイル・文字列の共通処理
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// decimal に収まる小数桁数の上限
        /// </summary>
        private const int DecimalDigits = 28;

        /// <summary>
        /// 文字列を数値として読み、decimal に収まる桁で四捨五入する（例 "1E-05" は 0.00001）
        /// </summary>
        public static bool TryParseRoundDecimal(this string text, out decimal result)
        {
            // The result is 0 whenever parsing fails.
            result = 0m;
            if (!BigDecimal.TryParse(text, out var value))
            {
                return false;
            }
            result = RoundToDecimal(new BigDecimalGm(value));
            return true;
        }

        /// <summary>
        /// 文字列を数値として読み、decimal に収まる桁で四捨五入する。数値でなければ FormatException。
        /// </summary>
        public static decimal ConvertToRoundDecimal(this string text)
        {
            return TryParseRoundDecimal(text, out var result) ? result : throw new System.FormatException($"数値ではありません: {text}");
        }

        public static decimal AddDecimal(this decimal value, decimal addend)
        {
            return RoundToDecimal(new BigDecimalGm(value) + new BigDecimalGm(addend));
        }

        public static decimal SubtractDecimal(this decimal value, decimal subtrahend)
        {
            return RoundToDecimal(new BigDecimalGm(value) - new BigDecimalGm(subtrahend));
        }

        public static decimal MultiplyDecimal(this decimal value, decimal multiplier)
        {
            return RoundToDecimal(new BigDecimalGm(value) * new BigDecimalGm(multiplier));
        }

        /// <summary>
        /// 32桁で割り、decimal に収まる桁で四捨五入する。0 で割ると DivideByZeroException。
        /// </summary>
        public static decimal DividDecimal(this decimal value, decimal divisor)
        {
            return RoundToDecimal(new BigDecimalGm(value) / new BigDecimalGm(divisor));
        }

        public static decimal SumDecimal(this IEnumerable<decimal> values)
        {
            // The values are summed exactly and rounded once at the end, not after each addend.
            return RoundToDecimal(Sum(values));
        }

        /// <summary>
        /// 合計を丸めずに文字列で返す（例 0.1 と 0.2 で "0.3"）
        /// </summary>
        public static string SumDecimalToString(IEnumerable<decimal> values)
        {
            return Sum(values).ToString();
        }

        private static BigDecimalGm Sum(IEnumerable<decimal> values)
        {
            // An empty sequence sums to BigDecimalGm.Zero.
            return values.Aggregate(BigDecimalGm.Zero, (sum, x) => sum + new BigDecimalGm(x));
        }

        /// <summary>
        /// decimal に収まる桁（小数28桁まで）で四捨五入して decimal にする
        /// </summary>
        public static decimal RoundToDecimal(BigDecimalGm value)
        {
            var bd = value.BaseValue;
            // Integer digits are Precision minus Scale, and the decimals are cut to what is left
            // of 28. A value with 5 integer digits and 30 decimals keeps 23, and one with 30
            // integer digits keeps 0.
            var scale = System.Math.Max(0, System.Math.Min(bd.Scale, DecimalDigits - (bd.Precision - bd.Scale)));
            // Rounds half up only when there are more decimals than allowed; otherwise the value
            // is converted unchanged.
            return bd.Scale > scale ? bd.SetScale(scale, RoundingMode.HalfUp).ToDecimal() : bd.ToDecimal();
        }

        /// <summary>
        /// 個別の端数計算式と共通の端数計算式から、順に適用する二つの式を返す。
        /// 個別が継承指定 "{1}" なら共通の式を個別の位置で使い、後には何もしない "{0}" を返す。
        /// </summary>
        public static (string, string) ResolveRoundFormulas(string roundFormula, string commonRoundFormula)
        {
            // For example, ("{1}", "C") gives ("C", "{0}"), and ("R", "C") gives ("R", "C").
            return roundFormula == "{1}" ? (commonRoundFormula, "{0}") : (roundFormula, commonRoundFormula);
        }

        /// <summary>
        /// ファイルに書き込めるか（無いファイルはフォルダがあれば書き込める）
        /// </summary>
        public static bool IsWritableFile(string path)
        {
            if (!File.Exists(path))
            {
                // A relative path is resolved against the current directory before its folder is
                // checked.
                return Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(path)));
            }
            try
            {
                // Opens without truncating the file. With FileShare.None the open fails while
                // another handle holds the file, and that returns false through the IOException
                // branch.
                using (new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.None))
                {
                    return true;
                }
            }
            catch (IOException)
            {
                return false;
            }
            catch (System.UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// 大文字・小文字、全角・半角、ひらがな・カタカナを区別せずに含むか
        /// </summary>
        public static bool IsContainsIgnoreCaseWidthKana(this string text, string word)
        {
            // Either argument being null gives false rather than an exception.
            if (text == null || word == null)
            {
                return false;
            }
            // For example, "ＡＢＣ" contains "abc", and "テッキン" contains "てっきん".
            return CultureInfo.GetCultureInfo("ja-JP").CompareInfo.IndexOf(text, word,
                CompareOptions.IgnoreCase | CompareOptions.IgnoreWidth | CompareOptions.IgnoreKanaType) >= 0;
        }

        public static IEnumerable<T> GetNewItems<T>(this NotifyCollectionChangedEventArgs e)
        {
            // A null item list gives an empty sequence, and items not of type T are skipped.
            return e.NewItems?.OfType<T>() ?? Enumerable.Empty<T>();
        }

        public static IEnumerable<T> GetOldItems<T>(this NotifyCollectionChangedEventArgs e)
        {
            return e.OldItems?.OfType<T>() ?? Enumerable.Empty<T>();
        }
    }
}
