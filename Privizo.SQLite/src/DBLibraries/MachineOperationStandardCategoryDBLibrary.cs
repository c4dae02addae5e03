/*
 * Lists the standard categories registered for the machine operation unit price tables of one
 * year, month, revision and orderer category code.
 */
using Privizo.SQLite.Dao;
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{

    public sealed class MachineOperationStandardCategoryDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// Unlike the other machine operation libraries, this takes no standard category code, and
        /// the path comes from MachineOperationStandardCategoryDBFile, because the standard
        /// categories are what is being listed.
        /// </summary>
        public MachineOperationStandardCategoryDBLibrary(string machineOperationYear, string machineOperationMonth, short machineOperationRevision, string machineOperationOrdererCategoryCode) : base(new MachineOperationStandardCategoryDBFile(machineOperationYear, machineOperationMonth, machineOperationRevision, machineOperationOrdererCategoryCode).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 単価表標準区分が登録されている単価表を機械施工単価表（工事発注者別）テーブルから検索
        /// </summary>
        /// <returns></returns>
        public IEnumerable<MachineOperationStandardCategoryDBEntity> Select()
        {
            var dao = new MachineOperationStandardCategoryDao(Connection);
            return dao.SelectList();
        }
    }
}
