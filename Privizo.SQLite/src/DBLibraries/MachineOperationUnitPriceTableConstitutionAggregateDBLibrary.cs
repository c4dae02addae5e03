/*
 * Returns the aggregated unit price constitution rows of a machine operation code. It reads the
 * machine operation database file selected by the five constructor arguments and hands the query
 * to MachineOperationUnitPriceTableConstitutionAggregateDao.
 */
using System.Collections.Generic;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 機械施工単価構成集約テーブル
    /// </summary>
    public sealed class MachineOperationUnitPriceTableConstitutionAggregateDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// The DB file object is used only to compute the path and is not kept.
        /// </summary>
        public MachineOperationUnitPriceTableConstitutionAggregateDBLibrary(string machineOperationYear, string machineOperationMonth, short machineOperationRevision, string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode) : base(new MachineOperationDBFile(machineOperationYear, machineOperationMonth, machineOperationRevision, machineOperationOrdererCategoryCode, machineOperationStandardCategoryCode).DatabaseFilePath) { }

        /// <summary>
        /// 建設機器コードで検索し、リストを返す
        /// </summary>
        /// <param name="machineOperationCode"></param>
        /// <returns></returns>
        public IEnumerable<MachineOperationUnitPriceTableConstitutionAggregateDBEntity> Select(string machineOperationCode)
        {
            // The dao is created for each call and shares only the Connection, so calls for
            // different codes do not affect each other.
            var dao = new MachineOperationUnitPriceTableConstitutionAggregateDao(Connection);
            return dao.SelectList(machineOperationCode);
        }
    }
}
