/*
 * Reads the constitution aggregates of a yardstick unit price table.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Lists the constitution aggregates of one yardstick code from the yardstick file chosen by
    /// version, orderer category and standard category.
    /// </summary>
    public sealed class YardstickUnitPriceTableConstitutionAggregateDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// Five values build a YardstickDBFile path; the yardstick code given to Select then
        /// narrows the rows inside that file.
        /// </summary>
        public YardstickUnitPriceTableConstitutionAggregateDBLibrary(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode) : base(new YardstickDBFile(year, month, revision, ordererCategoryCode, standardCategoryCode).DatabaseFilePath) { }

        public IEnumerable<YardstickUnitPriceTableConstitutionAggregateDBEntity> Select(string yardstickCode)
        {
            var dao = new YardstickUnitPriceTableConstitutionAggregateDao(Connection);
            return dao.SelectList(yardstickCode);
        }
    }
}
