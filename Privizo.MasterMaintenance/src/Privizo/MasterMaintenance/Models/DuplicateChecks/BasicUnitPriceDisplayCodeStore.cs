/*
 * Holds, in one static dictionary shared by all callers, the non-empty display codes of basic unit
 * price categories, keyed by version and category code, for FindDuplicates to check codes against.
 * Both Create overloads clear the dictionary first and then fill it. One collects the other
 * categories that share a unit price kind with a given category; the other collects every category
 * linked to one given unit price kind. Add and Remove adjust single entries afterwards, and the
 * contents last until the next Reset or Create.
 */
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;

namespace Privizo.MasterMaintenance.Models.DuplicateChecks
{
    /// <summary>
    /// 同じ単価区分で使われている基礎単価の表示用コード（基礎単価分類ごと）
    /// </summary>
    public static class BasicUnitPriceDisplayCodeStore
    {
        private static readonly Dictionary<(string, string, short, string), HashSet<string>> displayCodes = new Dictionary<(string, string, short, string), HashSet<string>>();

        public static void Reset()
        {
            displayCodes.Clear();
        }

        /// <summary>
        /// 指定の基礎単価分類と同じ単価区分に登録されている、ほかの基礎単価分類の表示用コードを集めます。
        /// </summary>
        public static void Create(string year, string month, short revision, string categoryCode)
        {
            Reset();
            var key = (year, month, revision, categoryCode);
            var links = ModelHelper.Read(connection => new UnitPriceKindToBasicUnitPriceDao(connection).SelectAll().ToList());
            // First pass: find the unit price kinds (district, year, month, revision) that link to
            // the given category. For example, if kinds K1 and K2 link to it, a category linked
            // only to K2 is still collected below.
            var kinds = links.Where(x => (x.BasicUnitPriceYear, x.BasicUnitPriceMonth, x.BasicUnitPriceRevision, x.BasicUnitPriceCategoryCode) == key)
                .Select(x => (x.UnitPriceDistrictCode, x.UnitPriceYear, x.UnitPriceMonth, x.UnitPriceRevision)).ToList();
            foreach (var link in links.Where(x => kinds.Contains((x.UnitPriceDistrictCode, x.UnitPriceYear, x.UnitPriceMonth, x.UnitPriceRevision))))
            {
                // The given category itself is skipped, so its own codes are not stored as
                // duplicates of itself.
                if ((link.BasicUnitPriceYear, link.BasicUnitPriceMonth, link.BasicUnitPriceRevision, link.BasicUnitPriceCategoryCode) != key)
                {
                    Add(link.BasicUnitPriceYear, link.BasicUnitPriceMonth, link.BasicUnitPriceRevision, link.BasicUnitPriceCategoryCode);
                }
            }
        }

        /// <summary>
        /// 単価区分に登録されている基礎単価分類の表示用コードを集めます。
        /// </summary>
        public static void Create(string unitPriceDistrictCode, string year, string month, short revision)
        {
            Reset();
            var links = ModelHelper.Read(connection => new UnitPriceKindToBasicUnitPriceDao(connection).Select(unitPriceDistrictCode, year, month, revision).ToList());
            foreach (var link in links)
            {
                Add(link.BasicUnitPriceYear, link.BasicUnitPriceMonth, link.BasicUnitPriceRevision, link.BasicUnitPriceCategoryCode);
            }
        }

        public static void Add(string year, string month, short revision, string categoryCode)
        {
            // The indexer assignment replaces any earlier set under the same key, so adding a
            // category twice keeps one fresh set instead of throwing.
            displayCodes[(year, month, revision, categoryCode)] = new HashSet<string>(
                ModelHelper.Read(connection => new BasicUnitPriceDao(connection).Select(year, month, revision, categoryCode))
                    .Select(x => x.BasicUnitPriceDisplayCode).Where(x => !string.IsNullOrEmpty(x)));
        }

        public static void Remove(string year, string month, short revision, string categoryCode)
        {
            displayCodes.Remove((year, month, revision, categoryCode));
        }

        /// <summary>
        /// 集めた表示用コードのうち、指定のものと重なるもの
        /// </summary>
        public static IEnumerable<string> FindDuplicates(IEnumerable<string> codes)
        {
            return codes.Where(code => displayCodes.Values.Any(set => set.Contains(code))).Distinct().ToList();
        }
    }
}
