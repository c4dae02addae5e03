/*
 * Fetches the correction coefficients linked to a machine operation code, through
 * MachineOperationToCorrectionDao on the shared Connection. The database file is the one selected
 * by year, month, revision, orderer category code and standard category code.
 */
using Privizo.SQLite.Dao;
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class MachineOperationToCorrectionDBLibrary : BaseDBLibrary
    {

        public MachineOperationToCorrectionDBLibrary(string machineOperationYear, string machineOperationMonth, short machineOperationRevision, string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode) : base(new MachineOperationDBFile(machineOperationYear, machineOperationMonth, machineOperationRevision, machineOperationOrdererCategoryCode, machineOperationStandardCategoryCode).DatabaseFilePath) { }

        /// <summary>
        /// 建設機器コードに紐づく補正係数を検索
        /// </summary>
        /// <param name="machineOperationCode"></param>
        /// <returns></returns>
        public IEnumerable<MachineOperationToCorrectionDBEntity> Select(string machineOperationCode)
        {
            // The dao's list query is used because one code can be linked to more than one
            // correction coefficient.
            var dao = new MachineOperationToCorrectionDao(Connection);
            return dao.SelectList(machineOperationCode);
        }
    }
}
