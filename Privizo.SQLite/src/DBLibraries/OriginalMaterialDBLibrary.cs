/*
 * Reads and writes the own materials of price-table conditions in the user file OriginalMaterial.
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
    /// Reads and writes own-material rows through OriginalMaterialDao, opening either the
    /// OriginalMaterial user file by its static path or a connection the caller passes in. Every
    /// method builds a fresh DAO on the inherited Connection and forwards to it, so all work goes
    /// to one database and this class keeps no state between calls.
    /// </summary>
    public sealed class OriginalMaterialDBLibrary : BaseDBLibrary
    {
        public OriginalMaterialDBLibrary() : base(OriginalMaterialDBFile.DatabaseFilePath) { }

        /// <summary>
        /// Uses a connection the caller already holds instead of opening the file path itself.
        /// </summary>
        public OriginalMaterialDBLibrary(SQLiteConnection connection) : base(connection) { }

        public bool IsEmptyTable()
        {
            return new OriginalMaterialDao(Connection).GetRecordCount() == 0;
        }

        public int GetNewDisplayOrder()
        {
            var dao = new OriginalMaterialDao(Connection);
            // An empty table gives 0 and skips GetMaxDisplayOrder. Otherwise the result is one
            // past the highest order, so a table whose largest DisplayOrder is 4 yields 5.
            return dao.GetRecordCount() > 0 ? dao.GetMaxDisplayOrder() + 1 : 0;
        }

        public void CreateTable()
        {
            new OriginalMaterialDao(Connection).CreateTable();
        }

        public IEnumerable<OriginalMaterialDBEntity> Select(string priceTableCode, string conditionCode, string conditionItemCode)
        {
            var dao = new OriginalMaterialDao(Connection);
            return dao.Select(priceTableCode, conditionCode, conditionItemCode);
        }

        public IEnumerable<OriginalMaterialDBEntity> Select(string priceTableCode, string conditionCode, string conditionItemCode, string basicUnitPriceCode)
        {
            var dao = new OriginalMaterialDao(Connection);
            return dao.Select(priceTableCode, conditionCode, conditionItemCode, basicUnitPriceCode);
        }

        public void Regist(IEnumerable<OriginalMaterialDBEntity> registData)
        {
            new OriginalMaterialDao(Connection).Regist(registData);
        }

        public void UpdateRecord(IEnumerable<OriginalMaterialDBEntity> updateData)
        {
            new OriginalMaterialDao(Connection).UpdateRecord(updateData);
        }

        public void DeleteRecord(string priceTableCode, string conditionCode, string conditionItemCode, IEnumerable<string> basicUnitPriceCodeList)
        {
            var dao = new OriginalMaterialDao(Connection);
            // The three condition codes stay fixed and only the basic unit price codes are cut up
            // by Chunks, with SqlParamMaxCount as its size argument. Each chunk is deleted by its
            // own DAO call.
            foreach (var chunk in Chunks(basicUnitPriceCodeList, SqlParamMaxCount))
            {
                dao.DeleteRecord(priceTableCode, conditionCode, conditionItemCode, chunk);
            }
        }

        public void Vacuum()
        {
            new OriginalMaterialDao(Connection).Vacuum();
        }
    }
}
