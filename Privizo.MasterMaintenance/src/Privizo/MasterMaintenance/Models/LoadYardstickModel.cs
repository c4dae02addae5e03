/*
 * Loads yardstick master data from Excel workbooks into MariaDB, one yardstick per file, and
 * copies a whole yardstick set from one year, month, revision and category pair to another. A
 * shared PriceTableDataHelper builds the key dictionaries and maps Excel items to entities. The
 * destination keys sit in dest, the parsed workbooks in excels and the copy-source keys in source.
 * The duplicate checks compare workbook codes with each other and with rows already registered
 * under the destination keys. Load then writes each yardstick and its dependent rows inside one
 * Write callback, and Duplicate hands both key sets to the helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;
using Privizo.MasterMaintenance.Models.DuplicateChecks;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 歩掛読み込みのモデル（1ファイル1歩掛）と、歩掛の複製
    /// </summary>
    public class LoadYardstickModel : IDuplicateCheckableLoadModel
    {
        /// <summary>
        /// Built once from the name Yardstick and the names of the related tables that Load fills;
        /// Keys, Delete, Duplicate and the static Map all go through it.
        /// </summary>
        private static readonly PriceTableDataHelper Data = new PriceTableDataHelper("Yardstick",
            "", "Remarks", "Condition", "ConditionInputValue", "ConditionSelectionValue", "ConditionDisableCondition", "ConditionInheritedCondition",
            "ConditionMaterialSelection", "CorrectionCondition", "UnitPriceTable", "UnitPriceTableConstitution", "UnitPriceTableConstitutionQuantity",
            "UnitPriceTableConstitutionUnitPrice", "UnitPriceTableConstitutionPrice", "UnitPriceTableConstitutionRate", "UnitPriceTableConstitutionAggregate",
            "FreeLoanMachinePrice", "UnitPriceTableRemarks", "SuppliedGoodsSelection", "ConditionDeployment");

        /// <summary>
        /// Copy-source keys, set only by the copying constructor, so Duplicate needs that
        /// constructor.
        /// </summary>
        private readonly Dictionary<string, object> source;
        /// <summary>
        /// Destination keys, set by both constructors; the code reads the five Yardstick key
        /// columns from it, the revision as a short.
        /// </summary>
        private readonly Dictionary<string, object> dest;
        /// <summary>
        /// Parsed workbooks, one yardstick each; set only by the loading constructor, so Load and
        /// the three duplicate checks need that constructor.
        /// </summary>
        private readonly List<YardstickExcel> excels;
        private readonly int userCode;

        /// <summary>
        /// Every path is opened with the same Excel version.
        /// </summary>
        public LoadYardstickModel(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode, List<string> paths, YardstickExcelVersion excelVersion, int userCode)
        {
            dest = Data.Keys(year, month, revision, ordererCategoryCode, standardCategoryCode);
            excels = paths.Select(path => new YardstickExcel(path, excelVersion)).ToList();
            this.userCode = userCode;
        }

        public LoadYardstickModel(string sourceYear, string sourceMonth, short sourceRevision, string sourceOrdererCategoryCode, string sourceStandardCategoryCode,
            string destYear, string destMonth, short destRevision, string destOrdererCategoryCode, string destStandardCategoryCode, int userCode)
        {
            source = Data.Keys(sourceYear, sourceMonth, sourceRevision, sourceOrdererCategoryCode, sourceStandardCategoryCode);
            dest = Data.Keys(destYear, destMonth, destRevision, destOrdererCategoryCode, destStandardCategoryCode);
            this.userCode = userCode;
        }

        /// <summary>
        /// Reads yardsticks under the destination year, month, revision and orderer category. The
        /// standard category is not passed, so rows of every standard category under those keys
        /// come back, and callers filter further where needed. Each call does a fresh read.
        /// </summary>
        private List<YardstickDBEntity> Registered() =>
            ModelHelper.Read(connection => new YardstickDao(connection).Select((string)dest["YardstickYear"], (string)dest["YardstickMonth"], (short)dest["YardstickRevision"], (string)dest["YardstickOrdererCategoryCode"]));

        /// <summary>
        /// Compares the workbooks' yardstick codes with one another only; no database read.
        /// </summary>
        public string DuplicateCheckExcelCode() => PriceTableDuplicateChecks.Codes("歩掛", excels.Select(x => x.Yardstick.YardstickCode));

        /// <summary>
        /// Pairs each code with its display code, both from the workbooks and from Registered.
        /// Registered spans all standard categories of the destination orderer category, so the
        /// registered side includes rows outside the destination standard category.
        /// </summary>
        public string DuplicateCheckExcelDisplayCode() =>
            PriceTableDuplicateChecks.DisplayCodes("歩掛", excels.Select(x => (x.Yardstick.YardstickCode, x.Yardstick.YardstickDisplayCode)),
                Registered().Select(x => (x.YardstickCode, x.YardstickDisplayCode)));

        /// <summary>
        /// Narrows Registered to the destination standard category in memory, so only codes already
        /// present in that exact destination count as registered.
        /// </summary>
        public string DuplicateCheck() =>
            PriceTableDuplicateChecks.Registered("歩掛", excels.Select(x => x.Yardstick.YardstickCode),
                Registered().Where(x => x.YardstickStandardCategoryCode == (string)dest["YardstickStandardCategoryCode"]).Select(x => x.YardstickCode));

        public void Load()
        {
            // Taken once, so every Map call in this load stamps the same time.
            var now = DateTime.Now;
            ModelHelper.Write((connection, transaction) =>
            {
                foreach (var excel in excels)
                {
                    var code = excel.Yardstick.YardstickCode;
                    // Row keys for this yardstick: the five destination values plus its code;
                    // every table below starts from these.
                    var keys = Data.Keys((string)dest["YardstickYear"], (string)dest["YardstickMonth"], (short)dest["YardstickRevision"], (string)dest["YardstickOrdererCategoryCode"], (string)dest["YardstickStandardCategoryCode"], code);
                    // Copies keys before adding one column, so a per-row sequence or display order
                    // never leaks into the shared keys or into another row.
                    Dictionary<string, object> With(string name, object value) => new Dictionary<string, object>(keys) { [name] = value };
                    // Maps an Excel item to entity T using the given key dictionary, or keys when
                    // none is given, plus userCode and now.
                    T Map<T>(object item, Dictionary<string, object> values = null) where T : MariaDB.DBEntities.Bases.CommonColumnDBEntity, new() => PriceTableDataHelper.Map<T>(item, values ?? keys, userCode, now);

                    // The helper's Delete runs for this code before anything is inserted. The
                    // yardstick row then goes through InsertOnDuplicateKeyUpdate, so an existing
                    // row with the same key is updated, while every dependent table below uses
                    // plain Insert.
                    Data.Delete(connection, keys, code);
                    new YardstickDao(connection).InsertOnDuplicateKeyUpdate(Map<YardstickDBEntity>(excel.Yardstick));
                    var remarksDao = new YardstickRemarksDao(connection);
                    // Sequences are 1-based and restart per table: ++sequence gives 1 to the first
                    // row, so three remarks get 1, 2 and 3. The same short is reset for disable
                    // conditions, correction conditions and unit price table remarks.
                    short sequence = 0;
                    foreach (var remarks in excel.YardstickRemarks)
                    {
                        remarksDao.Insert(Map<YardstickRemarksDBEntity>(remarks, With("YardstickRemarksSequence", ++sequence)));
                    }
                    var conditionDao = new YardstickConditionDao(connection);
                    var inputDao = new YardstickConditionInputValueDao(connection);
                    var selectionDao = new YardstickConditionSelectionValueDao(connection);
                    // Display order, a long, counts from 1 in workbook order and is reset for
                    // material selections and constitutions.
                    long order = 0;
                    foreach (var condition in excel.YardstickConditions)
                    {
                        conditionDao.Insert(Map<YardstickConditionDBEntity>(condition, With("DisplayOrder", ++order)));
                        // Each condition always gets an input value row; it gets a selection value
                        // row only when SelectionValue is neither null nor empty.
                        inputDao.Insert(Map<YardstickConditionInputValueDBEntity>(condition));
                        if (!string.IsNullOrEmpty(condition.SelectionValue))
                        {
                            selectionDao.Insert(Map<YardstickConditionSelectionValueDBEntity>(condition));
                        }
                    }
                    var disableDao = new YardstickConditionDisableConditionDao(connection);
                    sequence = 0;
                    foreach (var disable in excel.YardstickConditionDisableConditions)
                    {
                        disableDao.Insert(Map<YardstickConditionDisableConditionDBEntity>(disable, With("DisableConditionSequence", ++sequence)));
                    }
                    var inheritedDao = new YardstickConditionInheritedConditionDao(connection);
                    foreach (var inherited in excel.YardstickConditionInheritedConditions)
                    {
                        inheritedDao.Insert(Map<YardstickConditionInheritedConditionDBEntity>(inherited));
                    }
                    var materialDao = new YardstickConditionMaterialSelectionDao(connection);
                    order = 0;
                    foreach (var material in excel.YardstickConditionMaterialSelections)
                    {
                        materialDao.Insert(Map<YardstickConditionMaterialSelectionDBEntity>(material, With("DisplayOrder", ++order)));
                    }
                    var correctionDao = new YardstickCorrectionConditionDao(connection);
                    sequence = 0;
                    foreach (var correction in excel.YardstickCorrectionConditions)
                    {
                        correctionDao.Insert(Map<YardstickCorrectionConditionDBEntity>(correction, With("CorrectionConditionSequence", ++sequence)));
                    }
                    new YardstickUnitPriceTableDao(connection).Insert(Map<YardstickUnitPriceTableDBEntity>(excel.YardstickUnitPriceTable));
                    var constitutionDao = new YardstickUnitPriceTableConstitutionDao(connection);
                    var quantityDao = new YardstickUnitPriceTableConstitutionQuantityDao(connection);
                    var unitPriceDao = new YardstickUnitPriceTableConstitutionUnitPriceDao(connection);
                    var priceDao = new YardstickUnitPriceTableConstitutionPriceDao(connection);
                    var rateDao = new YardstickUnitPriceTableConstitutionRateDao(connection);
                    var freeLoanDao = new YardstickFreeLoanMachinePriceDao(connection);
                    var aggregateDao = new YardstickUnitPriceTableConstitutionAggregateDao(connection);
                    order = 0;
                    foreach (var constitution in excel.YardstickUnitPriceTableConstitutions)
                    {
                        // These keys add the workbook's own ConstitutionSequence, not a counter.
                        // The quantity, unit price, price, rate, free-loan and aggregate rows
                        // share them, and only the constitution row also gets DisplayOrder from
                        // the running count.
                        var constitutionKeys = With("ConstitutionSequence", constitution.ConstitutionSequence);
                        constitutionDao.Insert(Map<YardstickUnitPriceTableConstitutionDBEntity>(constitution, new Dictionary<string, object>(constitutionKeys) { ["DisplayOrder"] = ++order }));
                        quantityDao.Insert(Map<YardstickUnitPriceTableConstitutionQuantityDBEntity>(constitution.YardstickUnitPriceTableConstitutionQuantity, constitutionKeys));
                        unitPriceDao.Insert(Map<YardstickUnitPriceTableConstitutionUnitPriceDBEntity>(constitution.YardstickUnitPriceTableConstitutionUnitPrice, constitutionKeys));
                        priceDao.Insert(Map<YardstickUnitPriceTableConstitutionPriceDBEntity>(constitution.YardstickUnitPriceTableConstitutionPrice, constitutionKeys));
                        rateDao.Insert(Map<YardstickUnitPriceTableConstitutionRateDBEntity>(constitution.YardstickUnitPriceTableConstitutionRate, constitutionKeys));
                        // The free-loan machine price row is written only when InputType or
                        // ExpenseKindAggregateCode has text.
                        if (!string.IsNullOrEmpty(constitution.YardstickFreeLoanMachinePrice.InputType) || !string.IsNullOrEmpty(constitution.YardstickFreeLoanMachinePrice.ExpenseKindAggregateCode))
                        {
                            freeLoanDao.Insert(Map<YardstickFreeLoanMachinePriceDBEntity>(constitution.YardstickFreeLoanMachinePrice, constitutionKeys));
                        }
                        var aggregate = constitution.YardstickUnitPriceTableConstitutionAggregate;
                        // Six flags become up to six rows, each keyed by the flag's 1-based
                        // position. For example, if only Aggregate2 and Aggregate5 are true,
                        // sequences 2 and 5 are inserted. Map gets null as the item, so these rows
                        // carry only keys, userCode and now.
                        var aggregates = new[] { aggregate.Aggregate1, aggregate.Aggregate2, aggregate.Aggregate3, aggregate.Aggregate4, aggregate.Aggregate5, aggregate.Aggregate6 };
                        for (short i = 0; i < aggregates.Length; i++)
                        {
                            if (aggregates[i])
                            {
                                aggregateDao.Insert(Map<YardstickUnitPriceTableConstitutionAggregateDBEntity>(null, new Dictionary<string, object>(constitutionKeys) { ["ConstitutionAggregateSequence"] = (short)(i + 1) }));
                            }
                        }
                    }
                    var tableRemarksDao = new YardstickUnitPriceTableRemarksDao(connection);
                    sequence = 0;
                    foreach (var remarks in excel.YardstickUnitPriceTableRemarks)
                    {
                        tableRemarksDao.Insert(Map<YardstickUnitPriceTableRemarksDBEntity>(remarks, With("YardstickUnitPriceTableRemarksSequence", ++sequence)));
                    }
                    // Supplied goods selections and condition deployments, like inherited
                    // conditions, take the yardstick keys with no added sequence.
                    var suppliedDao = new YardstickSuppliedGoodsSelectionDao(connection);
                    foreach (var supplied in excel.YardstickSuppliedGoodsSelections)
                    {
                        suppliedDao.Insert(Map<YardstickSuppliedGoodsSelectionDBEntity>(supplied));
                    }
                    var deploymentDao = new YardstickConditionDeploymentDao(connection);
                    foreach (var deployment in excel.YardstickConditionDeployments)
                    {
                        deploymentDao.Insert(Map<YardstickConditionDeploymentDBEntity>(deployment));
                    }
                }
            });
        }

        /// <summary>
        /// コピー元の歩掛（付随データを含む）を貼り付け先に複製します（一つのトランザクション）。
        /// </summary>
        public void Duplicate()
        {
            // The helper receives both key sets, userCode and the current time, and does all the
            // copying.
            ModelHelper.Write((connection, transaction) => Data.Duplicate(connection, source, dest, userCode, DateTime.Now));
        }
    }
}
