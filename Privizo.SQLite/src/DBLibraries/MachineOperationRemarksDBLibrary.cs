/*
 * Reads the remark rows attached to a machine operation code from the machine operation database
 * file that the constructor's five arguments pick. The query itself lives in
 * MachineOperationRemarksDao, which receives the shared Connection.
 */
using Privizo.SQLite.Dao;
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{

    public sealed class MachineOperationRemarksDBLibrary : BaseDBLibrary
    {

        public MachineOperationRemarksDBLibrary(string machineOperationYear, string machineOperationMonth, short machineOperationRevision, string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode) : base(new MachineOperationDBFile(machineOperationYear, machineOperationMonth, machineOperationRevision, machineOperationOrdererCategoryCode, machineOperationStandardCategoryCode).DatabaseFilePath) { }

        /// <summary>
        /// 建設機器コードで備考検索
        /// </summary>
        /// <param name="machineOperationCode"></param>
        /// <returns></returns>
        public IEnumerable<MachineOperationRemarksDBEntity> Select(string machineOperationCode)
        {
            // A code may have several remarks, so a list is returned rather than one entity.
            var dao = new MachineOperationRemarksDao(Connection);
            return dao.Select(machineOperationCode);
        }
    }
}
