/*
 * Reads, upserts, copies and deletes rows of the M_MachineOperations table through Dapper calls on
 * the Connection that the class gets from BaseDao. Every method builds its SQL in a StringBuilder
 * and binds values from an anonymous object whose property names must match the @ placeholders.
 * Each method returns either a list of MachineOperationDBEntity or the affected-row count from
 * Execute. Year, month, revision, orderer category code and standard category code together pick
 * one set of rows, and the machine operation code picks rows inside that set. DisplayOrder is
 * computed by the database in the upsert but copied from the entity in CopyInsert, and no method
 * here begins a transaction or calls another.
 */
using System;
using System.Collections.Generic;
using Dapper;
using Privizo.MariaDB.DBEntities;
using System.Text;
using System.Linq;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 機械運転単価情報データアクセスオブジェクト
    /// </summary>
    /// <remarks>
    /// 機械運転単価情報に対するCRUDを行うクラスです。
    /// </remarks>
    public class MachineOperationDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクションオブジェクト</param>
        /// <exception cref="System.ArgumentNullException">引数 connection が null参照です。</exception>
        public MachineOperationDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 機械運転単価情報一覧を取得
        /// </summary>
        /// <param name="machineOperationYear">機械運転単価年</param>
        /// <param name="machineOperationMonth">機械運転単価月</param>
        /// <param name="machineOperationRevision">機械運転単価改訂回</param>
        /// <param name="machineOperationOrdererCategoryCode">発注者区分コード</param>
        /// <param name="machineOperationStandardCategoryCode">積算区分コード</param>
        /// <returns>機械運転単価情報一覧</returns>
        public List<MachineOperationDBEntity> Select(string machineOperationYear, string machineOperationMonth, Int16 machineOperationRevision, string machineOperationOrdererCategoryCode, string machineOperationStandardCategoryCode)
        {
            // The column list names each column explicitly so Dapper can map it by name onto a
            // MachineOperationDBEntity property of the same name; a column added to the table is
            // not read until it is added to this list.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MachineOperationYear,");
            sql.Append(" MachineOperationMonth,");
            sql.Append(" MachineOperationRevision,");
            sql.Append(" MachineOperationOrdererCategoryCode,");
            sql.Append(" MachineOperationStandardCategoryCode,");
            sql.Append(" MachineOperationCode,");
            sql.Append(" MachineOperationDisplayCode,");
            sql.Append(" MachineOperationName,");
            sql.Append(" MachineOperationNameKana,");
            sql.Append(" MachineOperationNameAlias,");
            sql.Append(" MachineOperationStandardName,");
            sql.Append(" PriceTableType,");
            sql.Append(" QuantitySurveyFormula,");
            sql.Append(" UnitFormula,");
            sql.Append(" UnitPriceRoundFormula,");
            sql.Append(" Document,");
            sql.Append(" UpdateDate,");
            sql.Append(" StatementYearMonth,");
            sql.Append(" Remarks,");
            sql.Append(" DisplayOrder,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_MachineOperations");
            // All five scope values must match, so a null argument yields no rows, because an SQL
            // equality test against NULL is never true.
            sql.Append(" WHERE MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MachineOperationYear = @MachineOperationYear");
            // Rows come back in DisplayOrder order with no tie-breaker, so rows that share a
            // DisplayOrder value have no fixed order between them.
            sql.Append(" ORDER BY DisplayOrder");

            // The property names of this anonymous object are the parameter names Dapper binds, so
            // renaming one without renaming its @ placeholder leaves that placeholder without a
            // value.
            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };

            // Query reads every matching row and ToList materialises them into a new list; when
            // nothing matches, the result is an empty list rather than null.
            return Connection.Query<MachineOperationDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// 機械運転単価情報一覧を取得
        /// 積算区分指定無し
        /// </summary>
        /// <param name="machineOperationYear">機械運転単価年</param>
        /// <param name="machineOperationMonth">機械運転単価月</param>
        /// <param name="machineOperationRevision">機械運転単価改訂回</param>
        /// <param name="machineOperationOrdererCategoryCode">発注者区分コード</param>
        /// <returns>機械運転単価情報一覧</returns>
        public List<MachineOperationDBEntity> Select(string machineOperationYear, string machineOperationMonth, Int16 machineOperationRevision, string machineOperationOrdererCategoryCode)
        {
            // This overload is the five-value query without the standard category condition, so it
            // returns the rows of every standard category under the given year, month, revision
            // and orderer category in one list.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MachineOperationYear,");
            sql.Append(" MachineOperationMonth,");
            sql.Append(" MachineOperationRevision,");
            sql.Append(" MachineOperationOrdererCategoryCode,");
            sql.Append(" MachineOperationStandardCategoryCode,");
            sql.Append(" MachineOperationCode,");
            sql.Append(" MachineOperationDisplayCode,");
            sql.Append(" MachineOperationName,");
            sql.Append(" MachineOperationNameKana,");
            sql.Append(" MachineOperationNameAlias,");
            sql.Append(" MachineOperationStandardName,");
            sql.Append(" PriceTableType,");
            sql.Append(" QuantitySurveyFormula,");
            sql.Append(" UnitFormula,");
            sql.Append(" UnitPriceRoundFormula,");
            sql.Append(" Document,");
            sql.Append(" UpdateDate,");
            sql.Append(" StatementYearMonth,");
            sql.Append(" Remarks,");
            sql.Append(" DisplayOrder,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_MachineOperations");
            // Rows from different standard categories are mixed here, and
            // InsertOnDuplicateKeyUpdate numbers DisplayOrder separately within each standard
            // category, so the same DisplayOrder value can occur once per category.
            sql.Append(" WHERE MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MachineOperationYear = @MachineOperationYear");
            // Ordering is by DisplayOrder alone, so rows of different categories that share a
            // value come back in whatever order the database yields; the five-argument overload
            // keeps one category per call.
            sql.Append(" ORDER BY DisplayOrder");

            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode
            };

            return Connection.Query<MachineOperationDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// 機械運転単価情報を登録
        /// 機械運転単価情報がすでに登録されていた場合は更新する
        /// </summary>
        /// <param name="entity">登録する機械運転単価情報</param>
        /// <returns>影響を受けた行数</returns>
        public int InsertOnDuplicateKeyUpdate(MachineOperationDBEntity entity)
        {
            // The INSERT gives no column list, so the values are matched to the table's columns by
            // position; the order below must stay the same as the table's column order, and a
            // column added to the table makes the value count no longer match.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperations");
            sql.Append(" VALUES ");
            sql.Append("(@MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @MachineOperationDisplayCode,");
            sql.Append(" @MachineOperationName,");
            sql.Append(" @MachineOperationNameKana,");
            sql.Append(" @MachineOperationNameAlias,");
            sql.Append(" @MachineOperationStandardName,");
            sql.Append(" @PriceTableType,");
            sql.Append(" @QuantitySurveyFormula,");
            sql.Append(" @UnitFormula,");
            sql.Append(" @UnitPriceRoundFormula,");
            sql.Append(" @Document,");
            sql.Append(" @UpdateDate,");
            sql.Append(" @StatementYearMonth,");
            sql.Append(" @Remarks,");
            // DisplayOrder is not taken from the entity: this subquery places the new row after
            // the last one in the same five-value scope. Example: if the scope already holds
            // DisplayOrder 1, 2 and 5, MAX is 5 and the new row gets 6; if the scope is empty, MAX
            // is NULL, NULL + 1 is NULL, and COALESCE falls back to 1.
            sql.Append(" (SELECT");
            sql.Append(" COALESCE(MAX(MMO.DisplayOrder) + 1, 1) AS DisplayOrder");
            sql.Append(" FROM M_MachineOperations MMO");
            sql.Append(" WHERE MMO.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MMO.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MMO.MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MMO.MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MMO.MachineOperationYear = @MachineOperationYear),");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");
            // When the new row collides with an existing primary or unique key, the columns listed
            // after this clause are overwritten with the entity's values instead of a second row
            // being added.
            sql.Append(" ON DUPLICATE KEY UPDATE");
            sql.Append(" MachineOperationDisplayCode = @MachineOperationDisplayCode,");
            sql.Append(" MachineOperationName = @MachineOperationName,");
            sql.Append(" MachineOperationNameKana = @MachineOperationNameKana,");
            sql.Append(" MachineOperationNameAlias = @MachineOperationNameAlias,");
            sql.Append(" MachineOperationStandardName = @MachineOperationStandardName,");
            sql.Append(" PriceTableType = @PriceTableType,");
            sql.Append(" QuantitySurveyFormula = @QuantitySurveyFormula,");
            sql.Append(" UnitFormula = @UnitFormula,");
            sql.Append(" UnitPriceRoundFormula = @UnitPriceRoundFormula,");
            sql.Append(" Document =@Document,");
            sql.Append(" UpdateDate = @UpdateDate,");
            sql.Append(" StatementYearMonth = @StatementYearMonth,");
            sql.Append(" Remarks = @Remarks,");
            // The update list leaves out the five scope columns, MachineOperationCode and
            // DisplayOrder, so an existing row keeps those values, including its place in the
            // display order; the computed DisplayOrder only takes effect when a new row is
            // inserted.
            sql.Append(" Enabled = @Enabled,");
            sql.Append(" UpdateUserCode = @UpdateUserCode,");
            sql.Append(" UpdateTimestamp = @UpdateTimestamp");

            var param = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = entity.MachineOperationStandardCategoryCode,
                MachineOperationCode = entity.MachineOperationCode,
                MachineOperationDisplayCode = entity.MachineOperationDisplayCode,
                MachineOperationName = entity.MachineOperationName,
                MachineOperationNameKana = entity.MachineOperationNameKana,
                MachineOperationNameAlias = entity.MachineOperationNameAlias,
                MachineOperationStandardName = entity.MachineOperationStandardName,
                PriceTableType = entity.PriceTableType,
                QuantitySurveyFormula = entity.QuantitySurveyFormula,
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

            // Returns the affected-row count that MySQL reports for the insert-or-update
            // statement.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 機械運転単価情報を登録
        /// </summary>
        /// <param name="entity">登録する機械運転単価情報</param>
        /// <returns>影響を受けた行数</returns>
        public int CopyInsert(MachineOperationDBEntity entity)
        {
            // CopyInsert uses the same positional INSERT as the upsert but with no subquery and no
            // ON DUPLICATE KEY clause, so the row keeps whatever DisplayOrder the caller put in
            // the entity.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperations");
            sql.Append(" VALUES ");
            sql.Append("(@MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @MachineOperationDisplayCode,");
            sql.Append(" @MachineOperationName,");
            sql.Append(" @MachineOperationNameKana,");
            sql.Append(" @MachineOperationNameAlias,");
            sql.Append(" @MachineOperationStandardName,");
            sql.Append(" @PriceTableType,");
            sql.Append(" @QuantitySurveyFormula,");
            sql.Append(" @UnitFormula,");
            sql.Append(" @UnitPriceRoundFormula,");
            sql.Append(" @Document,");
            sql.Append(" @UpdateDate,");
            sql.Append(" @StatementYearMonth,");
            sql.Append(" @Remarks,");
            sql.Append(" @DisplayOrder,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            // With no ON DUPLICATE KEY clause, a row that collides with an existing primary or
            // unique key is rejected by the server rather than updated, and Execute throws instead
            // of returning a count.
            sql.Append(" @UpdateTimestamp)");

            var param = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = entity.MachineOperationStandardCategoryCode,
                MachineOperationCode = entity.MachineOperationCode,
                MachineOperationDisplayCode = entity.MachineOperationDisplayCode,
                MachineOperationName = entity.MachineOperationName,
                MachineOperationNameKana = entity.MachineOperationNameKana,
                MachineOperationNameAlias = entity.MachineOperationNameAlias,
                MachineOperationStandardName = entity.MachineOperationStandardName,
                PriceTableType = entity.PriceTableType,
                QuantitySurveyFormula = entity.QuantitySurveyFormula,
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

            // Returns the affected-row count, which is 1 for the single row this statement
            // inserts.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 指定コードの機械運転単価情報を削除
        /// </summary>
        /// <param name="machineOperationYear">機械運転単価年</param>
        /// <param name="machineOperationMonth">機械運転単価月</param>
        /// <param name="machineOperationRevision">機械運転単価改訂回</param>
        /// <param name="machineOperationOrdererCategoryCode">発注者区分コード</param>
        /// <param name="machineOperationStandardCategoryCode">積算区分コード</param>
        /// <param name="machineOperationCode">機械運転単価基準コード</param>
        /// <returns>影響を受けた行数</returns>
        public int Delete(string machineOperationYear,
                                   string machineOperationMonth,
                                   Int16 machineOperationRevision,
                                   string machineOperationOrdererCategoryCode,
                                   string machineOperationStandardCategoryCode,
                                   string machineOperationCode)
        {
            // Only rows that match all six values are removed; a null argument matches nothing, so
            // nothing is deleted and 0 is returned.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_MachineOperations");
            // The statement names only M_MachineOperations. Rows in
            // M_MachineOperationFreeLoanMachinePrices and M_MachineOperationPDFConditions that
            // share these six values are handled by the Delete methods of their own DAOs.
            sql.Append(" WHERE MachineOperationCode = @MachineOperationCode");
            sql.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MachineOperationYear = @MachineOperationYear");

            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode,
                MachineOperationCode = machineOperationCode
            };

            // Returns the number of rows removed; 0 means that no row matched the six values.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
