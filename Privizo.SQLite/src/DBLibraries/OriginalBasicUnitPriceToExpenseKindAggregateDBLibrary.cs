/*
 * Writes the links of own basic unit prices to expense-kind aggregates inside the caller's connection.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;
using System.Data.SQLite;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Shares the caller's connection. A transaction started here is rolled back on Dispose, but
    /// the connection itself stays open.
    /// </summary>
    public sealed class OriginalBasicUnitPriceToExpenseKindAggregateDBLibrary : BaseDBLibrary
    {
        public OriginalBasicUnitPriceToExpenseKindAggregateDBLibrary(SQLiteConnection connection) : base(connection) { }

        public void CreateTable()
        {
            new OriginalBasicUnitPriceToExpenseKindAggregateDao(Connection).CreateTable();
        }

        /// <summary>
        /// Passes all rows to the DAO at once, without splitting them into batches.
        /// </summary>
        public void Regist(IEnumerable<BasicUnitPriceToExpenseKindAggregateDBEntity> registData)
        {
            new OriginalBasicUnitPriceToExpenseKindAggregateDao(Connection).Regist(registData);
        }

        /// <summary>
        /// Deletes in batches of up to 999 codes; 1,000 codes give two deletes, of 999 and 1.
        /// Chunks copies the input with ToList first, so a lazy input sequence is enumerated only
        /// once.
        /// </summary>
        public void DeleteRecord(IEnumerable<string> basicUnitPriceCodeList)
        {
            var dao = new OriginalBasicUnitPriceToExpenseKindAggregateDao(Connection);
            foreach (var chunk in Chunks(basicUnitPriceCodeList, SqlParamMaxCount))
            {
                dao.DeleteRecord(chunk);
            }
        }
    }
}
