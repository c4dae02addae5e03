/*
 * Reads condition breakdown rows from the machine operation database file picked by the five
 * constructor arguments. It can return every row for a machine operation code, or only the rows
 * under one condition code and parent node. Both overloads build a new
 * MachineOperationConditionExtensionDao over the same Connection, so neither keeps state between
 * calls.
 */
using Privizo.SQLite.Dao;
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{

    public sealed class MachineOperationConditionExtensionDBLibrary : BaseDBLibrary
    {

        public MachineOperationConditionExtensionDBLibrary(string machineOperationYear, string machineOperationMonth, short machineOperationRevision, string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode) : base(new MachineOperationDBFile(machineOperationYear, machineOperationMonth, machineOperationRevision, machineOperationOrdererCategoryCode, machineOperationStandardCategoryCode).DatabaseFilePath) { }

        /// <summary>
        /// 建機労務費内訳。建機労務損料の条件の内訳を返す
        /// </summary>
        /// <returns></returns>
        public IEnumerable<MachineOperationConditionExtensionDBEntity> Select(string machineOperationCode)
        {
            var dao = new MachineOperationConditionExtensionDao(Connection);
            return dao.SelectList(machineOperationCode);
        }

        /// <summary>
        /// 建機労務費内訳。リストから検索
        /// </summary>
        /// <returns></returns>
        public IEnumerable<MachineOperationConditionExtensionDBEntity> Select(string machineOperationCode, string conditionCode, long parentNode)
        {
            // The filter values are passed through unchanged, so the same machine operation code
            // can return a different subset for each parent node.
            var dao = new MachineOperationConditionExtensionDao(Connection);
            return dao.SelectList(machineOperationCode, conditionCode, parentNode);
        }
    }
}
