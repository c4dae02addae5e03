/*
 * Finds display codes that clash between price tables built from yardstick and construction
 * package rows, and turns the clashes into a confirmation prompt. Each constructor only stores a
 * delegate in check; no query runs until GetAlertMessage passes it to ModelHelper.Read and joins
 * the returned lines. One constructor compares a price table being added to a unit price kind
 * against those already registered. The other compares, within one price table kind, either
 * yardsticks with construction packages or yardstick standard categories with each other. An empty
 * result means no clash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models.DuplicateChecks
{
    /// <summary>
    /// 代価表（歩掛・施工パッケージ）の表示用コードの重複チェック
    /// </summary>
    public class PriceTableDisplayCodeDuplicateChecker
    {
        private readonly Func<MySqlConnection, List<string>> check;

        /// <summary>
        /// 単価区分に代価表を加えるとき：加える代価表と登録済みの代価表の間の重複
        /// </summary>
        public PriceTableDisplayCodeDuplicateChecker(string year, string month, short revision, string ordererCategoryCode, List<UnitPriceKindToPriceTableDBEntity> registered)
        {
            check = connection =>
            {
                var added = DisplayCodes(connection, new PriceTableKindDao(connection).Select(year, month, revision, ordererCategoryCode));
                var messages = new List<string>();
                // Registered entries with the same year, month, revision and orderer category as
                // the added table are skipped, so the table is not compared with itself.
                foreach (var priceTable in registered.Where(x => !(x.PriceTableYear == year && x.PriceTableMonth == month && x.PriceTableRevision == revision && x.PriceTableOrdererCategoryCode == ordererCategoryCode)))
                {
                    var codes = DisplayCodes(connection, new PriceTableKindDao(connection).Select(priceTable.PriceTableYear, priceTable.PriceTableMonth, priceTable.PriceTableRevision, priceTable.PriceTableOrdererCategoryCode));
                    // Intersect yields each shared code once per registered table. For example,
                    // added {A, B} against registered {B, C} gives one line, orderer code：B.
                    messages.AddRange(added.Intersect(codes).Select(code => $"{priceTable.PriceTableOrdererCategoryCode}：{code}"));
                }
                return messages;
            };
        }

        /// <summary>
        /// 代価表種類を登録するとき：歩掛と施工パッケージの間（None）、または歩掛の基準分類の間（Yardstick）の重複
        /// </summary>
        public PriceTableDisplayCodeDuplicateChecker(PriceTableKindDBEntity entity, PriceTableKindCheckType checkType)
        {
            check = connection =>
            {
                var yardsticks = Yardsticks(connection, entity);
                if (checkType == PriceTableKindCheckType.Yardstick)
                {
                    // A code is reported only when it appears under more than one distinct
                    // standard category. The same code repeated within one category does not
                    // count.
                    return yardsticks.GroupBy(x => x.YardstickDisplayCode).Where(x => x.Select(y => y.YardstickStandardCategoryCode).Distinct().Count() > 1)
                        .Select(x => $"歩掛：{x.Key}").ToList();
                }
                var packages = new HashSet<string>(Packages(connection, entity).Select(x => x.ConstructionPackageDisplayCode));
                return yardsticks.Select(x => x.YardstickDisplayCode).Where(packages.Contains).Distinct().Select(code => $"歩掛・施工パッケージ：{code}").ToList();
            };
        }

        /// <summary>
        /// 重複があれば確認メッセージ（なければ空）
        /// </summary>
        public string GetAlertMessage()
        {
            var messages = ModelHelper.Read(check);
            return messages.Count == 0 ? string.Empty
                : "表示用コードが重複しています。続けますか？" + Environment.NewLine + string.Join(Environment.NewLine, messages);
        }

        /// <summary>
        /// A null kind, or a kind without a yardstick year, yields an empty list, so a price table
        /// with only the package side contributes no yardstick codes. Blank display codes are
        /// dropped in both helpers.
        /// </summary>
        private static List<YardstickDBEntity> Yardsticks(MySqlConnection connection, PriceTableKindDBEntity kind) =>
            kind?.YardstickYear == null ? new List<YardstickDBEntity>()
                : new YardstickDao(connection).Select(kind.YardstickYear, kind.YardstickMonth, kind.YardstickRevision, kind.PriceTableOrdererCategoryCode).Where(x => !string.IsNullOrEmpty(x.YardstickDisplayCode)).ToList();

        private static List<ConstructionPackageDBEntity> Packages(MySqlConnection connection, PriceTableKindDBEntity kind) =>
            kind?.ConstructionPackageYear == null ? new List<ConstructionPackageDBEntity>()
                : new ConstructionPackageDao(connection).Select(kind.ConstructionPackageYear, kind.ConstructionPackageMonth, kind.ConstructionPackageRevision, kind.PriceTableOrdererCategoryCode).Where(x => !string.IsNullOrEmpty(x.ConstructionPackageDisplayCode)).ToList();

        private static HashSet<string> DisplayCodes(MySqlConnection connection, PriceTableKindDBEntity kind) =>
            new HashSet<string>(Yardsticks(connection, kind).Select(x => x.YardstickDisplayCode).Concat(Packages(connection, kind).Select(x => x.ConstructionPackageDisplayCode)));
    }
}
