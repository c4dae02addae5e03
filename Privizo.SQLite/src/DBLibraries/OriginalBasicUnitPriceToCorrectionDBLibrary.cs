/*
 * Writes the links of own basic unit prices to corrections inside the caller's connection.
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
    /// Built on the caller's open connection. Dispose leaves that connection open, but still rolls
    /// back any transaction begun through this library and not committed.
    /// </summary>
    public sealed class OriginalBasicUnitPriceToCorrectionDBLibrary : BaseDBLibrary
    {
        public OriginalBasicUnitPriceToCorrectionDBLibrary(SQLiteConnection connection) : base(connection) { }

        /// <summary>
        /// Creates the table on the caller's connection, inside any transaction opened through this
        /// library.
        /// </summary>
        public void CreateTable()
        {
            new OriginalBasicUnitPriceToCorrectionDao(Connection).CreateTable();
        }

        /// <summary>
        /// Hands all rows to the DAO in one call, with no batching, unlike the delete methods.
        /// </summary>
        public void Regist(IEnumerable<BasicUnitPriceToCorrectionDBEntity> registData)
        {
            new OriginalBasicUnitPriceToCorrectionDao(Connection).Regist(registData);
        }

        /// <summary>
        /// Codes are sent in batches of at most SqlParamMaxCount (999), so each DELETE stays within
        /// SQLite's host-parameter limit. For example, 2,500 codes give three calls with 999, 999
        /// and 502 codes. An empty list makes no call at all.
        /// </summary>
        public void DeleteRecord(IEnumerable<string> basicUnitPriceCodeList)
        {
            var dao = new OriginalBasicUnitPriceToCorrectionDao(Connection);
            foreach (var chunk in Chunks(basicUnitPriceCodeList, SqlParamMaxCount))
            {
                dao.DeleteRecord(chunk);
            }
        }

        /// <summary>
        /// Uses the same batching. Each batch is a separate statement, so without a transaction a
        /// failure in a later batch leaves the earlier batches already deleted.
        /// </summary>
        public void DeleteNotCharacteristicCorrectionRecord(IEnumerable<string> basicUnitPriceCodeList)
        {
            var dao = new OriginalBasicUnitPriceToCorrectionDao(Connection);
            foreach (var chunk in Chunks(basicUnitPriceCodeList, SqlParamMaxCount))
            {
                dao.DeleteNotCharacteristicCorrectionRecord(chunk);
            }
        }
    }
}
