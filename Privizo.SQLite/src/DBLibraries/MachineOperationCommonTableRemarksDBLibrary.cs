/*
 * Reads the remarks of one machine operation common table from the file that
 * MachineOperationCommonTableDBFile picks by year, month, revision, orderer category code and
 * standard category code. That is the same file type the cell library reads. Select forwards the
 * common table code to a new MachineOperationCommonTableRemarksDao built on the connection owned
 * by BaseDBLibrary.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「機械運転共通表備考」DBライブラリ
    /// Libraries to manipulate the 「Machine Operation Common Table Remarks」 database.
    /// </summary>
    public sealed class MachineOperationCommonTableRemarksDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        public MachineOperationCommonTableRemarksDBLibrary (string machineOperationYear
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
        /// <param name="commonTableCode">共通表コード. Common table code.</param>
        /// <returns></returns>
        public IEnumerable<MachineOperationCommonTableRemarksDBEntity> Select (string commonTableCode)
        {
            // These remarks are keyed by common table code, not by machine operation code, so they
            // come from a different DAO and file than
            // MachineOperationCommonDBLibrary.SelectRemarks.
            var dao = new MachineOperationCommonTableRemarksDao (this.Connection);
            // The DAO's rows are returned unchanged, with no sorting here.
            return dao.Select (commonTableCode);
        }
    }
}
