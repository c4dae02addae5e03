/*
 * Reads and writes rows of the M_Yardsticks table through Dapper, using the MySqlConnection the
 * caller hands in. Each statement is a fixed SQL text built in a StringBuilder. Every value
 * travels as an @-named parameter taken from an anonymous object, so no input is spliced into the
 * SQL. Rows are addressed by year, month, revision, orderer category and standard category, with
 * the yardstick code added when one row is meant. The two insert paths differ in display order:
 * the upsert lets the database assign the next number in the group, while the copy insert writes
 * the number carried by the entity.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// Holds no state besides the connection given to the base constructor; each method builds one
    /// SQL statement and runs it on Connection.
    /// </summary>
    public class YardstickDao : Bases.BaseDao
    {
        public YardstickDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 物件基準を取得する
        /// </summary>
        /// <param name="yardstickYear"></param>
        /// <param name="yardstickMonth"></param>
        /// <param name="yardstickRevision"></param>
        /// <param name="yardstickOrdererCategoryCode"></param>
        /// <param name="yardstickStandardCategoryCode"></param>
        /// <returns></returns>
        public List<YardstickDBEntity> Select(
            string yardstickYear
            , string yardstickMonth
            , short yardstickRevision
            , string yardstickOrdererCategoryCode
            , string yardstickStandardCategoryCode)
        {
            // Columns are named one by one so Dapper can map each onto the YardstickDBEntity
            // property of the same name; a column added here needs a matching property before its
            // value reaches the entity.
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" YardstickYear,");
            sb.Append(" YardstickMonth,");
            sb.Append(" YardstickRevision,");
            sb.Append(" YardstickOrdererCategoryCode,");
            sb.Append(" YardstickStandardCategoryCode,");
            sb.Append(" YardstickCode,");
            sb.Append(" YardstickDisplayCode,");
            sb.Append(" YardstickName,");
            sb.Append(" YardstickNameKana,");
            sb.Append(" YardstickNameAlias,");
            sb.Append(" YardstickStandardName,");
            sb.Append(" PriceTableType,");
            sb.Append(" UnitFormula,");
            sb.Append(" UnitPriceRoundFormula,");
            sb.Append(" Document,");
            sb.Append(" UpdateDate,");
            sb.Append(" StatementYearMonth,");
            sb.Append(" Remarks,");
            sb.Append(" DisplayOrder,");
            sb.Append(" Enabled,");
            sb.Append(" UpdateUserCode,");
            sb.Append(" UpdateTimestamp");

            sb.Append(" FROM M_Yardsticks");
            // All five filters must match exactly. A null argument is sent as SQL NULL, and "=
            // NULL" is never true, so a null for any key yields an empty list rather than all
            // rows.
            sb.Append(" WHERE YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickYear = @YardstickYear");
            // Rows come back in DisplayOrder, the per-group sequence that
            // InsertOnDuplicateKeyUpdate assigns; SQL sets no order among rows with equal
            // DisplayOrder.
            sb.Append(" ORDER BY DisplayOrder");

            // Each property name here is the @ name Dapper binds, so renaming one without changing
            // the SQL leaves that placeholder without a value.
            var parameters = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode
            };

            // Query buffers every row before ToList copies them into a List, so the result is
            // fully loaded when this returns; no match gives an empty list, not null.
            return Connection.Query<YardstickDBEntity>(sb.ToString(), parameters).ToList();
        }

        /// <summary>
        /// 物件基準を取得する
        /// </summary>
        /// <param name="yardstickYear"></param>
        /// <param name="yardstickMonth"></param>
        /// <param name="yardstickRevision"></param>
        /// <param name="yardstickOrdererCategoryCode"></param>
        /// <returns></returns>
        public List<YardstickDBEntity> Select(
            string yardstickYear
            , string yardstickMonth
            , short yardstickRevision
            , string yardstickOrdererCategoryCode)
        {
            // Same column list as the five-key overload, so both overloads fill the entity in the
            // same way.
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" YardstickYear,");
            sb.Append(" YardstickMonth,");
            sb.Append(" YardstickRevision,");
            sb.Append(" YardstickOrdererCategoryCode,");
            sb.Append(" YardstickStandardCategoryCode,");
            sb.Append(" YardstickCode,");
            sb.Append(" YardstickDisplayCode,");
            sb.Append(" YardstickName,");
            sb.Append(" YardstickNameKana,");
            sb.Append(" YardstickNameAlias,");
            sb.Append(" YardstickStandardName,");
            sb.Append(" PriceTableType,");
            sb.Append(" UnitFormula,");
            sb.Append(" UnitPriceRoundFormula,");
            sb.Append(" Document,");
            sb.Append(" UpdateDate,");
            sb.Append(" StatementYearMonth,");
            sb.Append(" Remarks,");
            sb.Append(" DisplayOrder,");
            sb.Append(" Enabled,");
            sb.Append(" UpdateUserCode,");
            sb.Append(" UpdateTimestamp");

            sb.Append(" FROM M_Yardsticks");
            // Without the standard-category filter, this returns the yardsticks of every standard
            // category under one orderer category and year/month/revision.
            sb.Append(" WHERE YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickYear = @YardstickYear");
            // InsertOnDuplicateKeyUpdate numbers DisplayOrder separately for each standard
            // category, so values repeat here across categories. For example, two categories that
            // each hold orders 1 and 2 come back as 1, 1, 2, 2, with no set order inside each
            // pair.
            sb.Append(" ORDER BY DisplayOrder");

            var parameters = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode
            };

            return Connection.Query<YardstickDBEntity>(sb.ToString(), parameters).ToList();
        }

        /// <summary>
        /// 物件基準を登録する
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int InsertOnDuplicateKeyUpdate(YardstickDBEntity entity)
        {
            // INSERT without a column list binds values by position to the table's column order.
            // The placeholders below must stay in exactly the column order of M_Yardsticks, and
            // adding or reordering a table column breaks this statement.
            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO M_Yardsticks");
            sb.Append(" VALUES ");
            sb.Append("(@YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickCode,");
            sb.Append(" @YardstickDisplayCode,");
            sb.Append(" @YardstickName,");
            sb.Append(" @YardstickNameKana,");
            sb.Append(" @YardstickNameAlias,");
            sb.Append(" @YardstickStandardName,");
            sb.Append(" @PriceTableType,");
            sb.Append(" @UnitFormula,");
            sb.Append(" @UnitPriceRoundFormula,");
            sb.Append(" @Document,");
            sb.Append(" @UpdateDate,");
            sb.Append(" @StatementYearMonth,");
            sb.Append(" @Remarks,");
            // The server computes the display order rather than taking it from the entity: one
            // more than the highest DisplayOrder among rows sharing all five group keys. Example:
            // a group holding 1, 2 and 5 gives 6. For an empty group, MAX is NULL and NULL + 1 is
            // NULL, so COALESCE falls back to 1.
            sb.Append(" (SELECT");
            sb.Append(" COALESCE(MAX(MY.DisplayOrder) + 1, 1) AS DisplayOrder");
            sb.Append(" FROM M_Yardsticks MY");
            sb.Append(" WHERE MY.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND MY.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND MY.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MY.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MY.YardstickYear = @YardstickYear),");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");
            // When the new row collides with a primary or unique key of M_Yardsticks, the stored
            // row is updated instead. Only the columns listed here are overwritten; the five group
            // keys, YardstickCode and DisplayOrder keep their stored values, so an update never
            // moves a row within the display order.
            sb.Append(" ON DUPLICATE KEY UPDATE");
            sb.Append(" YardstickDisplayCode = @YardstickDisplayCode,");
            sb.Append(" YardstickName = @YardstickName,");
            sb.Append(" YardstickNameKana = @YardstickNameKana,");
            sb.Append(" YardstickNameAlias = @YardstickNameAlias,");
            sb.Append(" YardstickStandardName = @YardstickStandardName,");
            sb.Append(" PriceTableType = @PriceTableType,");
            sb.Append(" UnitFormula = @UnitFormula,");
            sb.Append(" UnitPriceRoundFormula = @UnitPriceRoundFormula,");
            sb.Append(" Document = @Document,");
            sb.Append(" UpdateDate = @UpdateDate,");
            sb.Append(" StatementYearMonth = @StatementYearMonth,");
            sb.Append(" Remarks = @Remarks,");
            sb.Append(" Enabled = @Enabled,");
            sb.Append(" UpdateUserCode = @UpdateUserCode,");
            sb.Append(" UpdateTimestamp = @UpdateTimestamp");

            // Values are read from the entity but the entity is never written back, so after this
            // call its DisplayOrder does not show the number the database assigned.
            var parameters = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickCode = entity.YardstickCode,
                YardstickDisplayCode = entity.YardstickDisplayCode,
                YardstickName = entity.YardstickName,
                YardstickNameKana= entity.YardstickNameKana,
                YardstickNameAlias = entity.YardstickNameAlias,
                YardstickStandardName = entity.YardstickStandardName,
                PriceTableType = entity.PriceTableType,
                UnitFormula = entity.UnitFormula,
                UnitPriceRoundFormula = entity.UnitPriceRoundFormula,
                Document = entity.Document,
                UpdateDate = entity.UpdateDate,
                StatementYearMonth = entity.StatementYearMonth,
                Remarks = entity.Remarks,
                DisplayOrder = entity.DisplayOrder,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected-row count reported by the server. For this upsert the count is
            // not simply one per call, because MariaDB counts an update of an existing row
            // differently from a fresh insert.
            return Connection.Execute(sb.ToString(), parameters);
        }

        /// <summary>
        /// 物件基準を登録する（単純InsertのみでUpsert機能無し / 複製用）
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int CopyInsert(YardstickDBEntity entity)
        {
            // Uses the same positional VALUES list as the upsert, so it must also follow the
            // table's column order. Here DisplayOrder comes from the entity, which keeps a copied
            // row at the position it held in its source.
            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO M_Yardsticks");
            sb.Append(" VALUES ");
            sb.Append("(@YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickCode,");
            sb.Append(" @YardstickDisplayCode,");
            sb.Append(" @YardstickName,");
            sb.Append(" @YardstickNameKana,");
            sb.Append(" @YardstickNameAlias,");
            sb.Append(" @YardstickStandardName,");
            sb.Append(" @PriceTableType,");
            sb.Append(" @UnitFormula,");
            sb.Append(" @UnitPriceRoundFormula,");
            sb.Append(" @Document,");
            sb.Append(" @UpdateDate,");
            sb.Append(" @StatementYearMonth,");
            sb.Append(" @Remarks,");
            sb.Append(" @DisplayOrder,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            // With no ON DUPLICATE KEY clause, a key collision is not absorbed: the server rejects
            // the row and the call throws a MySqlException instead of returning 0.
            sb.Append(" @UpdateTimestamp)");

            var parameters = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickCode = entity.YardstickCode,
                YardstickDisplayCode = entity.YardstickDisplayCode,
                YardstickName = entity.YardstickName,
                YardstickNameKana = entity.YardstickNameKana,
                YardstickNameAlias = entity.YardstickNameAlias,
                YardstickStandardName = entity.YardstickStandardName,
                PriceTableType = entity.PriceTableType,
                UnitFormula = entity.UnitFormula,
                UnitPriceRoundFormula = entity.UnitPriceRoundFormula,
                Document = entity.Document,
                UpdateDate = entity.UpdateDate,
                StatementYearMonth = entity.StatementYearMonth,
                Remarks = entity.Remarks,
                DisplayOrder = entity.DisplayOrder,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected-row count, 1 for a stored row.
            return Connection.Execute(sb.ToString(), parameters);
        }

        /// <summary>
        /// 物件基準を削除する
        /// </summary>
        /// <param name="yardstickYear"></param>
        /// <param name="yardstickMonth"></param>
        /// <param name="yardstickRevision"></param>
        /// <param name="yardstickOrdererCategoryCode"></param>
        /// <param name="yardstickStandardCategoryCode"></param>
        /// <param name="yardstickCode"></param>
        /// <returns></returns>
        public int Delete(
            string yardstickYear
            , string yardstickMonth
            , short yardstickRevision
            , string yardstickOrdererCategoryCode
            , string yardstickStandardCategoryCode
            , string yardstickCode)
        {
            // Removes one yardstick, matched by its code plus all five group keys; all six must be
            // equal for a row to go.
            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM M_Yardsticks");
            sb.Append(" WHERE YardstickCode = @YardstickCode");
            sb.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickYear = @YardstickYear");

            var parameters = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
                YardstickCode = yardstickCode
            };

            // Returns the number of rows deleted, which is 0 when nothing matched, including when
            // any argument is null.
            return Connection.Execute(sb.ToString(), parameters);
        }
    }
}
