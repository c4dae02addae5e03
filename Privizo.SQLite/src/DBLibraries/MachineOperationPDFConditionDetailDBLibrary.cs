/*
 * Returns the PDF condition detail rows for a machine operation code, read from the database file
 * selected by year, month, revision, orderer category code and standard category code. The single
 * PDF condition record is served by MachineOperationPDFConditionDBLibrary, while this library
 * yields every detail row.
 */
using Privizo.SQLite.Dao;
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{
    public class MachineOperationPDFConditionDetailDBLibrary : BaseDBLibrary
    {
        public MachineOperationPDFConditionDetailDBLibrary(string machineOperationYear, string machineOperationMonth, short machineOperationRevision, string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode) : base(new MachineOperationDBFile(machineOperationYear, machineOperationMonth, machineOperationRevision, machineOperationOrdererCategoryCode, machineOperationStandardCategoryCode).DatabaseFilePath) { }

        /// <summary>
        /// 検索
        /// </summary>
        /// <param name="machineOperationCode"></param>
        /// <returns></returns>
        public IEnumerable<MachineOperationPDFConditionDetailDBEntity> Select(string machineOperationCode)
        {
            // A new dao is built for each call over the shared Connection.
            var dao = new MachineOperationPDFConditionDetailDao(Connection);
            return dao.Select(machineOperationCode);
        }
    }
}
