/*
 * Reads one basic unit price file: hierarchy, prices with detail, links, rates, conversions and site-closing corrections.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Every read goes to the single file chosen by year, month, revision and category code through
    /// BasicUnitPriceDBFile. The Detail, List, ToAggregate and UnitConversion libraries open that
    /// same file, each with a connection of its own, so instances held at once use separate
    /// connections to one file.
    /// </summary>
    public sealed class BasicUnitPriceCommonDBLibrary : BaseDBLibrary
    {
        public BasicUnitPriceCommonDBLibrary(string year, string month, short revision, string categoryCode) : base(new BasicUnitPriceDBFile(year, month, revision, categoryCode).DatabaseFilePath) { }

        /// <summary>
        /// Returns the whole hierarchy in one call, with no filter.
        /// </summary>
        public IEnumerable<BasicUnitPriceHierarchyDBEntity> SelectAllHierarchies()
        {
            var dao = new BasicUnitPriceHierarchyDao(Connection);
            return dao.SelectAll();
        }

        public IEnumerable<BasicUnitPriceExtensionDBEntity> SelectAllBasicUnitPrices()
        {
            var dao = new BasicUnitPriceExtensionDao(Connection);
            return dao.SelectAll();
        }

        /// <summary>
        /// Single-row lookup. A missing code reaches the caller in whatever form the DAO reports
        /// it.
        /// </summary>
        public BasicUnitPriceExtensionDBEntity SelectBasicUnitPrice(string basicUnitPriceCode)
        {
            var dao = new BasicUnitPriceExtensionDao(Connection);
            return dao.Select(basicUnitPriceCode);
        }

        /// <summary>
        /// Reads through BasicUnitPriceToExpenseKindAggregateDao and returns expense-kind aggregate
        /// settings. These are not the aggregate links returned by
        /// SelectBasicUnitPriceToAggregates.
        /// </summary>
        public IEnumerable<ExpenseKindAggregateSettingDBEntity> SelectAggregates(string basicUnitPriceCode)
        {
            var dao = new BasicUnitPriceToExpenseKindAggregateDao(Connection);
            return dao.SelectList(basicUnitPriceCode);
        }

        /// <summary>
        /// Returns the correction links for one code, passed on from the DAO without any change.
        /// </summary>
        public IEnumerable<BasicUnitPriceToCorrectionDBEntity> SelectCorrections(string basicUnitPriceCode)
        {
            var dao = new BasicUnitPriceToCorrectionDao(Connection);
            return dao.SelectList(basicUnitPriceCode);
        }

        /// <summary>
        /// Returns all aggregate links in the file, not filtered by code.
        /// </summary>
        public IEnumerable<BasicUnitPriceToAggregateDBEntity> SelectBasicUnitPriceToAggregates()
        {
            var dao = new BasicUnitPriceToAggregateDao(Connection);
            return dao.Select();
        }

        /// <summary>
        /// The second argument is fixed at 1, so only the row for that value is ever requested from
        /// here, whatever other values the DAO accepts.
        /// </summary>
        public SundryExpenseRateDBEntity SelectSundryExpenseRate(string basicUnitPriceCode)
        {
            var dao = new SundryExpenseRateDao(Connection);
            return dao.Select(basicUnitPriceCode, 1);
        }

        /// <summary>
        /// The null-coalescing turns a null DAO result into an empty sequence. A code with no
        /// conversions therefore yields zero items rather than null, so callers can enumerate it
        /// directly.
        /// </summary>
        public IEnumerable<BasicUnitPriceUnitConversionDBEntity> SelectUnitConversions(string basicUnitPriceCode)
        {
            var dao = new BasicUnitPriceUnitConversionDao(Connection);
            return dao.Select(basicUnitPriceCode) ?? Enumerable.Empty<BasicUnitPriceUnitConversionDBEntity>();
        }

        /// <summary>
        /// Same null-to-empty rule as the unit conversions.
        /// </summary>
        public IEnumerable<BasicUnitPriceAdditionRateDBEntity> SelectBasicUnitPriceAdditionRates(string basicUnitPriceCode)
        {
            var dao = new BasicUnitPriceAdditionRateDao(Connection);
            return dao.Select(basicUnitPriceCode) ?? Enumerable.Empty<BasicUnitPriceAdditionRateDBEntity>();
        }

        /// <summary>
        /// Same null-to-empty rule; callers never receive null from this method.
        /// </summary>
        public IEnumerable<BasicUnitPriceCoefficientDBEntity> SelectBasicUnitPriceCoefficients(string basicUnitPriceCode)
        {
            var dao = new BasicUnitPriceCoefficientDao(Connection);
            return dao.Select(basicUnitPriceCode) ?? Enumerable.Empty<BasicUnitPriceCoefficientDBEntity>();
        }

        /// <summary>
        /// Same null-to-empty rule for standard unit prices.
        /// </summary>
        public IEnumerable<StandardUnitPriceDBEntity> SelectStandardUnitPrices(string basicUnitPriceCode)
        {
            var dao = new StandardUnitPriceDao(Connection);
            return dao.Select(basicUnitPriceCode) ?? Enumerable.Empty<StandardUnitPriceDBEntity>();
        }

        /// <summary>
        /// Returns a single entity and is not coalesced, so a missing row reaches the caller as the
        /// DAO returns it.
        /// </summary>
        public MarketUnitPriceSiteClosingCorrectionDBEntity SelectMarketUnitPriceSiteClosingCorrection(string basicUnitPriceCode)
        {
            var dao = new MarketUnitPriceSiteClosingCorrectionDao(Connection);
            return dao.Select(basicUnitPriceCode);
        }
    }
}
