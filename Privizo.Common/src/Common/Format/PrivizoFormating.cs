/*
 * Normalizes Japanese text before matching. ReplacePrivizoFormatString is the base step; the Ex
 * variant removes whitespace from its result, and the RemoveComma variant also removes commas. The
 * number and letter extractors run VBReplaceNarrow first, so full-width digits are found, while
 * RemoveOnlyTheNumbers lists the full-width digits itself. The width and kana conversions shift
 * single UTF-16 characters by fixed code offsets.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Privizo.Common.Format
{
    /// <summary>
    /// PDFやマスタの文字列を照合の前に揃えるための書式変換です。
    /// 全角英数字は半角に、半角カナは全角に、改行は取り除き、全角の記号（：＝（ など）はそのまま残します。
    /// </summary>
    public static class PrivizoFormating
    {
        /// <summary>
        /// 線（ハイフン、ダッシュ、長音）とみなす文字の正規表現
        /// </summary>
        public static string LineReplaceTargetPattern { get; } = "[-‐‑‒–—―−－ーｰ]";

        /// <summary>
        /// 軽い整形：全角英数字と全角のピリオド・カンマを半角に、半角カナを全角にし、
        /// 改行を取り除き、全角スペースを半角にして続くスペースを一つにまとめ、前後の空白を除きます。
        /// </summary>
        public static string ReplacePrivizoFormatString(this string text)
        {
            // Null or empty input gives an empty string, whereas VBReplaceNarrow and
            // VBReplaceKatakana return such input as is.
            if (string.IsNullOrEmpty(text)) return string.Empty;

            var builder = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                if ((c >= '０' && c <= '９') || (c >= 'Ａ' && c <= 'Ｚ') || (c >= 'ａ' && c <= 'ｚ') || c == '．' || c == '，')
                {
                    // Subtracting 0xFEE0 maps the full-width block to ASCII, so 'Ａ' U+FF21 becomes
                    // 'A' U+0041. Full-width symbols other than the period and comma are left.
                    builder.Append((char)(c - 0xFEE0));
                }
                else if (c == '\u3000')
                {
                    builder.Append(' ');
                }
                else if (c != '\r' && c != '\n')
                {
                    builder.Append(c);
                }
            }
            // Only runs of half-width katakana are NFKC-normalized, which also joins voiced marks
            // ("ｶﾞ" becomes "ガ"). Normalizing the whole string would also turn full-width symbols
            // such as "：" into ASCII.
            var result = Regex.Replace(builder.ToString(), "[\uFF61-\uFF9F]+", m => m.Value.Normalize(NormalizationForm.FormKC));
            // Collapses two or more spaces into one, then trims both ends.
            return Regex.Replace(result, " {2,}", " ").Trim();
        }

        /// <summary>
        /// キーワード照合用の整形：ReplacePrivizoFormatString の後、空白をすべて取り除きます。
        /// </summary>
        public static string ReplacePrivizoFormatStringEx(this string text)
        {
            return Regex.Replace(ReplacePrivizoFormatString(text), @"\s", string.Empty);
        }

        /// <summary>
        /// ReplacePrivizoFormatStringEx の後、カンマも取り除きます。
        /// </summary>
        public static string ReplacePrivizoFormatStringExRemoveComma(this string text)
        {
            return ReplacePrivizoFormatStringEx(text).Replace(",", string.Empty);
        }

        /// <summary>
        /// 全角の英数字・記号・スペースを半角にします（数値として読む前に使います）。
        /// </summary>
        public static string VBReplaceNarrow(this string text)
        {
            if (string.IsNullOrEmpty(text)) return text;

            // Converts the whole range '！' to '～' (U+FF01 to U+FF5E), symbols included, and turns
            // the ideographic space into a space.
            return new string(text.Select(c => c >= '！' && c <= '～' ? (char)(c - 0xFEE0) : c == '\u3000' ? ' ' : c).ToArray());
        }

        /// <summary>
        /// ひらがなをカタカナにします（かなの読みで照合する前に使います）。例 "てっきん" は "テッキン"。
        /// </summary>
        public static string VBReplaceKatakana(this string text)
        {
            if (string.IsNullOrEmpty(text)) return text;

            // Adding 0x60 maps hiragana U+3041–U+3096 to katakana U+30A1–U+30F6, and ゝゞ to ヽヾ.
            return new string(text.Select(c => (c >= 'ぁ' && c <= 'ゖ') || c == 'ゝ' || c == 'ゞ' ? (char)(c + 0x60) : c).ToArray());
        }

        /// <summary>
        /// 先頭の数値と残り（単位など）に分けます。例 "1.0×2.0" は ("1.0", "×2.0")、"10人" は ("10", "人")。
        /// 先頭が数値でなければ数値側は空です。
        /// </summary>
        public static Tuple<string, string> SeparateNumbersUnit(this string text)
        {
            // Every part of the pattern is optional, so it always matches, and null gives ("",
            // ""). For example, "1,000円" gives ("1,000", "円") with the comma kept.
            var match = Regex.Match(text ?? string.Empty, @"^\s*([-+]?[0-9][0-9,]*(\.[0-9]+)?)?(.*)$", RegexOptions.Singleline);
            return Tuple.Create(match.Groups[1].Value, match.Groups[3].Value.Trim());
        }

        /// <summary>
        /// 先頭から見て最初に現れる整数（全角数字も）を返します。例 "Upgrade29" は 29、"第１２号" は 12。無ければ null。
        /// </summary>
        public static int? FromTheBeginningNumbers(this string text)
        {
            var match = Regex.Match(VBReplaceNarrow(text) ?? string.Empty, "[0-9]+");
            // NumberStyles.None accepts digits only. A run too large for int, such as
            // "99999999999", fails to parse and gives null.
            return match.Success && int.TryParse(match.Value, NumberStyles.None, CultureInfo.InvariantCulture, out var value) ? value : (int?)null;
        }

        /// <summary>
        /// 先頭から見て最初に現れる数値（小数を含む、全角数字も）を返します。例 "数量 12.5m" は 12.5。無ければ null。
        /// </summary>
        public static double? FromTheBeginningDoubleNumbers(this string text)
        {
            var match = Regex.Match(VBReplaceNarrow(text) ?? string.Empty, @"-?[0-9][0-9,]*(\.[0-9]+)?");
            // Commas are removed before parsing, so "-1,234.5" gives -1234.5.
            return match.Success && double.TryParse(match.Value.Replace(",", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : (double?)null;
        }

        /// <summary>
        /// 数字だけを（半角で）取り出します。例 "金額 ¥1,234円" は "1234"。
        /// </summary>
        public static string ExtractOnlyTheNumbers(this string text)
        {
            return Regex.Replace(VBReplaceNarrow(text) ?? string.Empty, "[^0-9]", string.Empty);
        }

        /// <summary>
        /// 数字と英字だけを（半角で）取り出します。
        /// </summary>
        public static string ExtractOnlyTheNumbersOrAlphabet(this string text)
        {
            return Regex.Replace(VBReplaceNarrow(text) ?? string.Empty, "[^0-9A-Za-z]", string.Empty);
        }

        /// <summary>
        /// 数字（全角も）だけを取り除きます。
        /// </summary>
        public static string RemoveOnlyTheNumbers(this string text)
        {
            // Without VBReplaceNarrow, the character class lists the full-width digits itself.
            return Regex.Replace(text ?? string.Empty, "[0-9０-９]", string.Empty);
        }

        /// <summary>
        /// 最初のかっこ（半角・全角）の中の文字列を返します。無ければ空文字です。
        /// </summary>
        public static string GetContentsInKakko(this string text)
        {
            // Brackets of either width may pair, and they are not included in the result. For
            // example, "(a）" gives "a", and "(a(b))" gives "a(b".
            return Regex.Match(text ?? string.Empty, "(?<=[(（]).*?(?=[)）])").Value;
        }

        /// <summary>
        /// 空白（半角・全角・改行）をすべて取り除きます。
        /// </summary>
        public static string ReplaceSpace(this string text)
        {
            return Regex.Replace(text ?? string.Empty, @"\s", string.Empty);
        }

        /// <summary>
        /// 線とみなす文字を場合に応じて "-" に揃えます。カナの後の長音（ー）は長音として残します。
        /// </summary>
        public static string LineReplaceByCase(this string text)
        {
            if (string.IsNullOrEmpty(text)) return text;

            return Regex.Replace(text, LineReplaceTargetPattern, m =>
            {
                // ー or ｰ is kept only after kana or another ー. "テーブル" keeps it, while "1ー2"
                // becomes "1-2", and one at the start becomes "-".
                var isLongVowel = (m.Value == "ー" || m.Value == "ｰ") && m.Index > 0 && Regex.IsMatch(text[m.Index - 1].ToString(), "[ぁ-んァ-ヶｦ-ﾟー]");
                return isLongVowel ? m.Value : "-";
            });
        }

        /// <summary>
        /// ひらがな・カタカナ・漢字を含まないときに true を返します。
        /// </summary>
        public static bool IsNotIncludeJapanese(this string text)
        {
            // Half-width katakana, 々 and 〆 also count as Japanese; null or empty input gives true.
            return !Regex.IsMatch(text ?? string.Empty, @"[\p{IsHiragana}\p{IsKatakana}\p{IsCJKUnifiedIdeographs}々〆ｦ-ﾟ]");
        }
    }
}
