/*
 * Loads construction packages, one per workbook, into a destination key set of year, month,
 * revision, orderer category and standard category, and copies packages from a source key set to a
 * destination. One constructor prepares a load (destination keys, parsed workbooks, user and
 * timestamp) and the other a copy (source and destination keys and user). Load and the duplicate
 * checks therefore need an instance from the first constructor, and Duplicate needs one from the
 * second. The static Data helper builds the key dictionaries and is called for deletion and
 * copying. Load writes each package's main row and then its dependent rows, numbering sequences
 * and display orders as it goes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.DBEntities.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;
using Privizo.MasterMaintenance.Models.DuplicateChecks;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 施工パッケージ読み込みのモデル（1ファイル1施工パッケージ）と、施工パッケージの複製
    /// </summary>
    public class LoadConstructionPackageModel : IDuplicateCheckableLoadModel
    {
        /// <summary>
        /// 構成比表の機労材の記号
        /// </summary>
        private static readonly string[] ItemKeys = { "K", "K1", "K2", "K3", "R", "R1", "R2", "R3", "R4", "Z", "Z1", "Z2", "Z3", "Z4", "S" };

        /// <summary>
        /// Data is built from the name ConstructionPackage and a list of table names. Its Keys
        /// result is a dictionary indexed by names such as ConstructionPackageYear, which the
        /// methods below read back with casts.
        /// </summary>
        private static readonly PriceTableDataHelper Data = new PriceTableDataHelper("ConstructionPackage",
            "", "Remarks", "Condition", "ConditionInputValue", "ConditionSelectionValue", "ConditionDisableCondition", "ConditionInheritedCondition",
            "ConditionMaterialSelection", "CorrectionCondition", "ContitutionRateTable", "ContitutionRateItem", "ConditionPath", "ConditionPathValid",
            "FreeLoanMachineSelection", "FreeLoanMachineValuation", "SuppliedGoodsSelection", "ConditionDeployment");

        /// <summary>
        /// source is set only by the copy constructor and excels only by the load constructor, so
        /// each method works only on an instance made by the matching constructor.
        /// </summary>
        private readonly Dictionary<string, object> source;
        private readonly Dictionary<string, object> dest;
        private readonly List<ConstructionPackageExcel> excels;
        private readonly int userCode;
        /// <summary>
        /// The initializer gives now the construction time. The load constructor replaces it with
        /// the caller's value, and Duplicate passes its own DateTime.Now instead of reading this
        /// field.
        /// </summary>
        private readonly DateTime now = DateTime.Now;

        public LoadConstructionPackageModel(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode, List<string> paths, ConstructionPackageExcelVersion excelVersion, int userCode, DateTime now)
        {
            dest = Data.Keys(year, month, revision, ordererCategoryCode, standardCategoryCode);
            excels = paths.Select(path => new ConstructionPackageExcel(path, excelVersion)).ToList();
            this.userCode = userCode;
            this.now = now;
        }

        public LoadConstructionPackageModel(string sourceYear, string sourceMonth, short sourceRevision, string sourceOrdererCategoryCode, string sourceStandardCategoryCode,
            string destYear, string destMonth, short destRevision, string destOrdererCategoryCode, string destStandardCategoryCode, int userCode)
        {
            source = Data.Keys(sourceYear, sourceMonth, sourceRevision, sourceOrdererCategoryCode, sourceStandardCategoryCode);
            dest = Data.Keys(destYear, destMonth, destRevision, destOrdererCategoryCode, destStandardCategoryCode);
            this.userCode = userCode;
        }

        /// <summary>
        /// Registered reads the packages of the destination year, month, revision and orderer
        /// category across all standard categories, in a separate read outside any write.
        /// </summary>
        private List<ConstructionPackageDBEntity> Registered() =>
            ModelHelper.Read(connection => new ConstructionPackageDao(connection).Select((string)dest["ConstructionPackageYear"], (string)dest["ConstructionPackageMonth"], (short)dest["ConstructionPackageRevision"], (string)dest["ConstructionPackageOrdererCategoryCode"]));

        /// <summary>
        /// This check uses only the workbooks' codes and reads no registered data.
        /// </summary>
        public string DuplicateCheckExcelCode() => PriceTableDuplicateChecks.Codes("施工パッケージ", excels.Select(x => x.ConstructionPackage.ConstructionPackageCode));

        /// <summary>
        /// Display codes are compared with every registered package of the destination orderer
        /// category, not only those in the chosen standard category.
        /// </summary>
        public string DuplicateCheckExcelDisplayCode() =>
            PriceTableDuplicateChecks.DisplayCodes("施工パッケージ", excels.Select(x => (x.ConstructionPackage.ConstructionPackageCode, x.ConstructionPackage.ConstructionPackageDisplayCode)),
                Registered().Select(x => (x.ConstructionPackageCode, x.ConstructionPackageDisplayCode)));

        /// <summary>
        /// Package codes, by contrast, are compared only with packages in the destination standard
        /// category, through the Where filter.
        /// </summary>
        public string DuplicateCheck() =>
            PriceTableDuplicateChecks.Registered("施工パッケージ", excels.Select(x => x.ConstructionPackage.ConstructionPackageCode),
                Registered().Where(x => x.ConstructionPackageStandardCategoryCode == (string)dest["ConstructionPackageStandardCategoryCode"]).Select(x => x.ConstructionPackageCode));

        public void Load()
        {
            ModelHelper.Write((connection, transaction) =>
            {
                foreach (var excel in excels)
                {
                    var code = excel.ConstructionPackage.ConstructionPackageCode;
                    // keys is the destination key set plus this package's code; every row of the
                    // package is built from a copy of it.
                    var keys = Data.Keys((string)dest["ConstructionPackageYear"], (string)dest["ConstructionPackageMonth"], (short)dest["ConstructionPackageRevision"], (string)dest["ConstructionPackageOrdererCategoryCode"], (string)dest["ConstructionPackageStandardCategoryCode"], code);
                    // With copies keys and then adds or overwrites the given columns, so one row's
                    // extra values never leak into keys or into the next row. For example,
                    // With(("DisplayOrder", 2L)) yields the package keys plus DisplayOrder 2.
                    Dictionary<string, object> With(params (string name, object value)[] values)
                    {
                        var result = new Dictionary<string, object>(keys);
                        foreach (var (name, value) in values)
                        {
                            result[name] = value;
                        }
                        return result;
                    }
                    // Map falls back to keys when no values are given, and always passes this
                    // load's user and timestamp.
                    T Map<T>(object item, Dictionary<string, object> values = null) where T : CommonColumnDBEntity, new() => PriceTableDataHelper.Map<T>(item, values ?? keys, userCode, now);

                    Data.Delete(connection, keys, code);
                    new ConstructionPackageDao(connection).InsertOnDuplicateKeyUpdate(Map<ConstructionPackageDBEntity>(excel.ConstructionPackage));
                    var remarksDao = new ConstructionPackageRemarksDao(connection);
                    // Remarks get sequences 1 to n in workbook order. sequence and order are reset
                    // before each later list, so each list numbers from 1.
                    short sequence = 0;
                    foreach (var remarks in excel.ConstructionPackageRemarks)
                    {
                        remarksDao.Insert(Map<ConstructionPackageRemarksDBEntity>(remarks, With(("ConstructionPackageRemarksSequence", ++sequence))));
                    }
                    var conditionDao = new ConstructionPackageConditionDao(connection);
                    var inputDao = new ConstructionPackageConditionInputValueDao(connection);
                    var selectionDao = new ConstructionPackageConditionSelectionValueDao(connection);
                    long order = 0;
                    foreach (var condition in excel.ConstructionPackageConditions)
                    {
                        conditionDao.Insert(Map<ConstructionPackageConditionDBEntity>(condition, With(("DisplayOrder", ++order))));
                        // Every condition gets an input value row, but it gets a selection value
                        // row only when its SelectionValue is non-empty.
                        inputDao.Insert(Map<ConstructionPackageConditionInputValueDBEntity>(condition));
                        if (!string.IsNullOrEmpty(condition.SelectionValue))
                        {
                            selectionDao.Insert(Map<ConstructionPackageConditionSelectionValueDBEntity>(condition));
                        }
                    }
                    var disableDao = new ConstructionPackageConditionDisableConditionDao(connection);
                    sequence = 0;
                    foreach (var disable in excel.ConstructionPackageConditionDisableConditions)
                    {
                        disableDao.Insert(Map<ConstructionPackageConditionDisableConditionDBEntity>(disable, With(("DisableConditionSequence", ++sequence))));
                    }
                    var inheritedDao = new ConstructionPackageConditionInheritedConditionDao(connection);
                    foreach (var inherited in excel.ConstructionPackageConditionInheritedConditions)
                    {
                        inheritedDao.Insert(Map<ConstructionPackageConditionInheritedConditionDBEntity>(inherited));
                    }
                    var materialDao = new ConstructionPackageConditionMaterialSelectionDao(connection);
                    order = 0;
                    foreach (var material in excel.ConstructionPackageConditionMaterialSelections)
                    {
                        materialDao.Insert(Map<ConstructionPackageConditionMaterialSelectionDBEntity>(material, With(("DisplayOrder", ++order))));
                    }
                    var correctionDao = new ConstructionPackageCorrectionConditionDao(connection);
                    sequence = 0;
                    foreach (var correction in excel.ConstructionPackageCorrectionConditions)
                    {
                        correctionDao.Insert(Map<ConstructionPackageCorrectionConditionDBEntity>(correction, With(("CorrectionConditionSequence", ++sequence))));
                    }

                    // 構成比表：表の行ごとに条件の経路、機労材ごとの構成比と代表規格
                    var tableDao = new ConstructionPackageContitutionRateTableDao(connection);
                    var itemDao = new ConstructionPackageContitutionRateItemDao(connection);
                    var pathDao = new ConstructionPackageConditionPathDao(connection);
                    var freeLoanSelectionDao = new ConstructionPackageFreeLoanMachineSelectionDao(connection);
                    var valuationDao = new ConstructionPackageFreeLoanMachineValuationDao(connection);
                    var suppliedDao = new ConstructionPackageSuppliedGoodsSelectionDao(connection);
                    // pathConditions gathers condition codes across all tables of this package,
                    // keeping each code once, so a code used in three tables yields one validity
                    // row.
                    var pathConditions = new HashSet<string>();
                    order = 0;
                    foreach (var table in excel.ConstructionPackageContitutionRateTables)
                    {
                        var tableKeys = With(("ConstitutionSequence", table.Sequence));
                        // The table row is mapped from table.Adjustment, with the sequence, the
                        // standard unit price and a display order counted across this package's
                        // tables added on top.
                        tableDao.Insert(Map<ConstructionPackageContitutionRateTableDBEntity>(table.Adjustment, With(("ConstitutionSequence", table.Sequence), ("StandardUnitPrice", table.StandardUnitPrice), ("DisplayOrder", ++order))));
                        long conditionSequence = 0;
                        // A null condition list is treated as empty, and ConditionSequence
                        // restarts at 1 for each table.
                        foreach (var path in table.ConstructionPackageConditions ?? new List<ConstructionPackageExcel.ConstructionPackageConditionPathStruct>())
                        {
                            pathDao.Insert(Map<ConstructionPackageConditionPathDBEntity>(path, With(("ConstitutionSequence", table.Sequence), ("ConditionSequence", ++conditionSequence))));
                            pathConditions.Add(path.ConditionCode);
                        }
                        // itemOrder counts only keys that have a rate, so a table with rates for K
                        // and R2 alone stores them with DisplayOrder 1 and 2.
                        long itemOrder = 0;
                        foreach (var key in ItemKeys)
                        {
                            // The rate is read by reflection from the field named
                            // MachineLaborMaterialConstitutionRate plus the key; a key with an
                            // empty rate adds no item.
                            var rate = (string)typeof(ConstructionPackageExcel.ConstructionPackageContitutionRateTableStruct).GetField("MachineLaborMaterialConstitutionRate" + key).GetValue(table);
                            if (string.IsNullOrEmpty(rate))
                            {
                                continue;
                            }
                            // The null-conditional leaves standardName null when the struct has no
                            // standard name field for this key, and the lookup below then takes
                            // the first representative with that key.
                            var standardName = (string)typeof(ConstructionPackageExcel.ConstructionPackageContitutionRateTableStruct).GetField("RepresentativeMachineLaborMaterialStandardName" + key)?.GetValue(table);
                            var adjustment = typeof(ConstructionPackageExcel.ConstructionPackageContitutionRateTableStruct).GetField("Adjustment" + key).GetValue(table);
                            var representative = excel.ConstructionPackageRepresentativeMachineLaborMaterialStandards
                                .FirstOrDefault(x => x.ConstitutionItemKey == key && (standardName == null || x.RepresentativeMachineLaborMaterialStandardName == standardName));
                            // The item is mapped from the representative row, with the rate,
                            // standard name and display order supplied from the table.
                            var item = Map<ConstructionPackageContitutionRateItemDBEntity>(representative, With(("ConstitutionSequence", table.Sequence), ("ConstitutionItemKey", key),
                                ("MachineLaborMaterialConstitutionRate", rate), ("RepresentativeMachineLaborMaterialStandardName", standardName), ("DisplayOrder", ++itemOrder)));
                            // The adjustment is mapped on its own, and only its numerator and
                            // denominator are copied onto the item before it is written with
                            // CopyInsert.
                            var adjusted = Map<ConstructionPackageContitutionRateItemDBEntity>(adjustment);
                            item.AdjustmentNumerator = adjusted.AdjustmentNumerator;
                            item.AdjustmentDenominator = adjusted.AdjustmentDenominator;
                            itemDao.CopyInsert(item);
                            // A free loan machine selection row is written only when the
                            // representative has an expense kind aggregate code.
                            if (!string.IsNullOrEmpty(representative.ExpenseKindAggregateCode))
                            {
                                freeLoanSelectionDao.Insert(Map<ConstructionPackageFreeLoanMachineSelectionDBEntity>(representative, With(("ConstitutionSequence", table.Sequence))));
                            }
                        }
                        // Valuations and supplied goods come from the package, yet they are
                        // written once per table under that table's sequence: two valuations and
                        // three tables give six valuation rows.
                        foreach (var valuation in excel.ConstructionPackageFreeLoanMachineValuations)
                        {
                            valuationDao.Insert(Map<ConstructionPackageFreeLoanMachineValuationDBEntity>(valuation, With(("ConstitutionSequence", table.Sequence))));
                        }
                        foreach (var supplied in excel.ConstructionPackageSuppliedGoodsSelections)
                        {
                            suppliedDao.Insert(Map<ConstructionPackageSuppliedGoodsSelectionDBEntity>(supplied, With(("ConstitutionSequence", table.Sequence))));
                        }
                    }
                    var validDao = new ConstructionPackageConditionPathValidDao(connection);
                    foreach (var condition in pathConditions)
                    {
                        // Validity rows have no source item, so Map gets null and only the keys
                        // plus ConditionCode.
                        validDao.Insert(Map<ConstructionPackageConditionPathValidDBEntity>(null, With(("ConditionCode", condition))));
                    }
                    var deploymentDao = new ConstructionPackageConditionDeploymentDao(connection);
                    foreach (var deployment in excel.ConstructionPackageConditionDeployments)
                    {
                        deploymentDao.Insert(Map<ConstructionPackageConditionDeploymentDBEntity>(deployment));
                    }
                }
            });
        }

        /// <summary>
        /// コピー元の施工パッケージ（付随データを含む）を貼り付け先に複製します（一つのトランザクション）。
        /// </summary>
        public void Duplicate()
        {
            // Copying is left entirely to Data.Duplicate, inside one write, with a fresh timestamp
            // rather than the now field.
            ModelHelper.Write((connection, transaction) => Data.Duplicate(connection, source, dest, userCode, DateTime.Now));
        }
    }
}
