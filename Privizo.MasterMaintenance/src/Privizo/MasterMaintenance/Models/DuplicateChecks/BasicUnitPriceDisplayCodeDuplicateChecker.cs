/*
 * Warns when a basic unit price category being added shares display codes with the categories
 * already registered. GetAlertMessage reads the new category's prices and keeps their non-empty
 * display codes in a set. It then reads each registered category's prices and reports every price
 * whose display code is in that set. An empty string means no overlap; otherwise it returns a
 * confirmation prompt followed by one line per hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MasterMaintenance.Entities;

namespace Privizo.MasterMaintenance.Models.DuplicateChecks
{
    /// <summary>
    /// 単価区分に基礎単価分類を加えるときの、表示用コードの重複チェック
    /// </summary>
    public class BasicUnitPriceDisplayCodeDuplicateChecker
    {
        private readonly string year;
        private readonly string month;
        private readonly short revision;
        private readonly string categoryCode;
        private readonly UnitPriceKindToBasicUnitPriceCategory[] registered;

        public BasicUnitPriceDisplayCodeDuplicateChecker(string year, string month, short revision, string categoryCode, UnitPriceKindToBasicUnitPriceCategory[] registered)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.categoryCode = categoryCode;
            this.registered = registered;
        }

        /// <summary>
        /// 登録済みの基礎単価分類と重なる表示用コードがあれば、その一覧（なければ空）
        /// </summary>
        public string GetAlertMessage()
        {
            var messages = ModelHelper.Read(connection =>
            {
                var dao = new BasicUnitPriceDao(connection);
                // Null and empty display codes are dropped from the set, so prices without a code
                // never count as duplicates.
                var codes = new HashSet<string>(dao.Select(year, month, revision, categoryCode).Select(x => x.BasicUnitPriceDisplayCode).Where(x => !string.IsNullOrEmpty(x)));
                var result = new List<string>();
                foreach (var category in registered)
                {
                    foreach (var price in dao.Select(category.BasicUnitPriceYear, category.BasicUnitPriceMonth, category.BasicUnitPriceRevision, category.BasicUnitPriceCategoryCode)
                        .Where(x => codes.Contains(x.BasicUnitPriceDisplayCode)))
                    {
                        // Each hit becomes one line of the form category code：display code（name）.
                        // A code shared with two registered categories yields two lines.
                        result.Add($"{category.BasicUnitPriceCategoryCode}：{price.BasicUnitPriceDisplayCode}（{price.BasicUnitPriceName}）");
                    }
                }
                return result;
            });

            return messages.Count == 0 ? string.Empty
                : "表示用コードが登録済みの基礎単価と重複しています。追加しますか？" + Environment.NewLine + string.Join(Environment.NewLine, messages);
        }
    }
}
