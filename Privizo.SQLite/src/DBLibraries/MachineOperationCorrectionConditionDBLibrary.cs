/*
 * Looks up correction conditions for a machine operation code in the database file that the
 * constructor derives from its five arguments. The only query is handed to
 * MachineOperationCorrectionConditionDao on the shared Connection.
 */
using Privizo.SQLite.Dao;
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 労務係数・特別補正補正条件テーブル
    /// </summary>
    public sealed class MachineOperationCorrectionConditionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// The path is computed here from a new MachineOperationDBFile and given to the base class,
        /// and Select never computes it again.
        /// </summary>
        public MachineOperationCorrectionConditionDBLibrary(string machineOperationYear, string machineOperationMonth, short machineOperationRevision, string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode) : base(new MachineOperationDBFile(machineOperationYear, machineOperationMonth, machineOperationRevision, machineOperationOrdererCategoryCode, machineOperationStandardCategoryCode).DatabaseFilePath) { }

        public IEnumerable<MachineOperationCorrectionConditionDBEntity> Select(string machineOperationCode)
        {
            var dao = new MachineOperationCorrectionConditionDao(Connection);
            return dao.Select(machineOperationCode);
        }
    }
}
