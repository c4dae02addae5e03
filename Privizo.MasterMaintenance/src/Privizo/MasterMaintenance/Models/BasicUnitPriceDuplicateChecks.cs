/*
 * Pre-load checks that each return an empty string when nothing is found, or otherwise a message
 * followed by one offending code per line. Codes looks only within the input. DisplayCodes also
 * compares against stored prices with the same year, month, revision and category code, and
 * against BasicUnitPriceDisplayCodeStore. Registered lists input codes already stored under that
 * key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MasterMaintenance.Models.DuplicateChecks;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 基礎単価を読み込む前の重複チェック（読み込みモデル共通）
    /// </summary>
    internal static class BasicUnitPriceDuplicateChecks
    {
        /// <summary>
        /// Excel内で基礎単価コードが重複していれば、そのコード
        /// </summary>
        public static string Codes(IEnumerable<string> codes)
        {
            // Groups keep first-appearance order. For example, codes A, B, A, C, B give A and B
            // with count 2, so the message lists A then B.
            var duplicates = codes.GroupBy(x => x).Where(x => x.Count() > 1).Select(x => x.Key).ToList();
            return duplicates.Count == 0 ? string.Empty
                : "基礎単価コードが重複しています。" + Environment.NewLine + string.Join(Environment.NewLine, duplicates);
        }

        /// <summary>
        /// 表示用コードがExcel内、同じ分類のほかの基礎単価、または同じ単価区分のほかの分類と重なれば、その一覧
        /// </summary>
        public static string DisplayCodes(string year, string month, short revision, string categoryCode, IEnumerable<(string code, string displayCode)> prices)
        {
            var list = prices.Where(x => !string.IsNullOrEmpty(x.displayCode)).ToList();
            var codes = new HashSet<string>(list.Select(x => x.code));
            // Stored prices whose code is also in the input are excluded, so a price being
            // reloaded is not compared with its own stored display code. Blank display codes are
            // ignored on both sides.
            var registered = ModelHelper.Read(connection => new BasicUnitPriceDao(connection).Select(year, month, revision, categoryCode))
                .Where(x => !codes.Contains(x.BasicUnitPriceCode) && !string.IsNullOrEmpty(x.BasicUnitPriceDisplayCode))
                .Select(x => x.BasicUnitPriceDisplayCode);
            // Three sources are merged and de-duplicated: display codes repeated in the input,
            // input display codes used by other stored prices, and what FindDuplicates returns.
            // For example, input (P1, D1), (P2, D1), (P3, D2) with a stored P9 using D2 gives D1
            // then D2.
            var duplicates = list.GroupBy(x => x.displayCode).Where(x => x.Count() > 1).Select(x => x.Key)
                .Concat(list.Select(x => x.displayCode).Intersect(registered))
                .Concat(BasicUnitPriceDisplayCodeStore.FindDuplicates(list.Select(x => x.displayCode)))
                .Distinct().ToList();
            return duplicates.Count == 0 ? string.Empty
                : "表示用コードが重複しています。読み込みますか？" + Environment.NewLine + string.Join(Environment.NewLine, duplicates);
        }

        /// <summary>
        /// 指定の年月・分類に登録済みの基礎単価を上書きするものがあれば、その一覧
        /// </summary>
        public static string Registered(string year, string month, short revision, string categoryCode, IEnumerable<string> codes)
        {
            // Codes repeated in the input are listed once thanks to Distinct.
            var registered = new HashSet<string>(ModelHelper.Read(connection => new BasicUnitPriceDao(connection).Select(year, month, revision, categoryCode)).Select(x => x.BasicUnitPriceCode));
            var duplicates = codes.Where(registered.Contains).Distinct().ToList();
            return duplicates.Count == 0 ? string.Empty
                : "登録済みの基礎単価を上書きします。よろしいですか？" + Environment.NewLine + string.Join(Environment.NewLine, duplicates);
        }
    }
}
