/*
 * Loads unit-price tables and their child data by key. Period-based lookups read from per-period
 * database libraries, and user-owned tables are read from OriginalPriceTableDbContext.
 * GetYardsticks groups the keys by their five period fields so that each period's library is
 * opened once per group. A group is skipped whole when its database file is absent, and a key
 * whose table is not found is dropped, so results can be fewer than the keys given. The single-key
 * helpers wrap the batch methods and take First, which throws when nothing came back. Queries are
 * forced with ToArray inside their using blocks.
 */
using Privizo.Core.StackData;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.DbModel
{
    public static class YardstickDBUtility
    {

        /// <summary>
        /// Pairs each constitution row with the first free-loan machine price and all supplied
        /// goods that share its ConstitutionSequence, then orders the result by DisplayOrder.
        /// </summary>
        public static IEnumerable<UnitPriceTableConstitutionEntity> GetYardstickUnitPriceTableConstitutions(PriceTablePrimaryKeyEntity key)
        {

            using (var constitutionDBLibrary = new YardstickUnitPriceTableConstitutionExtensionDBLibrary(new YardstickDBFile(key.Year, key.Month, key.Revision, key.OrdererCategoryCode, key.StandardCategoryCode)))
            {

                var constitutions = constitutionDBLibrary.SelectConstitutions(key.PriceTableCode);

                // Both lists are read once and matched in memory. For example, constitutions with
                // sequences 1, 2 and 3 and supplied goods at 1, 1 and 3 give the first
                // constitution two goods, the second none and the third one.
                var freeLoanMachines = constitutionDBLibrary.SelectFreeLoanMachinePrices(key.PriceTableCode);
                var suppliedGoods = constitutionDBLibrary.SelectSuppliedGoods(key.PriceTableCode);

                return constitutions
                    .Select(x => new UnitPriceTableConstitutionEntity(x, freeLoanMachines.FirstOrDefault(y => y.ConstitutionSequence == x.ConstitutionSequence), suppliedGoods.Where(y => y.ConstitutionSequence == x.ConstitutionSequence)))
                    .OrderBy(x => x.DisplayOrder)
                    .ToArray();
            }
        }

        /// <summary>
        /// 予定価格データセットに対して構成集計情報を取得
        /// </summary>
        public static IEnumerable<YardstickUnitPriceTableConstitutionAggregateDBEntity> GetYardstickConstitutionAggregates(PriceTablePrimaryKeyEntity key)
        {
            using (var db = new YardstickUnitPriceTableConstitutionAggregateDBLibrary(key.Year, key.Month, key.Revision, key.OrdererCategoryCode, key.StandardCategoryCode))
            {
                return db.Select(key.PriceTableCode).ToArray();
            }

        }

        /// <summary>
        /// 独立単価表に対して構成集計情報を取得
        /// </summary>
        public static IEnumerable<YardstickUnitPriceTableConstitutionAggregateDBEntity> GetOriginalYardstickConstitutionAggregates(string yardstickCode)
        {

            using (var db = new OriginalPriceTableDbContext())
            {
                // The first ToArray loads the matching rows, so ToYardstick runs in memory on
                // loaded entities rather than inside the query.
                return db.OriginalPriceTableUnitPriceTableConstitutionAggregates.Where(x => x.PriceTableCode == yardstickCode).ToArray()
                    .Select(x => x.ToYardstick()).ToArray();
            }
        }

        public static YardstickData GetYardstick(PriceTablePrimaryKeyEntity key)
        {
            // First throws InvalidOperationException when the period's file is missing or the code
            // has no table, because GetYardsticks then returns nothing.
            return GetYardsticks(new PriceTablePrimaryKeyEntity[] { key }).First();
        }
        public static IEnumerable<YardstickData> GetYardsticks(IEnumerable<PriceTablePrimaryKeyEntity> keys)
        {
            List<YardstickData> result = new List<YardstickData>();

            // The group key is a value tuple, which compares by field values. Keys for tables A
            // and B in one period plus C in another therefore form two groups, and two libraries
            // are opened.
            foreach (var kvp in keys.GroupBy(x => (x.Year, x.Month, x.Revision, x.OrdererCategoryCode, x.StandardCategoryCode)).ToArray())
            {
                var (year, month, revision, ordererCategoryCode, standardCategoryCode) = kvp.Key;

                // The file object is used only for its path in the existence check; the library
                // below is built from the same five values.
                var dbFile = new YardstickDBFile(year, month, revision, ordererCategoryCode, standardCategoryCode);

                // 予定価格データベースファイルのパスを取得
                // データファイルが存在しなければスキップ
                if (!System.IO.File.Exists(dbFile.DatabaseFilePath))
                    continue;

                using (var dbLibrary = new YardstickCommonDBLibrary(year, month, revision, ordererCategoryCode, standardCategoryCode))
                {
                    foreach (var key in kvp)
                    {
                        var priceTableCode = key.PriceTableCode;

                        var constitution = dbLibrary.SelectYardstick(priceTableCode);
                        // A code missing from this period's database is skipped, so output order
                        // and count need not match the keys.
                        if (constitution == null)
                            continue;

                        var unitPriceTable = dbLibrary.SelectUnitPriceTable(priceTableCode);
                        // Each child set is materialized at once, so the YardstickData holds
                        // arrays that are filled before the library is disposed.
                        var remarks = dbLibrary.SelectRemarks(priceTableCode)
                            .ToArray();
                        var aggregates = dbLibrary.SelectAggregates(priceTableCode)
                            .ToArray();
                        var toCorrections = dbLibrary.SelectCorrections(priceTableCode)
                            .ToArray();
                        var conditions = dbLibrary.SelectConditions(priceTableCode)
                            .ToArray();
                        var inheritations = dbLibrary.SelectInheritations(priceTableCode)
                            .ToArray();
                        var disables = dbLibrary.SelectDisables(priceTableCode)
                            .ToArray();
                        var corrections = dbLibrary.SelectCorrectionConditions(priceTableCode)
                            .ToArray();
                        var materials = dbLibrary.SelectMaterials(priceTableCode)
                            .ToArray();
                        var deployments = dbLibrary.SelectConditionDeployments(priceTableCode)
                            .ToArray();


                        // The original key is stored with the data, so callers can tell which
                        // period and code each result came from.
                        result.Add(new YardstickData(key, constitution, unitPriceTable, remarks, aggregates, toCorrections, conditions, inheritations, disables, corrections, materials, deployments));
                    }
                }
            }

            return result.ToArray();
        }
        public static YardstickData GetOriginalYardstick(string priceTableCode, bool isSpecial)
        {
            // As with GetYardstick, First throws when the code has no stored table.
            return GetOriginalYardsticks(new [] { priceTableCode }, isSpecial).First();
        }
        public static IEnumerable<YardstickData> GetOriginalYardsticks(IEnumerable<string> priceTableCodes, bool isSpecial)
        {
            // isSpecial only chooses the stack type stamped on each result; the same store is read
            // either way.
            var stackType = isSpecial ? StackType.SpecialOriginalBook : StackType.CommonOriginalBook;
            var result = new List<YardstickData>();

            using (var db = new OriginalPriceTableDbContext())
            {
                foreach (var priceTableCode in priceTableCodes)
                {

                    // One query per code; a code with no stored table is left out of the result.
                    var constitution = db.OriginalPriceTables.FirstOrDefault(x => x.PriceTableCode == priceTableCode);
                    if (constitution == null)
                        continue;

                    // User tables supply only their header row here; every child collection is
                    // passed empty to YardstickData.
                    var remarks = Enumerable.Empty<YardstickRemarksDBEntity>();
                    var aggregates = Enumerable.Empty<ExpenseKindAggregateSettingDBEntity>();
                    var toCorrections = Enumerable.Empty<YardstickToCorrectionDBEntity>();
                    var conditions = Enumerable.Empty<YardstickConditionExtensionDBEntity>();
                    var inheritations = Enumerable.Empty<YardstickConditionInheritedConditionDBEntity>();
                    var disables = Enumerable.Empty<YardstickConditionDisableConditionDBEntity>();
                    var corrections = Enumerable.Empty<YardstickCorrectionConditionDBEntity>();
                    var materials = Enumerable.Empty<YardstickConditionMaterialSelectionDBEntity>();
                    var deployments = Enumerable.Empty<YardstickConditionDeploymentDBEntity>();


                    result.Add(new YardstickData(stackType, priceTableCode, constitution, remarks, aggregates, toCorrections, conditions, inheritations, disables, corrections, materials, deployments));
                }
            }

            return result.ToArray();
        }
    }
}
