/*
 * Reads every cell of the machine operation common tables from the file that
 * MachineOperationCommonTableDBFile picks by year, month, revision, orderer category code and
 * standard category code. MachineOperationCommonTableRemarksDBLibrary opens the same file type
 * with the same keys, so cells and their remarks come from one file. Select wraps the inherited
 * connection in a new MachineOperationCommonTableCellDao on each call.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「機械運転共通表セル」DBライブラリ
    /// Libraries to manipulate the 「Machine Operation Common Table Cell」 database.
    /// </summary>
    public sealed class MachineOperationCommonTableCellDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        public MachineOperationCommonTableCellDBLibrary (string machineOperationYear
            , string machineOperationMonth
            , short machineOperationRevision
            , string machineOperationOrdererCategoryCode
            , string machineOperationStandardCategoryCode
            )
            : base (new MachineOperationCommonTableDBFile (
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
        /// <returns></returns>
        public IEnumerable<MachineOperationCommonTableCellDBEntity> Select ()
        {
            // Select takes no code and returns all cells, so grouping them by common table is left
            // to the caller.
            var dao = new MachineOperationCommonTableCellDao (this.Connection);
            return dao.Select ();
        }
    }
}
