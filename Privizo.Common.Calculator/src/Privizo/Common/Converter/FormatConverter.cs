/*
 * Static formatting helpers that turn 1-based column numbers into spreadsheet-style letters and
 * format years, months and dates as Japanese-era strings. Every date method creates its own ja-JP
 * culture and switches that instance's calendar to JapaneseCalendar, so no shared culture is
 * changed.
 */
using System;
using System.Text;

namespace Privizo.Common.Converter
{
    public static class FormatConverter
    {
        /// <summary>
        /// 1始まりの列番号をAから始まり、Z→AA→ABのような表記に変換する。
        /// </summary>
        /// <param name="columnNumber">1から始まる列番号</param>
        /// <param name="isCapital">大文字ならtrue</param>
        /// <returns></returns>
        public static string C1ToA1(int columnNumber, bool isCapital)
        {
            var dividend = columnNumber;
            var columnName = new StringBuilder();

            // Zero or negative input skips the loop and yields an empty string.
            while (dividend > 0)
            {
                // Subtracting 1 gives a base-26 scheme with no zero digit. For 28, modulo is 1
                // ('B'), then (28-1)/26 = 1 gives modulo 0 ('A'), so the result is "AB". For 26,
                // modulo is 25 ('Z') and the dividend becomes 0, so the result is "Z".
                var modulo = (dividend - 1) % 26;
                //文字を挿入
                columnName.Insert(0, (char)((isCapital ? 'A' : 'a') + modulo));
                dividend = (dividend - modulo) / 26;
            }
            return columnName.ToString();
        }

        /// <summary>
        /// 日本で文書を作成する場合は西暦ではなく和暦に変換する
        /// </summary>
        /// <param name="year">西暦年</param>
        /// <param name="month">月</param>
        /// <param name="revision">0 の場合は省略</param>
        /// <returns>YEAR,MONTH,REVISION の3つを結合し人が読みやすい文字列を返す</returns>
        public static string GetDisplayJapaneseCalendarYear(string year, string month, short revision)
        {
            // Non-numeric text throws here; a numeric but out-of-range year or month throws from
            // the DateTime constructor instead.
            if (!int.TryParse(year, out var yearAsInt))
            {
                throw new ArgumentException("yearが数値ではありません");
            }
            if (!int.TryParse(month, out var monthAsInt))
            {
                throw new ArgumentException("monthが数値ではありません");
            }

            var culture = new System.Globalization.CultureInfo("ja-JP", false);
            culture.DateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();
            // The era name ("gg") and two-digit era year ("yy") are taken from the first day of
            // the given month.
            var jpYear = new DateTime(yearAsInt, monthAsInt, 1).ToString("ggyy", culture);

            if (revision == 0)
            {
                // The month is echoed exactly as passed in, not as parsed, so "05" stays "05".
                return jpYear + "年 " + month + "月";
            }
            else
            {
                return $"{jpYear}年 {month}月 rev. {revision}";
            }
        }

        /// <summary>
        /// 日付を和暦文字列に変換する。
        /// </summary>
        /// <param name="dateTime">変換対象日時</param>
        /// <remarks>ゼロ値の場合は "-" を返却する</remarks>
        public static string GetDisplayJapaneseCalendarYear(DateTime dateTime)
        {
            if (dateTime != DateTime.MinValue)
            {
                // 2019/5/1からは新年号へ切替
                var culture = new System.Globalization.CultureInfo("ja-JP", false);
                culture.DateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();
                // Both "yy" and "MM" are zero-padded to two digits here, unlike
                // ConvertJpDateString.
                return dateTime.ToString("ggyy年MM月", culture);
            }
            else
            {
                return "-";
            }
        }

        /// <summary>
        /// 日付を和暦文字列(帳票想定)に変換する。
        /// </summary>
        /// <param name="dateTime">変換対象日時</param>
        public static string ConvertJpDateString(DateTime dateTime)
        {
            var culture = new System.Globalization.CultureInfo("ja-JP", false);
            culture.DateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();
            // The era year is first rendered as two digits. The first year of an era is written as
            // 元, and other years lose the leading zero, e.g. "05" becomes "5".
            var year = dateTime.ToString("yy", culture);
            if (int.TryParse(year, out var yearValue))
            {
                if (yearValue == 1)
                {
                    year = "元";
                }
                else
                {
                    year = yearValue.ToString();
                }
            }
            // "M" and "d" are not zero-padded, so the result looks like era name + year + 年 +
            // 5月1日.
            return dateTime.ToString("gg", culture) + year + "年" + dateTime.ToString("M月d日", culture);
        }

        /// <summary>
        /// 年月を表示用の文字列に変換する
        /// </summary>
        /// <param name="year">年</param>
        /// <param name="month">月</param>
        /// <param name="revision">0 の場合は省略し、レビジョンがあれば "年 XX月 rev. XX" のように表示する</param>
        public static string GetDisplayYear(string year, string month, short revision)
        {
            // Uses the same layout as the era version, but the year is printed unchanged.
            if (revision == 0)
            {
                return $"{year}年 {month}月";
            }
            else
            {
                return $"{year}年 {month}月 rev. {revision.ToString()}";
            }
        }
    }
}
