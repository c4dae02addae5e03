/*
 * Returns the condition inheritance summary rows for one machine operation code, read from the
 * machine operation database file that the year, month, revision, orderer category code and
 * standard category code identify.
 */
using Privizo.SQLite.Dao;
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{
    public class MachineOperationConditionInheritedConditionDBLibrary : BaseDBLibrary
    {
        public MachineOperationConditionInheritedConditionDBLibrary(string machineOperationYear, string machineOperationMonth, short machineOperationRevision, string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode) : base(new MachineOperationDBFile(machineOperationYear, machineOperationMonth, machineOperationRevision, machineOperationOrdererCategoryCode, machineOperationStandardCategoryCode).DatabaseFilePath) { }

        /// <summary>
        /// 条件継承集計表
        /// </summary>
        public IEnumerable<MachineOperationConditionInheritedConditionDBEntity> Select(string machineOperationCode)
        {
            // A new dao is built for each call over the base class's Connection, and nothing is
            // cached in this library.
            var dao = new MachineOperationConditionInheritedConditionDao(Connection);
            return dao.Select(machineOperationCode);
        }

    }
}
