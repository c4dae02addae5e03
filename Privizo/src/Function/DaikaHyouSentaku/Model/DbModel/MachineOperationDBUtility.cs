/*
 * Loads machine-operation cost tables, either from per-period database files or from the
 * user-defined tables in OriginalPriceTableDbContext. The five period fields of a key (Year,
 * Month, Revision, OrdererCategoryCode, StandardCategoryCode) select the file, and PriceTableCode
 * selects the table inside it. The batch loader groups keys by period so each file is opened once.
 * For every table it reads the main record and nine child sets and bundles them into
 * MachineOperationData. User-defined tables get only the main record, with empty child sets, plus
 * a stack type chosen by the caller. The single-item methods wrap the batch methods and take their
 * first result.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Privizo.Core.StackData;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.DbModel
{
    public static class MachineOperationDBUtility
    {
        /// <summary>
        /// 施工単価表を構成する機械経費を取得する
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static IEnumerable<UnitPriceTableConstitutionEntity> GetMachineOperationUnitPriceTableConstitutions(PriceTablePrimaryKeyEntity key)
        {
            using (var db = new MachineOperationUnitPriceTableConstitutionExtensionDBLibrary(new MachineOperationDBFile(key.Year, key.Month, key.Revision, key.OrdererCategoryCode, key.StandardCategoryCode)))
            {
                // All three sets are read for the whole table code, then joined in memory by
                // ConstitutionSequence.
                var constitutions = db.SelectConstitutions(key.PriceTableCode);
                var freeLoanMachies = db.SelectFreeLoanMachinePrices(key.PriceTableCode);
                var suppliedGoods = db.SelectSuppliedGoods(key.PriceTableCode);

                // For each constitution, this pairs the first free-loan machine price with the
                // same ConstitutionSequence (null if there is none) with every supplied good of
                // that sequence. The results are ordered by DisplayOrder, and ToArray builds them
                // while the library is still open.
                return constitutions.Select(x => { return new UnitPriceTableConstitutionEntity(x, freeLoanMachies.FirstOrDefault(y => { return y.ConstitutionSequence == x.ConstitutionSequence; }), suppliedGoods.Where(y => { return y.ConstitutionSequence == x.ConstitutionSequence; })); }).OrderBy(x => { return x.DisplayOrder; }).ToArray();
            }
        }

        /// <summary>
        /// 施工単価表を構成する機械経費の集計内訳を読み込む
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static IEnumerable<MachineOperationUnitPriceTableConstitutionAggregateDBEntity> GetMachineOperationConstitutionAggregates(PriceTablePrimaryKeyEntity key)
        {
            using (var db = new MachineOperationUnitPriceTableConstitutionAggregateDBLibrary(key.Year, key.Month, key.Revision, key.OrdererCategoryCode, key.StandardCategoryCode))
            {
                // ToArray reads the rows before the library is disposed.
                return db.Select(key.PriceTableCode).ToArray();
            }
        }

        /// <summary>
        /// 施工単価表を構成する機械経費の集計内訳を読み込む
        /// </summary>
        /// <param name="machineOperationCode"></param>
        /// <returns></returns>
        public static IEnumerable<MachineOperationUnitPriceTableConstitutionAggregateDBEntity> GetOriginalMachineOperationConstitutionAggregates(string machineOperationCode)
        {
            using (var db = new OriginalPriceTableDbContext())
            {
                // The PriceTableCode filter runs in SQL. ToMachineOperation is applied only after
                // ToArray, because it runs in memory on materialised rows.
                return db.OriginalPriceTableUnitPriceTableConstitutionAggregates.Where(x => x.PriceTableCode == machineOperationCode).ToArray().Select(x => x.ToMachineOperation()).ToArray();
            }
        }

        /// <summary>
        /// 機械経費データを取得する
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static MachineOperationData GetMachineOperation(PriceTablePrimaryKeyEntity key)
        {
            // First throws InvalidOperationException when the batch skips the key, either because
            // the period file is missing or because the code has no main record.
            return GetMachineOperations(new[] { key }).First();
        }

        /// <summary>
        /// 機械経費データを取得する
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        public static IEnumerable<MachineOperationData> GetMachineOperations(IEnumerable<PriceTablePrimaryKeyEntity> keys)
        {
            var results = new List<MachineOperationData>();

            // ValueTuple compares component by component, so keys sharing all five period fields
            // fall into one group. Example: three keys, two with revision 1 and one with revision
            // 2, form two groups and open two files. GroupBy keeps the order in which groups first
            // appear.
            var keysLevels = keys.GroupBy(x => { return (x.Year, x.Month, x.Revision, x.OrdererCategoryCode, x.StandardCategoryCode); }).ToArray();
            foreach (var keysLevel in keysLevels)
            {
                (string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode) = keysLevel.Key;

                var mMachineOperationDBFile = new MachineOperationDBFile(year, month, revision, ordererCategoryCode, standardCategoryCode);
                // A missing file silently drops every key in its group, so the result can hold
                // fewer items than keys were passed in.
                if (!File.Exists(mMachineOperationDBFile.DatabaseFilePath)) continue;

                using (var db = new MachineOperationCommonDBLibrary(year, month, revision, ordererCategoryCode, standardCategoryCode))
                {
                    // Keys are visited in their input order within the group. The overall result
                    // order therefore follows the grouping, not the caller's sequence.
                    foreach (var key in keysLevel.Select(x => { return x; }))
                    {
                        var priceTableCode = key.PriceTableCode;

                        var machineOperation = db.SelectMachineOperation(priceTableCode);
                        // With no main record, the key is skipped before any child query runs.
                        if (machineOperation == null) continue;

                        // Each child set is materialised with ToArray so it stays readable after
                        // the library is disposed at the end of the using block.
                        var machineOperationRemarkses = db.SelectRemarks(priceTableCode).ToArray();
                        var machineOperationConditionAggregateSettings = db.SelectAggregates(priceTableCode).ToArray();
                        var machineOperationCorrections = db.SelectCorrections(priceTableCode).ToArray();
                        var machineOperationConditions = db.SelectConditions(priceTableCode).ToArray();
                        var machineOperationConditionInheritedConditions = db.SelectInheritations(priceTableCode).ToArray();
                        var machineOperationConditionDisableConditions = db.SelectDisables(priceTableCode).ToArray();
                        var machineOperationCorrectionConditions = db.SelectCorrectionConditions(priceTableCode).ToArray();
                        var machineOperationConditionMaterialSelections = db.SelectMaterials(priceTableCode).ToArray();
                        var machineOperationConditionDeployments = db.SelectConditionDeployments(priceTableCode).ToArray();

                        results.Add(new MachineOperationData(key, machineOperation, machineOperationRemarkses, machineOperationConditionAggregateSettings, machineOperationCorrections, machineOperationConditions, machineOperationConditionInheritedConditions, machineOperationConditionDisableConditions, machineOperationCorrectionConditions, machineOperationConditionMaterialSelections, machineOperationConditionDeployments));
                    }
                }
            }

            // Duplicate keys are not collapsed, so they produce duplicate entries.
            return results.ToArray();
        }

        /// <summary>
        /// 機械経費データを取得する
        /// </summary>
        /// <param name="priceTableCode"></param>
        /// <param name="isSpecial"></param>
        /// <returns></returns>
        public static MachineOperationData GetOriginalMachineOperation(string priceTableCode, bool isSpecial)
        {
            // First throws InvalidOperationException when the code has no user-defined table.
            return GetOriginalMachineOperations(new[] { priceTableCode }, isSpecial).First();
        }

        /// <summary>
        /// 機械経費データを取得する
        /// </summary>
        /// <param name="priceTableCodes"></param>
        /// <param name="isSpecial"></param>
        /// <returns></returns>
        public static IEnumerable<MachineOperationData> GetOriginalMachineOperations(IEnumerable<string> priceTableCodes, bool isSpecial)
        {
            // isSpecial only selects which StackType the results are tagged with; the lookup
            // itself is the same.
            var stackType = isSpecial ? StackType.原価積上_独自_機械経費 : StackType.原価積上_機械経費;
            var results = new List<MachineOperationData>();

            using (var db = new OriginalPriceTableDbContext())
            {
                // One context serves all codes, but each code is a separate query. Duplicate codes
                // yield duplicate results, and unknown codes are skipped.
                foreach (var priceTableCode in priceTableCodes)
                {
                    var orignalMachineOperation = db.OriginalPriceTables.FirstOrDefault(x=> x.PriceTableCode== priceTableCode);
                    // Only the main record exists for these tables, so all nine child collections
                    // are passed as empty sequences rather than null.
                    if (orignalMachineOperation != null) results.Add(new MachineOperationData(stackType, priceTableCode, orignalMachineOperation, Enumerable.Empty<MachineOperationRemarksDBEntity>(), Enumerable.Empty<ExpenseKindAggregateSettingDBEntity>(), Enumerable.Empty<MachineOperationToCorrectionDBEntity>(), Enumerable.Empty<MachineOperationConditionExtensionDBEntity>(), Enumerable.Empty<MachineOperationConditionInheritedConditionDBEntity>(), Enumerable.Empty<MachineOperationConditionDisableConditionDBEntity>(), Enumerable.Empty<MachineOperationCorrectionConditionDBEntity>(), Enumerable.Empty<MachineOperationConditionMaterialSelectionDBEntity>(), Enumerable.Empty<MachineOperationConditionDeploymentDBEntity>()));
                }

                return results.ToArray();
            }
        }
    }
}
