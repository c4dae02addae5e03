/*
 * Manages the company's own basic unit prices in M_OriginalBasicUnitPrices: it creates the table,
 * inserts and updates rows in batches, reads them by code or in display order, deletes a set of
 * codes and compacts the database file. Batch writes run one statement per row, and rows are keyed
 * by BasicUnitPriceCode, which the table declares as its primary key. No statement here passes a
 * transaction, and the class offers only the connection constructor.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 単価適用マスタの自社単価に関連する情報を取扱うDaoクラス
    /// </summary>
    public class OriginalBasicUnitPriceDao : Bases.BaseDao
    {

        /// <summary>
        /// インスタンスを取得する
        /// </summary>
        /// <param name="connection">DB接続</param>
        public OriginalBasicUnitPriceDao(SQLiteConnection connection) : base(connection)
        { }

        /// <summary>
        /// 自社単価マスタのレコード数を取得します
        /// </summary>
        /// <returns>レコード数</returns>
        public int GetRecordCount()
        {
            // COUNT(*) always yields exactly one row, so First cannot run out of rows, and an
            // empty table gives 0.
            var sql = new StringBuilder();
            sql.Append(@"SELECT");
            sql.Append(@" COUNT(*)");
            sql.Append(@" FROM M_OriginalBasicUnitPrices");

            return this.Connection.Query<int>(sql.ToString()).First();
        }

        /// <summary>
        /// 現在の最大表示順を取得します
        /// </summary>
        public int GetMaxDisplayOrder()
        {
            // Gives the highest display order in use, which a caller can add one to when numbering
            // new rows; Regist stores whatever DisplayOrder each entity already carries and
            // computes none itself.
            var sql = new StringBuilder();
            sql.Append(@"SELECT");
            sql.Append(@" MAX(MBUP.DisplayOrder)");
            sql.Append(@" FROM M_OriginalBasicUnitPrices MBUP");

            return this.Connection.Query<int?>(sql.ToString()).First() ?? 0;
        }

        /// <summary>
        /// 自社単価マスタのテーブルを作成します
        /// </summary>
        internal void CreateTable()
        {
            // Plain CREATE TABLE with no IF NOT EXISTS, so SQLite raises an error when the table
            // is already there; BasicUnitPriceCode is the primary key, so every code must be
            // unique.
            var sql = new StringBuilder();
            sql.Append(@"CREATE TABLE M_OriginalBasicUnitPrices(");
            sql.Append(@" BasicUnitPriceCode TEXT NOT NULL PRIMARY KEY,");
            sql.Append(@" BasicUnitPriceDisplayCode TEXT NOT NULL,");
            sql.Append(@" BasicUnitPriceName TEXT NOT NULL,");
            sql.Append(@" BasicUnitPriceStandardName TEXT NOT NULL,");
            sql.Append(@" Unit TEXT NOT NULL,");
            sql.Append(@" UnitPrice REAL NOT NULL,");
            sql.Append(@" BasicUnitPriceAggregateCategoryCode TEXT NOT NULL,");
            sql.Append(@" IsNotSiteClosingCorrectionTarget INTEGER NOT NULL,");
            sql.Append(@" UpdateDate TEXT NOT NULL,");
            sql.Append(@" Remarks TEXT NOT NULL,");
            sql.Append(@" DisplayOrder INTERGER NOT NULL );");

            this.Connection.Execute(sql.ToString());
        }

        /// <summary>
        /// 自社単価データを登録します
        /// </summary>
        internal void Regist(IEnumerable<OriginalBasicUnitPriceDBEntity> registData)
        {
            // VALUES are positional and follow the column order declared in CreateTable, so adding
            // or reordering a column there needs the same change here.
            string sql = @"INSERT INTO M_OriginalBasicUnitPrices VALUES" +
                @"( @BasicUnitPriceCode, @BasicUnitPriceDisplayCode, @BasicUnitPriceName, @BasicUnitPriceStandardName, " +
                @"@Unit, @UnitPrice, @BasicUnitPriceAggregateCategoryCode, @IsNotSiteClosingCorrectionTarget, " +
                @"@UpdateDate, @Remarks, @DisplayOrder); ";

            // One INSERT per entity: a duplicate BasicUnitPriceCode breaks the primary key, that
            // Execute throws and the remaining entities are not reached; an empty sequence does
            // nothing.
            foreach (var originalBasicUnitPrice in registData)
            {
                // UpdateDate is turned into text with the pattern yyyy/MM/dd before binding, to
                // fill the TEXT column, and UpdateRecord uses the same pattern so stored dates
                // share one format.
                this.Connection.Execute(sql,
                new
                {
                    BasicUnitPriceCode = originalBasicUnitPrice.BasicUnitPriceCode,
                    BasicUnitPriceDisplayCode = originalBasicUnitPrice.BasicUnitPriceDisplayCode,
                    BasicUnitPriceName = originalBasicUnitPrice.BasicUnitPriceName,
                    BasicUnitPriceStandardName = originalBasicUnitPrice.BasicUnitPriceStandardName,
                    Unit = originalBasicUnitPrice.Unit,
                    UnitPrice = originalBasicUnitPrice.UnitPrice,
                    BasicUnitPriceAggregateCategoryCode = originalBasicUnitPrice.BasicUnitPriceAggregateCategoryCode,
                    IsNotSiteClosingCorrectionTarget = originalBasicUnitPrice.IsNotSiteClosingCorrectionTarget,
                    UpdateDate = originalBasicUnitPrice.UpdateDate.ToString("yyyy/MM/dd"),
                    Remarks = originalBasicUnitPrice.Remarks,
                    DisplayOrder = originalBasicUnitPrice.DisplayOrder
                });
            }
        }

        /// <summary>
        /// 自社単価データを更新をします
        /// </summary>
        internal void UpdateRecord(IEnumerable<OriginalBasicUnitPriceDBEntity> updateData)
        {
            // Every column but the key and DisplayOrder is overwritten, so an updated price keeps
            // its place in the list; a code with no row matches nothing and changes nothing, as
            // the count Execute returns is not read.
            var sb = new StringBuilder();
            sb.Append(@"UPDATE M_OriginalBasicUnitPrices");
            sb.Append(@" SET");
            sb.Append(@" BasicUnitPriceDisplayCode = @BasicUnitPriceDisplayCode,");
            sb.Append(@" BasicUnitPriceName = @BasicUnitPriceName,");
            sb.Append(@" BasicUnitPriceStandardName = @BasicUnitPriceStandardName,");
            sb.Append(@" Unit = @Unit,");
            sb.Append(@" UnitPrice = @UnitPrice,");
            sb.Append(@" BasicUnitPriceAggregateCategoryCode = @BasicUnitPriceAggregateCategoryCode,");
            sb.Append(@" IsNotSiteClosingCorrectionTarget = @IsNotSiteClosingCorrectionTarget,");
            sb.Append(@" UpdateDate = @UpdateDate,");
            sb.Append(@" Remarks = @Remarks");
            sb.Append(@" WHERE BasicUnitPriceCode = @BasicUnitPriceCode");

            string sql = sb.ToString();

            foreach (var updateRow in updateData)
            {
                this.Connection.Execute(sql,
                new
                {
                    BasicUnitPriceCode = updateRow.BasicUnitPriceCode,
                    BasicUnitPriceDisplayCode = updateRow.BasicUnitPriceDisplayCode,
                    BasicUnitPriceName = updateRow.BasicUnitPriceName,
                    BasicUnitPriceStandardName = updateRow.BasicUnitPriceStandardName,
                    Unit = updateRow.Unit,
                    UnitPrice = updateRow.UnitPrice,
                    BasicUnitPriceAggregateCategoryCode = updateRow.BasicUnitPriceAggregateCategoryCode,
                    IsNotSiteClosingCorrectionTarget = updateRow.IsNotSiteClosingCorrectionTarget,
                    UpdateDate = updateRow.UpdateDate.ToString("yyyy/MM/dd"),
                    Remarks = updateRow.Remarks
                });
            }
        }

        /// <summary>
        /// 自社単価マスタの全データを取得します
        /// </summary>
        /// <returns>自社単価情報</returns>
        public IEnumerable<OriginalBasicUnitPriceDBEntity> SelectList()
        {
            // Returns all rows sorted by DisplayOrder; the aliases equal the entity's property
            // names, so Dapper maps them by name.
            var sql = new StringBuilder();
            sql.Append(@"SELECT");
            sql.Append(@" MBUP.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(@" MBUP.BasicUnitPriceDisplayCode AS BasicUnitPriceDisplayCode,");
            sql.Append(@" MBUP.BasicUnitPriceName AS BasicUnitPriceName,");
            sql.Append(@" MBUP.BasicUnitPriceStandardName AS BasicUnitPriceStandardName,");
            sql.Append(@" MBUP.Unit AS Unit,");
            sql.Append(@" MBUP.UnitPrice AS UnitPrice,");
            sql.Append(@" MBUP.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sql.Append(@" MBUP.IsNotSiteClosingCorrectionTarget AS IsNotSiteClosingCorrectionTarget,");
            sql.Append(@" MBUP.UpdateDate AS UpdateDate,");
            sql.Append(@" MBUP.Remarks AS Remarks,");
            sql.Append(@" MBUP.DisplayOrder AS DisplayOrder");
            sql.Append(@" FROM M_OriginalBasicUnitPrices MBUP");
            sql.Append(@" ORDER BY MBUP.DisplayOrder");

            return this.Connection.Query<OriginalBasicUnitPriceDBEntity>(sql.ToString());
        }

        /// <summary>
        /// 自社単価を取得します
        /// </summary>
        /// <param name="basicUnitPriceCode">自社単価コード</param>
        /// <returns>自社単価情報</returns>
        public OriginalBasicUnitPriceDBEntity Select(string basicUnitPriceCode)
        {
            var sql = new StringBuilder();
            sql.Append(@"SELECT");
            sql.Append(@" MBUP.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(@" MBUP.BasicUnitPriceDisplayCode AS BasicUnitPriceDisplayCode,");
            sql.Append(@" MBUP.BasicUnitPriceName AS BasicUnitPriceName,");
            sql.Append(@" MBUP.BasicUnitPriceStandardName AS BasicUnitPriceStandardName,");
            sql.Append(@" MBUP.Unit AS Unit,");
            sql.Append(@" MBUP.UnitPrice AS UnitPrice,");
            sql.Append(@" MBUP.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sql.Append(@" MBUP.IsNotSiteClosingCorrectionTarget AS IsNotSiteClosingCorrectionTarget,");
            sql.Append(@" MBUP.UpdateDate AS UpdateDate,");
            sql.Append(@" MBUP.Remarks AS Remarks,");
            sql.Append(@" MBUP.DisplayOrder AS DisplayOrder");
            sql.Append(@" FROM M_OriginalBasicUnitPrices MBUP");
            sql.Append(@" WHERE MBUP.BasicUnitPriceCode = @basicUnitPriceCode");

            var result = this.Connection.Query<OriginalBasicUnitPriceDBEntity>(sql.ToString(), new { basicUnitPriceCode = basicUnitPriceCode });
            // No match gives null; since the code is the primary key at most one row can exist,
            // and First returns it.
            if (result.Count() <= 0)
            {
                return null;
            }
            return result.First();
        }

        /// <summary>
        /// 自社単価を削除します
        /// </summary>
        /// <param name="basicUnitPriceCodeList">削除対象の自社単価コードリスト</param>
        public void DeleteRecord(IEnumerable<string> basicUnitPriceCodeList)
        {
            var sql = new StringBuilder();
            // Dapper expands IN @parameters into one parameter per code from the array, so the
            // whole list is removed in one statement, and codes with no row are ignored.
            sql.Append(@" DELETE");
            sql.Append(@" FROM M_OriginalBasicUnitPrices");
            sql.Append(@" WHERE BasicUnitPriceCode in @parameters");

            this.Connection.Execute(sql.ToString(), new { parameters = basicUnitPriceCodeList.ToArray() });
        }

        /// <summary>
        /// Vacuum
        /// </summary>
        public void Vacuum()
        {
            // VACUUM rebuilds the database file so that space left by deleted rows is released;
            // SQLite refuses it while a transaction is open on the connection, so it belongs after
            // all writes are committed.
            this.Connection.Execute("VACUUM");
        }
    }
}
