/*
 * Looks up one sundry expense rate row in the basic unit price database file, which
 * BasicUnitPriceDBFile resolves from year, month, revision and category code. The path is fixed at
 * construction, so reading a different price edition needs a new instance.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 雑材料費のDBライブラリです。
    /// </summary>
    public sealed class SundryExpenseRateDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 雑材料費のDBライブラリのコンストラクタです。
        /// </summary>
        public SundryExpenseRateDBLibrary(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode)
            : base(new BasicUnitPriceDBFile(basicUnitPriceYear, basicUnitPriceMonth, basicUnitPriceRevision, basicUnitPriceCategoryCode).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 雑材料費のテーブルから行を選択します。
        /// </summary>
        /// <param name="basicUnitPriceCode">基本単価のコード</param>
        /// <param name="basicUnitPriceSequence">基本単価の連番</param>
        /// <returns>雑材料費の行</returns>
        public SundryExpenseRateDBEntity Select(string basicUnitPriceCode, short basicUnitPriceSequence)
        {
            // The row is keyed by the pair of basic unit price code and sequence number, both
            // passed unchanged to the DAO, which decides what comes back when no row matches.
            var dao = new SundryExpenseRateDao(Connection);
            return dao.Select(basicUnitPriceCode, basicUnitPriceSequence);
        }
    }
}
