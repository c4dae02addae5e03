/*
 * Reads, adds and removes remark rows in M_ExpenseKindCommonTableRemarks, each tied to an expense
 * kind year, month, revision and category code plus a common table code. Every method builds its
 * SQL in a StringBuilder and runs it through Dapper on the connection passed to the constructor
 * and kept by BaseDao. Values are bound to the @ names through same-named properties of anonymous
 * objects. Insert works out each new remark's sequence number inside the SQL, Delete clears one
 * common table code at a time, and Select returns all remarks of a category key in display order.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// ExpenseKindCommonTableRemarksDao
    /// 経費種別共通テーブル備考紐付テーブル用データベースアクセスオブジェクトクラス
    /// </summary>
    public class ExpenseKindCommonTableRemarksDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        public ExpenseKindCommonTableRemarksDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 経費種別共通テーブル備考紐付テーブルの条件抽出を行います。
        /// </summary>
        /// <param name="expenseKindYear">経費種別年度</param>
        /// <param name="expenseKindMonth">経費種別月</param>
        /// <param name="expenseKindRevision">経費種別リビジョン</param>
        /// <param name="expenseKindCategoryCode">経費種別カテゴリコード</param>
        /// <returns>ExpenseKindCommonTableRemarksDBEntity</returns>
        public List<ExpenseKindCommonTableRemarksDBEntity> Select(string expenseKindYear, string expenseKindMonth, Int16 expenseKindRevision, string expenseKindCategoryCode)
        {
            //SQL作成
            StringBuilder sb = new StringBuilder();
            // Dapper fills each entity property from the column of the same name, so a renamed
            // column or property is quietly left at its default. Rows come back ordered by
            // CommonTableCode and then CommonTableRemarksSequence, and the result is an empty
            // list, not null, when nothing matches.
            sb.Append("SELECT");
            sb.Append(" ExpenseKindYear,");
            sb.Append(" ExpenseKindMonth,");
            sb.Append(" ExpenseKindRevision,");
            sb.Append(" ExpenseKindCategoryCode,");
            sb.Append(" CommonTableCode,");
            sb.Append(" CommonTableRemarksSequence,");
            sb.Append(" Remarks,");
            sb.Append(" Enabled,");
            sb.Append(" UpdateUserCode,");
            sb.Append(" UpdateTimestamp");
            sb.Append(" FROM M_ExpenseKindCommonTableRemarks");
            // All four key values must match exactly. A null argument is sent as NULL, and since =
            // NULL is never true in SQL, no rows come back. The anonymous object's property names
            // must stay identical to these @ names for binding to work.
            sb.Append(" WHERE ExpenseKindYear = @ExpenseKindYear");
            sb.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            sb.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            sb.Append(" AND ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            //並び順
            sb.Append(" ORDER BY CommonTableCode, CommonTableRemarksSequence");

            //データベースにアクセス
            return Connection.Query<ExpenseKindCommonTableRemarksDBEntity>(
                sb.ToString(),
                new
                {
                    ExpenseKindYear = expenseKindYear,
                    ExpenseKindMonth = expenseKindMonth,
                    ExpenseKindRevision = expenseKindRevision,
                    ExpenseKindCategoryCode = expenseKindCategoryCode
                }).ToList();
        }

        /// <summary>
        /// 経費種別共通テーブル備考紐付テーブルの登録を行います。
        /// </summary>
        /// <param name="entity">ExpenseKindCommonTableRemarksDBEntity</param>
        /// <returns>影響したレコード数</returns>
        public int Insert(ExpenseKindCommonTableRemarksDBEntity entity)
        {
            //SQL作成
            StringBuilder sb = new StringBuilder();
            // No column list is given, so the values below are taken by position and must keep the
            // table's column order and count.
            sb.Append("INSERT INTO M_ExpenseKindCommonTableRemarks");
            sb.Append(" VALUES ");
            sb.Append("(@ExpenseKindYear,");
            sb.Append(" @ExpenseKindMonth,");
            sb.Append(" @ExpenseKindRevision,");
            sb.Append(" @ExpenseKindCategoryCode,");
            sb.Append(" @CommonTableCode,");
            // The sequence is one more than the highest existing sequence for the same key and
            // common table code. With existing sequences 1, 2 and 5 the new row gets 6. With no
            // rows, MAX yields NULL, NULL + 1 stays NULL, and COALESCE turns it into 1.
            sb.Append(" (SELECT");
            sb.Append(" COALESCE(MAX(MEKCTR.CommonTableRemarksSequence) + 1, 1) AS CommonTableRemarksSequence");
            sb.Append(" FROM M_ExpenseKindCommonTableRemarks MEKCTR");
            sb.Append(" WHERE MEKCTR.ExpenseKindYear = @ExpenseKindYear");
            sb.Append(" AND MEKCTR.ExpenseKindMonth = @ExpenseKindMonth");
            sb.Append(" AND MEKCTR.ExpenseKindRevision = @ExpenseKindRevision");
            sb.Append(" AND MEKCTR.ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            sb.Append(" AND MEKCTR.CommonTableCode = @CommonTableCode),");
            // The remaining values come straight from the entity. Execute returns the affected row
            // count, which is 1 for one inserted row.
            sb.Append(" @Remarks,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            //データベースにアクセス
            return Connection.Execute(
                sb.ToString(),
                new
                {
                    entity.ExpenseKindYear,
                    entity.ExpenseKindMonth,
                    entity.ExpenseKindRevision,
                    entity.ExpenseKindCategoryCode,
                    entity.CommonTableCode,
                    entity.CommonTableRemarksSequence,
                    entity.Remarks,
                    entity.Enabled,
                    entity.UpdateUserCode,
                    entity.UpdateTimestamp
                });
        }

        /// <summary>
        /// 経費種別共通テーブル備考紐付テーブルの削除を行います。
        /// </summary>
        /// <param name="expenseKindYear">経費種別年度</param>
        /// <param name="expenseKindMonth">経費種別月</param>
        /// <param name="expenseKindRevision">経費種別リビジョン</param>
        /// <param name="expenseKindCategoryCode">経費種別カテゴリコード</param>
        /// <param name="commonTableCode">共通テーブルコード</param>
        /// <returns>影響したレコード数</returns>
        public int Delete(string expenseKindYear, string expenseKindMonth, Int16 expenseKindRevision, string expenseKindCategoryCode, string commonTableCode)
        {
            //SQL作成
            StringBuilder sb = new StringBuilder();
            // Removes every remark sequence under the given common table code within the key, not
            // a single remark. It returns the number removed, and 0 when nothing matched.
            sb.Append("DELETE FROM M_ExpenseKindCommonTableRemarks");
            sb.Append(" WHERE ExpenseKindYear = @ExpenseKindYear");
            sb.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            sb.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            sb.Append(" AND ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            sb.Append(" AND CommonTableCode = @CommonTableCode");

            //データベースにアクセス
            return Connection.Execute(
                sb.ToString(),
                new
                {
                    ExpenseKindYear = expenseKindYear,
                    ExpenseKindMonth = expenseKindMonth,
                    ExpenseKindRevision = expenseKindRevision,
                    ExpenseKindCategoryCode = expenseKindCategoryCode,
                    CommonTableCode = commonTableCode
                });
        }
    }
}
