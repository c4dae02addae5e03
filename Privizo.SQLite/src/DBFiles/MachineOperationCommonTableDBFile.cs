/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    public class MachineOperationCommonTableDBFile
    {
        /// <summary>
        /// The orderer code O comes before the standard code S. Y, M, 2, O, S give
        /// InitialDirectory/MachineOperation/Y/M/2/O/S/MachineOperationCommonTable.sqlite3, the
        /// folder DBFilePath.GetMachineOperation also returns for the same keys.
        /// </summary>
        public MachineOperationCommonTableDBFile(string machineOperationYear, string machineOperationMonth, short machineOperationRevision, string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode)
        {
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetMachineOperationCommonTable(machineOperationYear, machineOperationMonth, machineOperationRevision, machineOperationOrdererCategoryCode, machineOperationStandardCategoryCode));
        }

        public string DatabaseFilePath { get; }
    }
}
