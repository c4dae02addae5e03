/*
 * Reads three views of one machine operation code from a single database file: its constitution
 * breakdown, its rental price table and its material table. Each view comes from its own dao, and
 * all of them are created per call over the same Connection. The three can therefore be fetched in
 * any order and combined by the caller.
 */
using Privizo.SQLite.Dao;
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{

    /// <summary>
    /// 建機単価構成内訳表、賃料表、材料表
    /// </summary>
    public sealed class MachineOperationUnitPriceTableConstitutionExtensionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// Takes a MachineOperationDBFile that is already built instead of the five selection
        /// values, so a caller that holds one can reuse it. Only its DatabaseFilePath is used.
        /// </summary>
        public MachineOperationUnitPriceTableConstitutionExtensionDBLibrary(MachineOperationDBFile machineOperationDBFile) : base(machineOperationDBFile.DatabaseFilePath) { }

        /// <summary>
        /// 建機労務費内訳、リース、材料サブを含む。
        /// うしろ３つは他の建機費目を含む。
        /// </summary>
        /// <returns></returns>
        public IEnumerable<MachineOperationUnitPriceTableConstitutionExtensionDBEntity> SelectConstitutions(string machineOperationCode)
        {
            var dao = new MachineOperationUnitPriceTableConstitutionExtensionDao(Connection);
            return dao.SelectList(machineOperationCode);
        }

        /// <summary>
        /// 賃料表
        /// </summary>
        /// <param name="machineOperationCode"></param>
        /// <returns></returns>
        public IEnumerable<MachineOperationFreeLoanMachinePriceDBEntity> SelectFreeLoanMachinePrices(string machineOperationCode)
        {
            // Rental prices come from MachineOperationFreeLoanMachinePriceDao rather than the
            // constitution dao, but they use the same machine operation code as the key.
            var dao = new MachineOperationFreeLoanMachinePriceDao(Connection);
            return dao.Select(machineOperationCode);
        }

        /// <summary>
        /// 材料表
        /// </summary>
        /// <param name="machineOperationCode"></param>
        /// <returns></returns>
        public IEnumerable<MachineOperationSuppliedGoodsSelectionDBEntity> SelectSuppliedGoods(string machineOperationCode)
        {
            var dao = new MachineOperationSuppliedGoodsSelectionDao(Connection);
            return dao.Select(machineOperationCode);
        }

    }
}
