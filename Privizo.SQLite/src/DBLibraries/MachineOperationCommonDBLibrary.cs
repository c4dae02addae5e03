/*
 * Reads everything keyed by a machine operation code from the machine operation database, which
 * MachineOperationDBFile picks by year, month, revision, orderer category code and standard
 * category code. Every method takes that code, builds its own DAO over the connection owned by
 * BaseDBLibrary and returns the DAO's result unchanged. The calls therefore share no state beyond
 * the connection and may run in any order while the library is open. Two methods return a single
 * entity, the operation itself and its PDF condition; the rest return sequences.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「機械運転」DBライブラリ
    /// Libraries to manipulate the 「Machine Operation」 database.
    /// </summary>
    public sealed class MachineOperationCommonDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        public MachineOperationCommonDBLibrary (string machineOperationYear
            , string machineOperationMonth
            , short machineOperationRevision
            , string machineOperationOrdererCategoryCode
            , string machineOperationStandardCategoryCode
            )
            : base (new MachineOperationDBFile (
                machineOperationYear: machineOperationYear, machineOperationMonth: machineOperationMonth
                , machineOperationRevision: machineOperationRevision
                , machineOperationOrdererCategoryCode: machineOperationOrdererCategoryCode
                , machineOperationStandardCategoryCode: machineOperationStandardCategoryCode
                ).DatabaseFilePath
                )
        { }

        /// <summary>
        /// 機械運転取得
        /// Select Machine Operation.
        /// </summary>
        /// <param name="machineOperationCode">機械運転コード. Machine operation code.</param>
        public MachineOperationDBEntity SelectMachineOperation (string machineOperationCode)
        {
            // This returns one entity for the code, so remarks, conditions and links must be
            // fetched through the other methods on the same open library.
            var dao = new MachineOperationDao (this.Connection);
            return dao.Select (machineOperationCode);
        }
        /// <summary>
        /// 備考取得
        /// Select Remarks.
        /// </summary>
        /// <param name="machineOperationCode">機械運転コード. Machine operation code.</param>
        public IEnumerable<MachineOperationRemarksDBEntity> SelectRemarks (string machineOperationCode)
        {
            // Remarks come from MachineOperationRemarksDao, which is separate from the common
            // table remarks in the file read by MachineOperationCommonTableRemarksDBLibrary.
            var dao = new MachineOperationRemarksDao (this.Connection);
            return dao.Select (machineOperationCode);
        }
        /// <summary>
        /// 諸経費区分集計取得
        /// Select Aggregates.
        /// </summary>
        /// <param name="machineOperationCode">機械運転コード. Machine operation code.</param>
        public IEnumerable<ExpenseKindAggregateSettingDBEntity> SelectAggregates (string machineOperationCode)
        {
            // This yields ExpenseKindAggregateSettingDBEntity, the same entity type
            // ExpenseKindAggregateDBLibrary returns for detail-to-aggregate links, here keyed by
            // machine operation code.
            var dao = new MachineOperationToExpenseKindAggregateDao (this.Connection);
            return dao.SelectList (machineOperationCode);
        }
        /// <summary>
        /// 补正取得.
        /// Select corrections.
        /// </summary>
        /// <param name="machineOperationCode">机器运行代码 Machine operation code.</param>
        public IEnumerable<MachineOperationToCorrectionDBEntity> SelectCorrections (string machineOperationCode)
        {
            // The rows link the operation to corrections; the correction rows themselves are read
            // from the correction database by CorrectionDBLibrary, which this library does not
            // open.
            var dao = new MachineOperationToCorrectionDao (this.Connection);
            return dao.SelectList (machineOperationCode);
        }
        /// <summary>
        /// 条件一览获取.
        /// Select conditions.
        /// </summary>
        /// <param name="machineOperationCode">机器运行代码 Machine operation code.</param>
        public IEnumerable<MachineOperationConditionExtensionDBEntity> SelectConditions (string machineOperationCode)
        {
            // This uses MachineOperationConditionExtensionAllDao through its SelectList and
            // returns the extended condition entity type for every condition of the code.
            var dao = new MachineOperationConditionExtensionAllDao (this.Connection);
            return dao.SelectList (machineOperationCode);
        }
        /// <summary>
        /// 获取继承所有条件
        /// Select inheritations.
        /// </summary>
        /// <param name="machineOperationCode">机器运行代码 Machine operation code.</param>
        public IEnumerable<MachineOperationConditionInheritedConditionDBEntity> SelectInheritations (string machineOperationCode)
        {
            // Inherited conditions come back as their own list, and combining them with
            // SelectConditions is left to the caller.
            var dao = new MachineOperationConditionInheritedConditionDao (this.Connection);
            return dao.Select (machineOperationCode);
        }
        /// <summary>
        /// 获取条件禁用条件
        /// Select disables.
        /// </summary>
        /// <param name="machineOperationCode">机器运行代码 Machine operation code.</param>
        public IEnumerable<MachineOperationConditionDisableConditionDBEntity> SelectDisables (string machineOperationCode)
        {
            // This uses the same DAO and the same file type as
            // MachineOperationConditionDisableConditionDBLibrary.Select, so for equal constructor
            // arguments either class runs the same query.
            var dao = new MachineOperationConditionDisableConditionDao (this.Connection);
            return dao.Select (machineOperationCode);
        }
        /// <summary>
        /// 获取机械执行补正各条件值所有行
        /// Select correction conditions.
        /// </summary>
        /// <param name="machineOperationCode">机器运行代码 Machine operation code.</param>
        public IEnumerable<MachineOperationCorrectionConditionDBEntity> SelectCorrectionConditions (string machineOperationCode)
        {
            // Returns the condition value rows behind each correction of the operation, read
            // through MachineOperationCorrectionConditionDao.
            var dao = new MachineOperationCorrectionConditionDao (this.Connection);
            return dao.Select (machineOperationCode);
        }
        /// <summary>
        /// 获取执行材料选择
        /// Select materials.
        /// </summary>
        /// <param name="machineOperationCode">机器运行代码 Machine operation code.</param>
        public IEnumerable<MachineOperationConditionMaterialSelectionDBEntity> SelectMaterials (string machineOperationCode)
        {
            // This calls the DAO's SelectAll rather than Select and returns every material
            // selection row for the code.
            var dao = new MachineOperationConditionMaterialSelectionDao (this.Connection);
            return dao.SelectAll (machineOperationCode);
        }
        /// <summary>
        /// PDF条件取得
        /// Select Machine Operation PDF Condition.
        /// </summary>
        /// <param name="machineOperationCode">机器运行代码 Machine operation code.</param>
        public MachineOperationPDFConditionDBEntity SelectMachineOperationPDFCondition (string machineOperationCode)
        {
            // Returns a single PDF condition entity per code; its detail lines come from
            // SelectMachineOperationPDFConditionDetails.
            var dao = new MachineOperationPDFConditionDao (this.Connection);
            return dao.Select (machineOperationCode);
        }
        /// <summary>
        /// PDF条件内容一覧取得
        /// Select Machine Operation PDF Condition Details.
        /// </summary>
        /// <param name="machineOperationCode">机器运行代码 Machine operation code.</param>
        public IEnumerable<MachineOperationPDFConditionDetailDBEntity> SelectMachineOperationPDFConditionDetails (string machineOperationCode)
        {
            // Returns the detail rows of the PDF condition as a separate sequence keyed by the
            // same code.
            var dao = new MachineOperationPDFConditionDetailDao (this.Connection);
            return dao.Select (machineOperationCode);
        }
        /// <summary>
        /// 条件展开一览
        /// Select Machine Operation Condition Deployments.
        /// </summary>
        /// <param name="machineOperationCode">机器运行代码 Machine operation code.</param>
        public IEnumerable<MachineOperationConditionDeploymentDBEntity> SelectConditionDeployments (string machineOperationCode)
        {
            // Condition deployments are read through their own DAO and returned unchanged, like
            // the results of every other method here.
            var dao = new MachineOperationConditionDeploymentDao (this.Connection);
            return dao.Select (machineOperationCode);
        }
    }
}
