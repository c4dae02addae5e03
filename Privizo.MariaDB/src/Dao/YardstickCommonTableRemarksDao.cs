/*
 * Reads and writes remark rows in M_YardstickCommonTableRemarks. Each remark belongs to a common
 * table code inside a scope of year, month, revision, orderer category code and standard category
 * code. Select returns a whole scope, grouped by table code and ordered by remark sequence. Insert
 * appends a remark after the last one for the same table code, while CopyInsert writes a row with
 * the sequence it already has. Delete removes every remark of one table code. Each method sends a
 * single parameterized statement through Dapper on the base class's connection.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// YardstickCommonTableRemarksのDAOクラスです。
    /// </summary>
    public class YardstickCommonTableRemarksDao : BaseDao
    {
        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="connection">コネクション</param>
        public YardstickCommonTableRemarksDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 表備考を取得します。
        /// </summary>
        /// <param name="yardstickYear">目安額年度</param>
        /// <param name="yardstickMonth">目安額月</param>
        /// <param name="yardstickRevision">リビジョン</param>
        /// <param name="yardstickOrdererCategoryCode">目安額発注区分コード</param>
        /// <param name="yardstickStandardCategoryCode">目安額積算区分コード</param>
        /// <returns>YardstickCommonTableRemarksのリスト</returns>
        public List<YardstickCommonTableRemarksDBEntity> Select(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode)
        {
            // Only the five scope keys filter this query, so the result mixes the remarks of every
            // table code in the scope.
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" YardstickYear,");
            sql.Append(" YardstickMonth,");
            sql.Append(" YardstickRevision,");
            sql.Append(" YardstickOrdererCategoryCode,");
            sql.Append(" YardstickStandardCategoryCode,");
            sql.Append(" CommonTableCode,");
            sql.Append(" CommonTableRemarksSequence,");
            sql.Append(" Remarks,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_YardstickCommonTableRemarks");
            sql.Append(" WHERE YardstickYear = @YardstickYear");
            sql.Append(" AND YardstickMonth = @YardstickMonth");
            sql.Append(" AND YardstickRevision = @YardstickRevision");
            sql.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            // Ordering by CommonTableCode and then CommonTableRemarksSequence keeps each table's
            // remarks together and in sequence. Example: stored rows (B,1), (A,2), (A,1) come back
            // as (A,1), (A,2), (B,1).
            sql.Append(" ORDER BY CommonTableCode, CommonTableRemarksSequence");

            // Dapper binds these properties by name to the @ placeholders, so each name must match
            // the SQL text exactly.
            var param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
            };

            // Dapper maps each column to the entity property of the same name. An empty scope
            // gives an empty list.
            return Connection.Query<YardstickCommonTableRemarksDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// 表備考を登録をします（表備考順は自動採番）。
        /// </summary>
        /// <param name="entity">YardstickCommonTableRemarksDBEntity</param>
        /// <returns>戻り値</returns>
        public int Insert(YardstickCommonTableRemarksDBEntity entity)
        {
            // The values are positional with no column list, so their order must follow the
            // table's column order exactly.
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_YardstickCommonTableRemarks");
            sql.Append(" VALUES ");
            sql.Append("(@YardstickYear,");
            sql.Append(" @YardstickMonth,");
            sql.Append(" @YardstickRevision,");
            sql.Append(" @YardstickOrdererCategoryCode,");
            sql.Append(" @YardstickStandardCategoryCode,");
            sql.Append(" @CommonTableCode,");
            // The sequence is numbered per table code, not per scope, because the subquery also
            // filters on CommonTableCode. Example: if table A holds sequences 1 and 2 and table B
            // holds 1, a new A remark gets 3 and a new B remark gets 2. A table code with no
            // remarks yet starts at 1 through COALESCE.
            sql.Append(" (SELECT");
            sql.Append(" COALESCE(MAX(MYCTR.CommonTableRemarksSequence) + 1, 1) AS CommonTableRemarksSequence");
            sql.Append(" FROM M_YardstickCommonTableRemarks MYCTR");
            sql.Append(" WHERE MYCTR.YardstickYear = @YardstickYear");
            sql.Append(" AND MYCTR.YardstickMonth = @YardstickMonth");
            sql.Append(" AND MYCTR.YardstickRevision = @YardstickRevision");
            sql.Append(" AND MYCTR.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND MYCTR.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sql.Append(" AND MYCTR.CommonTableCode = @CommonTableCode),");
            sql.Append(" @Remarks,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            var param = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                CommonTableCode = entity.CommonTableCode,
                CommonTableRemarksSequence = entity.CommonTableRemarksSequence,
                Remarks = entity.Remarks,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected-row count Dapper reports, which is 1 when the row is added.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 表備考を複製追加をします（表備考順は既存の値を使用、主にスプレッドシートに設定をするまでの登録を想定）。
        /// </summary>
        /// <param name="entity">YardstickCommonTableRemarksDBEntity</param>
        /// <returns>戻り値</returns>
        public int CopyInsert(YardstickCommonTableRemarksDBEntity entity)
        {
            // Writes CommonTableRemarksSequence as given, so copied remarks keep their numbering
            // and are not renumbered by the database.
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_YardstickCommonTableRemarks");
            sql.Append(" VALUES ");
            sql.Append("(@YardstickYear,");
            sql.Append(" @YardstickMonth,");
            sql.Append(" @YardstickRevision,");
            sql.Append(" @YardstickOrdererCategoryCode,");
            sql.Append(" @YardstickStandardCategoryCode,");
            sql.Append(" @CommonTableCode,");
            // Without an ON DUPLICATE KEY clause, a sequence already stored for the same table
            // code and scope is not overwritten by this insert.
            sql.Append(" @CommonTableRemarksSequence,");
            sql.Append(" @Remarks,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            var param = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                CommonTableCode = entity.CommonTableCode,
                CommonTableRemarksSequence = entity.CommonTableRemarksSequence,
                Remarks = entity.Remarks,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 表備考を削除します。
        /// </summary>
        /// <param name="yardstickYear">目安額年度</param>
        /// <param name="yardstickMonth">目安額月</param>
        /// <param name="yardstickRevision">リビジョン</param>
        /// <param name="yardstickOrdererCategoryCode">目安額発注区分コード</param>
        /// <param name="yardstickStandardCategoryCode">目安額積算区分コード</param>
        /// <param name="commonTableCode">表コード</param>
        /// <returns>戻り値</returns>
        public int Delete(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode, string commonTableCode)
        {
            // There is no sequence filter, so every remark of the table code in that scope is
            // removed. Example: sequences 1, 2 and 3 all go in one call.
            var sql = new StringBuilder();

            sql.Append("DELETE FROM M_YardstickCommonTableRemarks");
            sql.Append(" WHERE YardstickYear = @YardstickYear");
            sql.Append(" AND YardstickMonth = @YardstickMonth");
            sql.Append(" AND YardstickRevision = @YardstickRevision");
            sql.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sql.Append(" AND CommonTableCode = @CommonTableCode");

            var param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
                CommonTableCode = commonTableCode
            };

            // Returns how many remarks were removed; 0 means the table code had none in that
            // scope.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
