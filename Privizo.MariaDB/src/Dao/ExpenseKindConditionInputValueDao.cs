/*
 * Reads, adds and removes rows of M_ExpenseKindConditionInputValues, which hold a default value
 * formula, placeholder formula and input check formula for each condition node of an expense kind.
 * All three methods build SQL in a StringBuilder and run it with Dapper on the BaseDao connection,
 * binding each @ name to the matching property of an anonymous object. Insert computes nothing in
 * SQL: every value, including ConditionCode and Node, comes from the entity.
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
    /// ExpenseKindConditionInputValueDao
    /// 経費種別件名入力値テーブル用データベースアクセスオブジェクトクラス
    /// </summary>
    public class ExpenseKindConditionInputValueDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        public ExpenseKindConditionInputValueDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 経費種別件名入力値テーブルの条件抽出を行います。
        /// </summary>
        /// <param name="expenseKindYear">経費種別年度</param>
        /// <param name="expenseKindMonth">経費種別月</param>
        /// <param name="expenseKindRevision">経費種別リビジョン</param>
        /// <param name="expenseKindCategoryCode">経費種別カテゴリコード</param>
        /// <returns>ExpenseKindConditionInputValueDBEntity</returns>
        public List<ExpenseKindConditionInputValueDBEntity> Select(string expenseKindYear, string expenseKindMonth, Int16 expenseKindRevision, string expenseKindCategoryCode)
        {
            //SQL作成
            StringBuilder sb = new StringBuilder();
            // Selected columns are matched by name to ExpenseKindConditionInputValueDBEntity
            // properties. The three formula columns are returned as stored text, without being
            // evaluated here.
            sb.Append("SELECT");
            sb.Append(" ExpenseKindYear,");
            sb.Append(" ExpenseKindMonth,");
            sb.Append(" ExpenseKindRevision,");
            sb.Append(" ExpenseKindCategoryCode,");
            sb.Append(" ExpenseKindCode,");
            sb.Append(" ConditionCode,");
            sb.Append(" Node,");
            sb.Append(" DefaultInputValueFormula,");
            sb.Append(" PlaceHolderValueFormula,");
            sb.Append(" InputCheckFormula,");
            sb.Append(" Enabled,");
            sb.Append(" UpdateUserCode,");
            sb.Append(" UpdateTimestamp");
            sb.Append(" FROM M_ExpenseKindConditionInputValues");
            // Only the category key is filtered, so rows for every expense kind code, condition
            // and node of that category come back, in unspecified order. An empty list results
            // when none match, and null arguments match nothing because = NULL is never true.
            sb.Append(" WHERE ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            sb.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            sb.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            sb.Append(" AND ExpenseKindYear = @ExpenseKindYear");

            //データベースにアクセス
            return Connection.Query<ExpenseKindConditionInputValueDBEntity>(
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
        /// 経費種別件名入力値テーブルの登録を行います。
        /// </summary>
        /// <param name="entity">ExpenseKindConditionInputValueDBEntity</param>
        /// <returns>影響したレコード数</returns>
        public int Insert(ExpenseKindConditionInputValueDBEntity entity)
        {
            //SQL作成
            StringBuilder sb = new StringBuilder();
            // The values are positional with no column list, so their order and count must equal
            // the table's columns. ConditionCode and Node are taken from the caller as they are,
            // not derived from other rows.
            sb.Append("INSERT INTO M_ExpenseKindConditionInputValues");
            sb.Append(" VALUES ");
            sb.Append("(@ExpenseKindYear,");
            sb.Append(" @ExpenseKindMonth,");
            sb.Append(" @ExpenseKindRevision,");
            sb.Append(" @ExpenseKindCategoryCode,");
            sb.Append(" @ExpenseKindCode,");
            sb.Append(" @ConditionCode,");
            sb.Append(" @Node,");
            sb.Append(" @DefaultInputValueFormula,");
            sb.Append(" @PlaceHolderValueFormula,");
            sb.Append(" @InputCheckFormula,");
            // Enabled, the update user and the timestamp are written from the entity too. Execute
            // returns the number of affected rows.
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
                    entity.ConditionCode,
                    entity.Node,
                    entity.DefaultInputValueFormula,
                    entity.PlaceHolderValueFormula,
                    entity.InputCheckFormula,
                    entity.Enabled,
                    entity.UpdateUserCode,
                    entity.UpdateTimestamp
                });
        }

        /// <summary>
        /// 経費種別件名入力値テーブルの削除を行います。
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
            // Deletes every input value row of one expense kind code within the key, for all its
            // conditions and nodes, and returns the number deleted.
            sb.Append("DELETE FROM M_ExpenseKindConditionInputValues");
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
