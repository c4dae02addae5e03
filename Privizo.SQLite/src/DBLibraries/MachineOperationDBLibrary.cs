/*
 * Queries the machine operation entries in the file chosen by year, month, revision, orderer
 * category code and standard category code. Lookups range from a single entry by code, through
 * candidate lists matched on display code or name, to the full list. Each method builds its own
 * MachineOperationDao over the shared Connection, so the calls can be made in any order.
 */
using Privizo.SQLite.Dao;
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class MachineOperationDBLibrary : BaseDBLibrary
    {

        public MachineOperationDBLibrary(string machineOperationYear, string machineOperationMonth, short machineOperationRevision, string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode) : base(new MachineOperationDBFile(machineOperationYear, machineOperationMonth, machineOperationRevision, machineOperationOrdererCategoryCode, machineOperationStandardCategoryCode).DatabaseFilePath) { }

        /// <summary>
        /// 建設機械番号で検索
        /// </summary>
        /// <returns></returns>
        public MachineOperationDBEntity Select(string machineOperationCode)
        {
            // Returns one entity rather than a list, and the dao decides what comes back when the
            // code has no row.
            var dao = new MachineOperationDao(Connection);
            return dao.Select(machineOperationCode);
        }

        /// <summary>
        /// 表示候補候補用検索
        /// </summary>
        /// <param name="displayCode"></param>
        /// <returns></returns>
        public IEnumerable<MachineOperationDBEntity> SelectFromDisplayCode(string displayCode)
        {
            // The display code is passed through unchanged, and any matching rule, whether exact
            // or partial, is applied by the dao.
            var dao = new MachineOperationDao(Connection);
            return dao.SelectFromDisplayCode(displayCode);
        }

        /// <summary>
        /// 表示候補候補用検索
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IEnumerable<MachineOperationDBEntity> SelectFromName(string name)
        {
            // Name search returns the same entity type as display code search, so both can fill
            // the same candidate list.
            var dao = new MachineOperationDao(Connection);
            return dao.SelectFromName(name);
        }

        /// <summary>
        /// 建設機器番号のリストをすべて検索
        /// </summary>
        /// <returns></returns>
        public IEnumerable<MachineOperationDBEntity> SelectAll()
        {
            var dao = new MachineOperationDao(Connection);
            return dao.SelectAll();
        }
    }
}
