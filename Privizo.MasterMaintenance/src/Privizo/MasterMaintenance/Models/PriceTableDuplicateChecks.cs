/*
 * Builds warning texts to show before yardstick, machine operation or construction package data is
 * loaded. Each check returns an empty string when it finds nothing. Otherwise it returns a heading
 * that contains the kind, followed by one offending code per line.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 歩掛・機械運転・施工パッケージを読み込む前の重複チェック（読み込みモデル共通）
    /// </summary>
    internal static class PriceTableDuplicateChecks
    {
        /// <summary>
        /// ファイル間でコードが重複していれば、そのコード
        /// </summary>
        public static string Codes(string kind, IEnumerable<string> codes)
        {
            // Any code that appears more than once across the files is listed once. For example,
            // codes A, B and A produce only "A".
            var duplicates = codes.GroupBy(x => x).Where(x => x.Count() > 1).Select(x => x.Key).ToList();
            return duplicates.Count == 0 ? string.Empty
                : $"{kind}コードが重複しています。" + Environment.NewLine + string.Join(Environment.NewLine, duplicates);
        }

        /// <summary>
        /// 表示用コードがファイル間、または同じ発注元分類の登録済みのほかのコードと重なれば、その一覧
        /// </summary>
        public static string DisplayCodes(string kind, IEnumerable<(string code, string displayCode)> loading, IEnumerable<(string code, string displayCode)> registered)
        {
            // Entries with an empty display code take no part in either display code check.
            var list = loading.Where(x => !string.IsNullOrEmpty(x.displayCode)).ToList();
            var codes = new HashSet<string>(list.Select(x => x.code));
            // Registered entries whose code is being loaded are excluded, so reloading a code with
            // its own display code is not reported. For example, loading (A,X) against registered
            // (A,X) and (B,Y) gives others {Y} and no warning, while loading (C,Y) reports Y.
            var others = new HashSet<string>(registered.Where(x => !codes.Contains(x.code)).Select(x => x.displayCode));
            var duplicates = list.GroupBy(x => x.displayCode).Where(x => x.Count() > 1).Select(x => x.Key)
                .Concat(list.Select(x => x.displayCode).Where(others.Contains)).Distinct().ToList();
            return duplicates.Count == 0 ? string.Empty
                : $"{kind}の表示用コードが重複しています。読み込みますか？" + Environment.NewLine + string.Join(Environment.NewLine, duplicates);
        }

        /// <summary>
        /// 登録済みのコードを上書きするものがあれば、その一覧
        /// </summary>
        public static string Registered(string kind, IEnumerable<string> loading, IEnumerable<string> registered)
        {
            var set = new HashSet<string>(registered);
            // Distinct lists each overwritten code once, even if it appears in several files.
            var duplicates = loading.Where(set.Contains).Distinct().ToList();
            return duplicates.Count == 0 ? string.Empty
                : $"登録済みの{kind}を上書きします。よろしいですか？" + Environment.NewLine + string.Join(Environment.NewLine, duplicates);
        }
    }
}
