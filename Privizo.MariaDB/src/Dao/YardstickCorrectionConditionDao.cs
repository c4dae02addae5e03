/*
 * Reads, adds and removes rows of M_YardstickCorrectionConditions through the MySqlConnection
 * supplied at construction, using Dapper for parameter binding and row mapping. Rows are grouped
 * by five shared keys (year, month, revision, orderer category code and standard category code)
 * plus yardstick code. Within a yardstick code, each row carries a CorrectionConditionSequence.
 * Insert numbers a new row by computing the next sequence in SQL, while CopyInsert writes the
 * sequence held by the entity, so copied rows keep their numbering. Select reads by the five
 * shared keys, and Delete clears all rows of one yardstick code.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using MySql.Data.MySqlClient;

using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 基準単価表補正条件に関連するDAOクラスです。
    /// </summary>
    public class YardstickCorrectionConditionDao : BaseDao
    {
        /// <summary>
        /// <seealso cref="YardstickCorrectionConditionDao"/>のインスタンスを生成します。
        /// 初期化時に指定された<paramref name="connection"/>がトランザクション制御に使用されます。
        /// </summary>
        /// <param name="connection"></param>
        public YardstickCorrectionConditionDao(MySqlConnection connection) : base(connection)
        {
        }

        #region Select

        /// <summary>
        /// <seealso cref="YardstickCorrectionConditionDBEntity"/>の一覧を取得します。
        /// </summary>
        /// <param name="yardstickYear"></param>
        /// <param name="yardstickMonth"></param>
        /// <param name="yardstickRevision"></param>
        /// <param name="yardstickOrdererCategoryCode"></param>
        /// <param name="yardstickStandardCategoryCode"></param>
        /// <returns></returns>
        public List<YardstickCorrectionConditionDBEntity> Select(string yardstickYear,
                                                                 string yardstickMonth,
                                                                 short yardstickRevision,
                                                                 string yardstickOrdererCategoryCode,
                                                                 string yardstickStandardCategoryCode)
        {
            // The fourteen listed columns map by name onto the entity; the three formula columns
            // are returned as stored text and are not evaluated here.
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" YardstickYear,");
            sb.Append(" YardstickMonth,");
            sb.Append(" YardstickRevision,");
            sb.Append(" YardstickOrdererCategoryCode,");
            sb.Append(" YardstickStandardCategoryCode,");
            sb.Append(" YardstickCode,");
            sb.Append(" CorrectionConditionSequence,");
            sb.Append(" CorrectionTargetConstitutionSequence,");
            sb.Append(" CorrectionTargetBasicUnitPriceCodeFormula,");
            sb.Append(" CorrectionCodeFormula,");
            sb.Append(" CorrectionValueFormula,");
            sb.Append(" Enabled,");
            sb.Append(" UpdateUserCode,");
            sb.Append(" UpdateTimestamp");
            sb.Append(" FROM M_YardstickCorrectionConditions");

            // This uses the same five-key filter as the Select methods of the other DAOs, written
            // in the opposite order. The result spans every yardstick code and sequence of that
            // period and category pair, in no specified order.
            sb.Append(" WHERE YardstickYear = @YardstickYear");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");

            // Each member name matches an @ placeholder in the WHERE clause, and Dapper binds the
            // values by those names.
            var parameters = new {
                                     YardstickYear = yardstickYear,
                                     YardstickMonth = yardstickMonth,
                                     YardstickRevision = yardstickRevision,
                                     YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                                     YardstickStandardCategoryCode = yardstickStandardCategoryCode
                                 };

            // The list is empty, not null, when no row matches.
            return Connection.Query<YardstickCorrectionConditionDBEntity>(sb.ToString(), parameters).ToList();
        }
        #endregion

        #region Insert

        /// <summary>
        /// <seealso cref="YardstickCorrectionConditionDBEntity"/>の情報データを登録します。
        /// </summary>
        /// <param name="entity"></param>
        public int Insert(YardstickCorrectionConditionDBEntity entity)
        {
            // VALUES is positional, so the fourteen values must follow the table's column order,
            // which is the same order CopyInsert relies on.
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_YardstickCorrectionConditions");
            sb.Append(" VALUES ");
            sb.Append("(@YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickCode,");
            // CorrectionConditionSequence is one more than the largest sequence among rows with
            // the same six keys, that is, within one yardstick code. For example, sequences 1, 2
            // and 3 give 4, and a gap such as 1 and 4 gives 5 rather than filling 2. With no rows,
            // MAX is NULL and COALESCE makes the first sequence 1.
            sb.Append(" (SELECT");
            sb.Append(" COALESCE(MAX(MYCC.CorrectionConditionSequence) + 1, 1) AS CorrectionConditionSequence");
            sb.Append(" FROM M_YardstickCorrectionConditions MYCC");
            sb.Append(" WHERE MYCC.YardstickYear = @YardstickYear");
            sb.Append(" AND MYCC.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MYCC.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MYCC.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND MYCC.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND MYCC.YardstickCode = @YardstickCode),");
            sb.Append(" @CorrectionTargetConstitutionSequence,");
            sb.Append(" @CorrectionTargetBasicUnitPriceCodeFormula,");
            sb.Append(" @CorrectionCodeFormula,");
            sb.Append(" @CorrectionValueFormula,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            // The properties are read directly from the entity, and together they supply every @
            // placeholder that the statement uses.
            var parameters = new {
                                     entity.YardstickYear,
                                     entity.YardstickMonth,
                                     entity.YardstickRevision,
                                     entity.YardstickOrdererCategoryCode,
                                     entity.YardstickStandardCategoryCode,
                                     entity.YardstickCode,
                                     entity.CorrectionConditionSequence,
                                     entity.CorrectionTargetConstitutionSequence,
                                     entity.CorrectionTargetBasicUnitPriceCodeFormula,
                                     entity.CorrectionCodeFormula,
                                     entity.CorrectionValueFormula,
                                     entity.Enabled,
                                     entity.UpdateUserCode,
                                     entity.UpdateTimestamp
                                 };

            // Returns 1 when the single row is inserted; a failure such as a duplicate key comes
            // back as a MySqlException rather than as 0.
            return Connection.Execute(sb.ToString(), parameters);
        }

        /// <summary>
        /// 指定した情報で新規データを登録します。
        /// </summary>
        /// <param name="entity"></param>
        public int CopyInsert(YardstickCorrectionConditionDBEntity entity)
        {
            // This is identical to Insert except that the sequence is taken from the entity, so
            // copied rows keep their existing numbering, gaps included. The caller is responsible
            // for supplying sequence values that do not clash.
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_YardstickCorrectionConditions");
            sb.Append(" VALUES ");
            sb.Append("(@YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickCode,");
            sb.Append(" @CorrectionConditionSequence,");
            sb.Append(" @CorrectionTargetConstitutionSequence,");
            sb.Append(" @CorrectionTargetBasicUnitPriceCodeFormula,");
            sb.Append(" @CorrectionCodeFormula,");
            sb.Append(" @CorrectionValueFormula,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            var parameters = new {
                                     entity.YardstickYear,
                                     entity.YardstickMonth,
                                     entity.YardstickRevision,
                                     entity.YardstickOrdererCategoryCode,
                                     entity.YardstickStandardCategoryCode,
                                     entity.YardstickCode,
                                     entity.CorrectionConditionSequence,
                                     entity.CorrectionTargetConstitutionSequence,
                                     entity.CorrectionTargetBasicUnitPriceCodeFormula,
                                     entity.CorrectionCodeFormula,
                                     entity.CorrectionValueFormula,
                                     entity.Enabled,
                                     entity.UpdateUserCode,
                                     entity.UpdateTimestamp
                                 };

            return Connection.Execute(sb.ToString(), parameters);
        }
        #endregion

        #region Delete

        /// <summary>
        /// <seealso cref="YardstickCorrectionConditionDBEntity"/>の情報データを削除します。
        /// 削除データは、各キーで指定します。
        /// </summary>
        /// <param name="yardstickYear"></param>
        /// <param name="yardstickMonth"></param>
        /// <param name="yardstickRevision"></param>
        /// <param name="yardstickOrdererCategoryCode"></param>
        /// <param name="yardstickStandardCategoryCode"></param>
        /// <param name="yardstickCode"></param>
        public int Delete(string yardstickYear,
                          string yardstickMonth,
                          short yardstickRevision,
                          string yardstickOrdererCategoryCode,
                          string yardstickStandardCategoryCode,
                          string yardstickCode)
        {
            // Deletes every correction condition of one yardstick code, all sequences at once.
            // Because Insert numbers rows within these same six keys, the next Insert for that
            // code starts again at 1.
            var sb = new StringBuilder();
            sb.Append("DELETE FROM M_YardstickCorrectionConditions");

            sb.Append(" WHERE YardstickYear = @YardstickYear");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND YardstickCode = @YardstickCode");

            // The anonymous members supply the six key values for the placeholders in the WHERE
            // clause.
            var parameters = new { yardstickYear, yardstickMonth, yardstickRevision, yardstickOrdererCategoryCode, yardstickStandardCategoryCode, yardstickCode };

            // Returns the number of deleted rows, or 0 when nothing matched.
            return Connection.Execute(sb.ToString(), parameters);
        }
        #endregion
    }
}
