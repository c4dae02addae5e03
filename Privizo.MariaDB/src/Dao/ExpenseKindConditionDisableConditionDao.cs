/*
 * Reads, adds and removes the disable-condition rows in M_ExpenseKindConditionDisableConditions.
 * Each row belongs to an expense kind code within a year, month, revision and category key. Select
 * returns every such row for the category, Insert appends one row per call with a sequence number
 * computed in SQL, and Delete drops all rows of one expense kind code. SQL is assembled in a
 * StringBuilder and executed through Dapper on the connection held by BaseDao, with values bound
 * by parameter name.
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
    /// ExpenseKindConditionDisableConditionDao
    /// 経費種別件名無効条件テーブル用データベースアクセスオブジェクトクラス
    /// </summary>
    public class ExpenseKindConditionDisableConditionDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        public ExpenseKindConditionDisableConditionDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 経費種別件名無効条件テーブルの条件抽出を行います。
        /// </summary>
        /// <param name="expenseKindYear">経費種別年度</param>
        /// <param name="expenseKindMonth">経費種別月</param>
        /// <param name="expenseKindRevision">経費種別リビジョン</param>
        /// <param name="expenseKindCategoryCode">経費種別カテゴリコード</param>
        /// <returns>ExpenseKindConditionDisableConditionDBEntity</returns>
        public List<ExpenseKindConditionDisableConditionDBEntity> Select(string expenseKindYear, string expenseKindMonth, Int16 expenseKindRevision, string expenseKindCategoryCode)
        {
            //SQL作成
            StringBuilder sb = new StringBuilder();
            // Every column is read through the MEKCDC alias and renamed back to its own name with
            // AS. That keeps the result column names equal to the entity properties Dapper fills.
            sb.Append("SELECT");
            sb.Append(" MEKCDC.ExpenseKindYear AS ExpenseKindYear,");
            sb.Append(" MEKCDC.ExpenseKindMonth AS ExpenseKindMonth,");
            sb.Append(" MEKCDC.ExpenseKindRevision AS ExpenseKindRevision,");
            sb.Append(" MEKCDC.ExpenseKindCategoryCode AS ExpenseKindCategoryCode,");
            sb.Append(" MEKCDC.ExpenseKindCode AS ExpenseKindCode,");
            sb.Append(" MEKCDC.DisableConditionSequence AS DisableConditionSequence,");
            sb.Append(" MEKCDC.DisableConditionFormula AS DisableConditionFormula,");
            sb.Append(" MEKCDC.DisableConditionCode AS DisableConditionCode,");
            sb.Append(" MEKCDC.DisableConditionItemCode AS DisableConditionItemCode,");
            sb.Append(" MEKCDC.Enabled AS Enabled,");
            sb.Append(" MEKCDC.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MEKCDC.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_ExpenseKindConditionDisableConditions MEKCDC");
            // Only the category key is filtered, so rows of all expense kind codes come back
            // together, in no order the statement fixes. Callers separate them by ExpenseKindCode
            // and DisableConditionSequence as needed. A key with no rows gives an empty list, and
            // a null argument matches nothing because = NULL is never true.
            sb.Append(" WHERE MEKCDC.ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            sb.Append(" AND MEKCDC.ExpenseKindRevision = @ExpenseKindRevision");
            sb.Append(" AND MEKCDC.ExpenseKindMonth = @ExpenseKindMonth");
            sb.Append(" AND MEKCDC.ExpenseKindYear = @ExpenseKindYear");

            //データベースにアクセス
            return Connection.Query<ExpenseKindConditionDisableConditionDBEntity>(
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
        /// 経費種別件名無効条件テーブルの登録を行います。
        /// </summary>
        /// <param name="entity">ExpenseKindConditionDisableConditionDBEntity</param>
        /// <returns>影響したレコード数</returns>
        public int Insert(ExpenseKindConditionDisableConditionDBEntity entity)
        {
            //SQL作成
            StringBuilder sb = new StringBuilder();
            // The VALUES list has no column names, so it must match the table's columns one by
            // one, in order.
            sb.Append("INSERT INTO M_ExpenseKindConditionDisableConditions");
            sb.Append(" VALUES ");
            sb.Append("(@ExpenseKindYear,");
            sb.Append(" @ExpenseKindMonth,");
            sb.Append(" @ExpenseKindRevision,");
            sb.Append(" @ExpenseKindCategoryCode,");
            sb.Append(" @ExpenseKindCode,");
            // DisableConditionSequence is numbered per expense kind code: the subquery takes the
            // largest sequence already stored for that code and key and adds 1, so existing
            // sequences 1 and 2 give 3. When the code has no rows, MAX is NULL and COALESCE falls
            // back to 1. After Delete clears a code, its next insert therefore starts again at 1.
            sb.Append(" (SELECT");
            sb.Append(" COALESCE(MAX(MEKCDC.DisableConditionSequence) + 1, 1) AS DisableConditionSequence");
            sb.Append(" FROM M_ExpenseKindConditionDisableConditions MEKCDC");
            sb.Append(" WHERE MEKCDC.ExpenseKindCode = @ExpenseKindCode");
            sb.Append(" AND MEKCDC.ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            sb.Append(" AND MEKCDC.ExpenseKindRevision = @ExpenseKindRevision");
            sb.Append(" AND MEKCDC.ExpenseKindMonth = @ExpenseKindMonth");
            sb.Append(" AND MEKCDC.ExpenseKindYear = @ExpenseKindYear),");
            // The formula, code and item code are stored exactly as the entity carries them, after
            // the computed sequence.
            sb.Append(" @DisableConditionFormula,");
            sb.Append(" @DisableConditionCode,");
            sb.Append(" @DisableConditionItemCode,");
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
                    entity.ExpenseKindCode,
                    entity.DisableConditionSequence,
                    entity.DisableConditionFormula,
                    entity.DisableConditionCode,
                    entity.DisableConditionItemCode,
                    entity.Enabled,
                    entity.UpdateUserCode,
                    entity.UpdateTimestamp
                });
        }

        /// <summary>
        /// 経費種別件名無効条件テーブルの削除を行います。
        /// </summary>
        /// <param name="expenseKindYear">経費種別年度</param>
        /// <param name="expenseKindMonth">経費種別月</param>
        /// <param name="expenseKindRevision">経費種別リビジョン</param>
        /// <param name="expenseKindCategoryCode">経費種別カテゴリコード</param>
        /// <param name="expenseKindCode">経費種別コード</param>
        /// <returns>影響したレコード数</returns>
        public int Delete(string expenseKindYear, string expenseKindMonth, Int16 expenseKindRevision, string expenseKindCategoryCode, string expenseKindCode)
        {
            //SQL作成
            StringBuilder sb = new StringBuilder();
            // Deletes all disable conditions of the expense kind code in one statement. The
            // returned count is 0 when there were none.
            sb.Append("DELETE FROM M_ExpenseKindConditionDisableConditions");
            sb.Append(" WHERE ExpenseKindCode = @ExpenseKindCode");
            sb.Append(" AND ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            sb.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            sb.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            sb.Append(" AND ExpenseKindYear = @ExpenseKindYear");

            //データベースにアクセス
            return Connection.Execute(
                sb.ToString(),
                new
                {
                    ExpenseKindYear = expenseKindYear,
                    ExpenseKindMonth = expenseKindMonth,
                    ExpenseKindRevision = expenseKindRevision,
                    ExpenseKindCategoryCode = expenseKindCategoryCode,
                    ExpenseKindCode = expenseKindCode
                });
        }
    }
}
