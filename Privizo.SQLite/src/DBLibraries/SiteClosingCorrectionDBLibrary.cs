/*
 * Reads the site-closing corrections of one orderer.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Reads six record sets from the site-closing correction file of one version and orderer
    /// category: corrections, accomplishes, kinds, rates, basic unit prices and expenses. Every
    /// method builds its own SiteClosingCorrectionDao on the inherited Connection and forwards one
    /// parameterless query, and this class keeps no state between those calls.
    /// </summary>
    public sealed class SiteClosingCorrectionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// The four constructor values only pick the file; none of the select methods narrow the
        /// rows further.
        /// </summary>
        public SiteClosingCorrectionDBLibrary(string year, string month, short revision, string ordererCategoryCode) : base(new SiteClosingCorrectionDBFile(year, month, revision, ordererCategoryCode).DatabaseFilePath) { }

        public IEnumerable<SiteClosingCorrectionDBEntity> SelectSiteClosingCorrections()
        {
            var dao = new SiteClosingCorrectionDao(Connection);
            return dao.SelectSiteClosingCorrections();
        }

        public IEnumerable<SiteClosingCorrectionAccomplishDBEntity> SelectAccomplishes()
        {
            var dao = new SiteClosingCorrectionDao(Connection);
            return dao.SelectAccomplishes();
        }

        public IEnumerable<SiteClosingCorrectionKindDBEntity> SelectKinds()
        {
            var dao = new SiteClosingCorrectionDao(Connection);
            return dao.SelectKinds();
        }

        public IEnumerable<SiteClosingCorrectionRateDBEntity> SelectRates()
        {
            var dao = new SiteClosingCorrectionDao(Connection);
            return dao.SelectRates();
        }

        /// <summary>
        /// Basic unit price and expense corrections come back as separate entity types from the
        /// same DAO class.
        /// </summary>
        public IEnumerable<SiteClosingBasicUnitPriceCorrectionDBEntity> SelectBasicUnitPrices()
        {
            var dao = new SiteClosingCorrectionDao(Connection);
            return dao.SelectBasicUnitPrices();
        }

        public IEnumerable<SiteClosingExpenseCorrectionDBEntity> SelectExpenses()
        {
            var dao = new SiteClosingCorrectionDao(Connection);
            return dao.SelectExpenses();
        }
    }
}
