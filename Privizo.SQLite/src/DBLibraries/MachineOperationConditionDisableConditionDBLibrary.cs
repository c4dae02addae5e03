/*
 * Reads the disable conditions of one machine operation from the machine operation database that
 * MachineOperationDBFile picks by year, month, revision, orderer category code and standard
 * category code. It opens the same file type as MachineOperationCommonDBLibrary and queries
 * through the same MachineOperationConditionDisableConditionDao, so a caller that needs only these
 * rows can use it.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「機械運転-条件-無効条件」DBライブラリ
    /// Libraries to manipulate the 「Machine Operation Condition Disable Condition」 database.
    /// </summary>
    public sealed class MachineOperationConditionDisableConditionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        public MachineOperationConditionDisableConditionDBLibrary (string machineOperationYear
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
        /// リストの取得.
        /// Select list.
        /// </summary>
        /// <param name="machineOperationCode">機械運転コード. Machine operation code.</param>
        public IEnumerable<MachineOperationConditionDisableConditionDBEntity> Select (string machineOperationCode)
        {
            // This matches MachineOperationCommonDBLibrary.SelectDisables: same DAO, same method
            // and same code argument, so for equal constructor arguments the two run the same
            // query.
            var dao = new MachineOperationConditionDisableConditionDao (this.Connection);
            return dao.Select (machineOperationCode);
        }
    }
}
