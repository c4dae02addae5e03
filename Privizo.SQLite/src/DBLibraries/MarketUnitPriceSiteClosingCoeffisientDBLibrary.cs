/*
 * Reads the site closing correction coefficients of the market unit price table. Unlike the
 * machine operation libraries, it reads the basic unit price database file chosen by year, month,
 * revision and category code.
 */
using Privizo.SQLite.Dao;
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{
    public class MarketUnitPriceSiteClosingCoeffisientDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 市場単価表現場閉所補正テーブルデータベースファイルライブラリ
        /// </summary>
        public MarketUnitPriceSiteClosingCoeffisientDBLibrary(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode) : base(new BasicUnitPriceDBFile(basicUnitPriceYear, basicUnitPriceMonth, basicUnitPriceRevision, basicUnitPriceCategoryCode).DatabaseFilePath) { }

        /// <summary>
        /// 市場単価表現場閉所補正を検索
        /// </summary>
        /// <returns></returns>
        public IEnumerable<MarketUnitPriceSiteClosingCoefficientDBEntity> Select()
        {
            // No key is passed, so every row that the dao returns for that file comes back.
            var dao = new MarketUnitPriceSiteClosingCoefficientDao(Connection);
            return dao.Select();
        }
    }
}
