/*
 * Loads machine operations, one per workbook, into a destination scope of year, month, revision,
 * orderer category and standard category, and copies machine operations from a source scope to a
 * destination scope. Which job an instance can do depends on its constructor: the load constructor
 * fills dest and the workbook list, and the copy constructor fills source and dest. Before Load,
 * the duplicate check methods pass workbook codes, and codes already stored in the destination, to
 * PriceTableDuplicateChecks. Load and Duplicate each run inside one ModelHelper.Write callback,
 * with clearing and copying of related tables going through the shared PriceTableDataHelper.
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
    /// 機械運転読み込みのモデル（1ファイル1機械運転）と、機械運転の複製
    /// </summary>
    public class LoadMachineOperationModel : IDuplicateCheckableLoadModel
    {
        /// <summary>
        /// Static helper shared by all instances, given the MachineOperation prefix and a list of
        /// names; the names listed match the related tables Load writes to, and Keys, Delete and
        /// Duplicate below go through it.
        /// </summary>
        private static readonly PriceTableDataHelper Data = new PriceTableDataHelper("MachineOperation",
            "", "Remarks", "Condition", "ConditionInputValue", "ConditionSelectionValue", "ConditionDisableCondition", "ConditionInheritedCondition",
            "ConditionMaterialSelection", "CorrectionCondition", "UnitPriceTableConstitution", "UnitPriceTableConstitutionQuantity",
            "UnitPriceTableConstitutionUnitPrice", "UnitPriceTableConstitutionPrice", "UnitPriceTableConstitutionRate", "UnitPriceTableConstitutionAggregate",
            "FreeLoanMachinePrice", "SuppliedGoodsSelection", "ConditionDeployment");

        /// <summary>
        /// Key columns of the copy source; set only by the copy constructor.
        /// </summary>
        private readonly Dictionary<string, object> source;
        /// <summary>
        /// Key columns of the destination scope, read back through names such as
        /// MachineOperationYear; set by both constructors.
        /// </summary>
        private readonly Dictionary<string, object> dest;
        /// <summary>
        /// Workbooks to load; set only by the load constructor, so the duplicate checks and Load
        /// need an instance made by it.
        /// </summary>
        private readonly List<MachineOperationExcel> excels;
        private readonly int userCode;

        /// <summary>
        /// Load constructor: builds every workbook up front, so a bad path throws here, before any
        /// check or write.
        /// </summary>
        public LoadMachineOperationModel(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode, List<string> paths, MachineOperationExcelVersion excelVersion, int userCode)
        {
            dest = Data.Keys(year, month, revision, ordererCategoryCode, standardCategoryCode);
            excels = paths.Select(path => new MachineOperationExcel(path, excelVersion)).ToList();
            this.userCode = userCode;
        }

        /// <summary>
        /// Copy constructor: records source and destination keys; no workbook is read.
        /// </summary>
        public LoadMachineOperationModel(string sourceYear, string sourceMonth, short sourceRevision, string sourceOrdererCategoryCode, string sourceStandardCategoryCode,
            string destYear, string destMonth, short destRevision, string destOrdererCategoryCode, string destStandardCategoryCode, int userCode)
        {
            source = Data.Keys(sourceYear, sourceMonth, sourceRevision, sourceOrdererCategoryCode, sourceStandardCategoryCode);
            dest = Data.Keys(destYear, destMonth, destRevision, destOrdererCategoryCode, destStandardCategoryCode);
            this.userCode = userCode;
        }

        /// <summary>
        /// Reads, in its own ModelHelper.Read call, the machine operations stored for the
        /// destination year, month, revision and orderer category, across every standard category.
        /// </summary>
        private List<MachineOperationDBEntity> Registered() =>
            ModelHelper.Read(connection => new MachineOperationDao(connection).Select((string)dest["MachineOperationYear"], (string)dest["MachineOperationMonth"], (short)dest["MachineOperationRevision"], (string)dest["MachineOperationOrdererCategoryCode"]));

        /// <summary>
        /// Passes only the workbook codes, under the label 機械運転, to
        /// PriceTableDuplicateChecks.Codes; stored rows are not read.
        /// </summary>
        public string DuplicateCheckExcelCode() => PriceTableDuplicateChecks.Codes("機械運転", excels.Select(x => x.MachineOperation.MachineOperationCode));

        /// <summary>
        /// Passes the workbooks' code and display code pairs, together with the pairs stored in the
        /// destination orderer category across all standard categories, to DisplayCodes.
        /// </summary>
        public string DuplicateCheckExcelDisplayCode() =>
            PriceTableDuplicateChecks.DisplayCodes("機械運転", excels.Select(x => (x.MachineOperation.MachineOperationCode, x.MachineOperation.MachineOperationDisplayCode)),
                Registered().Select(x => (x.MachineOperationCode, x.MachineOperationDisplayCode)));

        /// <summary>
        /// Passes workbook codes and the stored codes, narrowed from Registered to the destination
        /// standard category, to PriceTableDuplicateChecks.Registered.
        /// </summary>
        public string DuplicateCheck() =>
            PriceTableDuplicateChecks.Registered("機械運転", excels.Select(x => x.MachineOperation.MachineOperationCode),
                Registered().Where(x => x.MachineOperationStandardCategoryCode == (string)dest["MachineOperationStandardCategoryCode"]).Select(x => x.MachineOperationCode));

        public void Load()
        {
            // One timestamp for every row this load writes.
            var now = DateTime.Now;
            ModelHelper.Write((connection, transaction) =>
            {
                foreach (var excel in excels)
                {
                    var code = excel.MachineOperation.MachineOperationCode;
                    // Six key columns: the five destination keys plus this operation's code.
                    var keys = Data.Keys((string)dest["MachineOperationYear"], (string)dest["MachineOperationMonth"], (short)dest["MachineOperationRevision"], (string)dest["MachineOperationOrdererCategoryCode"], (string)dest["MachineOperationStandardCategoryCode"], code);
                    // Copies keys and adds one column, leaving keys unchanged;
                    // With("DisplayOrder", 3) gives the six keys plus DisplayOrder = 3.
                    Dictionary<string, object> With(string name, object value) => new Dictionary<string, object>(keys) { [name] = value };
                    // Passes the item, the column values (keys when none are given), the user code
                    // and the timestamp to PriceTableDataHelper.Map to build the entity.
                    T Map<T>(object item, Dictionary<string, object> values = null) where T : MariaDB.DBEntities.Bases.CommonColumnDBEntity, new() => PriceTableDataHelper.Map<T>(item, values ?? keys, userCode, now);

                    // Stored rows for this code are cleared through the helper before any insert,
                    // so rows absent from the workbook do not survive.
                    Data.Delete(connection, keys, code);
                    new MachineOperationDao(connection).InsertOnDuplicateKeyUpdate(Map<MachineOperationDBEntity>(excel.MachineOperation));
                    var remarksDao = new MachineOperationRemarksDao(connection);
                    // sequence numbers remarks, disable conditions and correction conditions from
                    // 1, and is reset before each list.
                    short sequence = 0;
                    foreach (var remarks in excel.MachineOperationRemarks)
                    {
                        remarksDao.Insert(Map<MachineOperationRemarksDBEntity>(remarks, With("MachineOperationRemarksSequence", ++sequence)));
                    }
                    var conditionDao = new MachineOperationConditionDao(connection);
                    var inputDao = new MachineOperationConditionInputValueDao(connection);
                    var selectionDao = new MachineOperationConditionSelectionValueDao(connection);
                    long order = 0;
                    // Each condition yields a condition row with DisplayOrder, an input value row
                    // with only the keys, and a selection value row only when SelectionValue is
                    // not null or empty.
                    foreach (var condition in excel.MachineOperationConditions)
                    {
                        conditionDao.Insert(Map<MachineOperationConditionDBEntity>(condition, With("DisplayOrder", ++order)));
                        inputDao.Insert(Map<MachineOperationConditionInputValueDBEntity>(condition));
                        if (!string.IsNullOrEmpty(condition.SelectionValue))
                        {
                            selectionDao.Insert(Map<MachineOperationConditionSelectionValueDBEntity>(condition));
                        }
                    }
                    var disableDao = new MachineOperationConditionDisableConditionDao(connection);
                    sequence = 0;
                    foreach (var disable in excel.MachineOperationConditionDisableConditions)
                    {
                        disableDao.Insert(Map<MachineOperationConditionDisableConditionDBEntity>(disable, With("DisableConditionSequence", ++sequence)));
                    }
                    var inheritedDao = new MachineOperationConditionInheritedConditionDao(connection);
                    // Inherited conditions, supplied goods selections and condition deployments
                    // get no added sequence; their values come from the workbook item and keys.
                    foreach (var inherited in excel.MachineOperationConditionInheritedConditions)
                    {
                        inheritedDao.Insert(Map<MachineOperationConditionInheritedConditionDBEntity>(inherited));
                    }
                    var materialDao = new MachineOperationConditionMaterialSelectionDao(connection);
                    order = 0;
                    foreach (var material in excel.MachineOperationConditionMaterialSelections)
                    {
                        materialDao.Insert(Map<MachineOperationConditionMaterialSelectionDBEntity>(material, With("DisplayOrder", ++order)));
                    }
                    var correctionDao = new MachineOperationCorrectionConditionDao(connection);
                    sequence = 0;
                    foreach (var correction in excel.MachineOperationCorrectionConditions)
                    {
                        correctionDao.Insert(Map<MachineOperationCorrectionConditionDBEntity>(correction, With("CorrectionConditionSequence", ++sequence)));
                    }
                    var constitutionDao = new MachineOperationUnitPriceTableConstitutionDao(connection);
                    var quantityDao = new MachineOperationUnitPriceTableConstitutionQuantityDao(connection);
                    var unitPriceDao = new MachineOperationUnitPriceTableConstitutionUnitPriceDao(connection);
                    var priceDao = new MachineOperationUnitPriceTableConstitutionPriceDao(connection);
                    var rateDao = new MachineOperationUnitPriceTableConstitutionRateDao(connection);
                    var freeLoanDao = new MachineOperationFreeLoanMachinePriceDao(connection);
                    var aggregateDao = new MachineOperationUnitPriceTableConstitutionAggregateDao(connection);
                    order = 0;
                    foreach (var constitution in excel.MachineOperationUnitPriceTableConstitutions)
                    {
                        // ConstitutionSequence comes from the workbook and keys the constitution
                        // and its quantity, unit price, price, rate, free loan and aggregate rows;
                        // DisplayOrder is counted separately and set only on the constitution row.
                        var constitutionKeys = With("ConstitutionSequence", constitution.ConstitutionSequence);
                        constitutionDao.Insert(Map<MachineOperationUnitPriceTableConstitutionDBEntity>(constitution, new Dictionary<string, object>(constitutionKeys) { ["DisplayOrder"] = ++order }));
                        quantityDao.Insert(Map<MachineOperationUnitPriceTableConstitutionQuantityDBEntity>(constitution.MachineOperationUnitPriceTableConstitutionQuantity, constitutionKeys));
                        unitPriceDao.Insert(Map<MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity>(constitution.MachineOperationUnitPriceTableConstitutionUnitPrice, constitutionKeys));
                        priceDao.Insert(Map<MachineOperationUnitPriceTableConstitutionPriceDBEntity>(constitution.MachineOperationUnitPriceTableConstitutionPrice, constitutionKeys));
                        rateDao.Insert(Map<MachineOperationUnitPriceTableConstitutionRateDBEntity>(constitution.MachineOperationUnitPriceTableConstitutionRate, constitutionKeys));
                        // A free loan price row is written only when its input type or aggregate
                        // code is set.
                        if (!string.IsNullOrEmpty(constitution.MachineOperationFreeLoanPrice.InputType) || !string.IsNullOrEmpty(constitution.MachineOperationFreeLoanPrice.ExpenseKindAggregateCode))
                        {
                            freeLoanDao.Insert(Map<MachineOperationFreeLoanMachinePriceDBEntity>(constitution.MachineOperationFreeLoanPrice, constitutionKeys));
                        }
                        var aggregate = constitution.MachineOperationUnitPriceTableConstitutionAggregate;
                        // Six flags in fixed order; each true flag becomes one aggregate row.
                        var aggregates = new[] { aggregate.Aggregate1, aggregate.Aggregate2, aggregate.Aggregate3, aggregate.Aggregate4, aggregate.Aggregate5, aggregate.Aggregate6 };
                        for (short i = 0; i < aggregates.Length; i++)
                        {
                            if (aggregates[i])
                            {
                                // No item is mapped, so the row holds only the constitution keys
                                // and a sequence equal to the flag's position plus 1: with
                                // Aggregate2 and Aggregate5 true, sequences 2 and 5 are written.
                                aggregateDao.Insert(Map<MachineOperationUnitPriceTableConstitutionAggregateDBEntity>(null, new Dictionary<string, object>(constitutionKeys) { ["ConstitutionAggregateSequence"] = (short)(i + 1) }));
                            }
                        }
                    }
                    var suppliedDao = new MachineOperationSuppliedGoodsSelectionDao(connection);
                    foreach (var supplied in excel.MachineOperationSuppliedGoodsSelections)
                    {
                        suppliedDao.Insert(Map<MachineOperationSuppliedGoodsSelectionDBEntity>(supplied));
                    }
                    var deploymentDao = new MachineOperationConditionDeploymentDao(connection);
                    foreach (var deployment in excel.MachineOperationConditionDeployments)
                    {
                        deploymentDao.Insert(Map<MachineOperationConditionDeploymentDBEntity>(deployment));
                    }
                }
            });
        }

        /// <summary>
        /// コピー元の機械運転（付随データを含む）を貼り付け先に複製します（一つのトランザクション）。
        /// </summary>
        public void Duplicate()
        {
            // Delegates the whole copy to the helper, with source and dest from the copy
            // constructor and a fresh timestamp.
            ModelHelper.Write((connection, transaction) => Data.Duplicate(connection, source, dest, userCode, DateTime.Now));
        }
    }
}
