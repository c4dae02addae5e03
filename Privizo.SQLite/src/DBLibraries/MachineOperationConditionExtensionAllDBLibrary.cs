/*
 * Reads the condition breakdown rows for one machine operation code from the machine operation
 * database file chosen by year, month, revision, orderer category code and standard category code.
 * The constructor works out that file's path once, and Select hands the shared Connection to
 * MachineOperationConditionExtensionAllDao.
 */
using Privizo.SQLite.Dao;
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{

    public sealed class MachineOperationConditionExtensionAllDBLibrary : BaseDBLibrary
    {
        public MachineOperationConditionExtensionAllDBLibrary(string machineOperationYear, string machineOperationMonth, short machineOperationRevision, string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode) : base(new MachineOperationDBFile(machineOperationYear, machineOperationMonth, machineOperationRevision, machineOperationOrdererCategoryCode, machineOperationStandardCategoryCode).DatabaseFilePath) { }

        /// <summary>
        /// 建機労務費内訳。建機労務損料の条件の内訳を返す
        /// </summary>
        /// <returns></returns>
        public IEnumerable<MachineOperationConditionExtensionDBEntity> Select(string machineOperationCode)
        {
            // Unlike the other condition breakdown library, this uses the All dao and takes no
            // condition code or parent node filter.
            var dao = new MachineOperationConditionExtensionAllDao(Connection);
            return dao.SelectList(machineOperationCode);
        }

    }
}
