/*
 * Reads the constitutions, free-loan machine prices and supplied goods of one yardstick code.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Reads three sets of rows for one yardstick code from a yardstick file: constitutions,
    /// free-loan machine prices and supplied goods selections. The caller hands in a built
    /// YardstickDBFile, and each method uses a different DAO on the inherited Connection.
    /// </summary>
    public sealed class YardstickUnitPriceTableConstitutionExtensionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// Takes the file object itself rather than its version values, so the caller settles the
        /// path before construction.
        /// </summary>
        public YardstickUnitPriceTableConstitutionExtensionDBLibrary(YardstickDBFile yardstickDBFile) : base(yardstickDBFile.DatabaseFilePath) { }

        public IEnumerable<YardstickUnitPriceTableConstitutionExtensionDBEntity> SelectConstitutions(string yardstickCode)
        {
            var dao = new YardstickUnitPriceTableConstitutionExtensionDao(Connection);
            return dao.SelectList(yardstickCode);
        }

        public IEnumerable<YardstickFreeLoanMachinePriceDBEntity> SelectFreeLoanMachinePrices(string yardstickCode)
        {
            var dao = new YardstickFreeLoanMachinePriceDao(Connection);
            return dao.Select(yardstickCode);
        }

        public IEnumerable<YardstickSuppliedGoodsSelectionDBEntity> SelectSuppliedGoods(string yardstickCode)
        {
            var dao = new YardstickSuppliedGoodsSelectionDao(Connection);
            return dao.Select(yardstickCode);
        }
    }
}
