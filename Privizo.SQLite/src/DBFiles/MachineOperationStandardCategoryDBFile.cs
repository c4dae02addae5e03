/*
 * Full path of a master database file under SQLite:InitialDirectory.
 */
using System.IO;
using Privizo.SQLite.Configurations;

namespace Privizo.SQLite.DBFiles
{
    /// <summary>
    /// The four keys are passed unchanged, in the same order, to
    /// DBFilePath.GetMachineOperationStandardCategory. Nothing checks them here, so null or empty
    /// codes reach DBFilePath as they are.
    /// </summary>
    public class MachineOperationStandardCategoryDBFile
    {
        public MachineOperationStandardCategoryDBFile(string machineOperationYear, string machineOperationMonth, short machineOperationRevision, string machineOperationOrdererCategoryCode)
        {
            // Path.Combine returns the DBFilePath part alone if that part is rooted, so
            // InitialDirectory applies only when the result is relative.
            this.DatabaseFilePath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetMachineOperationStandardCategory(machineOperationYear, machineOperationMonth, machineOperationRevision, machineOperationOrdererCategoryCode));
        }

        public string DatabaseFilePath { get; }
    }
}
