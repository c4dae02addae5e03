/*
 * Fetches the single PDF condition record for a machine operation code from the machine operation
 * database file selected by the five constructor arguments. The query is handed to
 * MachineOperationPDFConditionDao on the shared Connection.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{
    public class MachineOperationPDFConditionDBLibrary : BaseDBLibrary
    {
        public MachineOperationPDFConditionDBLibrary(string machineOperationYear, string machineOperationMonth, short machineOperationRevision, string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode) : base(new MachineOperationDBFile(machineOperationYear, machineOperationMonth, machineOperationRevision, machineOperationOrdererCategoryCode, machineOperationStandardCategoryCode).DatabaseFilePath) { }

        /// <summary>
        /// 検索
        /// </summary>
        /// <param name="machineOperationCode"></param>
        /// <returns></returns>
        public MachineOperationPDFConditionDBEntity Select(string machineOperationCode)
        {
            // Only one entity is returned per code, and the detail rows come from
            // MachineOperationPDFConditionDetailDBLibrary instead.
            var dao = new MachineOperationPDFConditionDao(Connection);
            return dao.Select(machineOperationCode);
        }
    }
}
