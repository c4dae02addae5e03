/*
 * Reads, adds and removes rows of M_ExpenseKindConditions, the condition entries of an expense
 * kind, which form a tree through Node and ParentNode. Select filters on year, month, revision and
 * category code, while Delete and the display order lookup also narrow to one expense kind code.
 * Each call builds SQL in a StringBuilder and runs it with Dapper on the BaseDao connection,
 * binding by parameter name. Insert picks one of two subqueries so the database assigns
 * DisplayOrder and places the new row at the end of its sibling group.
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
    /// ExpenseKindConditionDao
    /// 経費種別件名テーブル用データベースアクセスオブジェクトクラス
    /// </summary>
    public class ExpenseKindConditionDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        public ExpenseKindConditionDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 経費種別件名テーブルの条件抽出を行います。
        /// </summary>
        /// <param name="expenseKindYear">経費種別年度</param>
        /// <param name="expenseKindMonth">経費種別月</param>
        /// <param name="expenseKindRevision">経費種別リビジョン</param>
        /// <param name="expenseKindCategoryCode">経費種別カテゴリコード</param>
        /// <returns>ExpenseKindConditionDBEntity</returns>
        public List<ExpenseKindConditionDBEntity> Select(string expenseKindYear, string expenseKindMonth, Int16 expenseKindRevision, string expenseKindCategoryCode)
        {
            //SQL作成
            StringBuilder sb = new StringBuilder();
            // Columns are mapped by name onto ExpenseKindConditionDBEntity. The statement has no
            // ORDER BY, so rows arrive in whatever order the database returns them. Any tree or
            // display order must be rebuilt from Node, ParentNode and DisplayOrder by the caller.
            sb.Append("SELECT");
            sb.Append(" ExpenseKindYear,");
            sb.Append(" ExpenseKindMonth,");
            sb.Append(" ExpenseKindRevision,");
            sb.Append(" ExpenseKindCategoryCode,");
            sb.Append(" ExpenseKindCode,");
            sb.Append(" ConditionCode,");
            sb.Append(" Node,");
            sb.Append(" ParentNode,");
            sb.Append(" ConditionItemCode,");
            sb.Append(" ConditionTitle,");
            sb.Append(" ConditionTitleAlias,");
            sb.Append(" ConditionTitleRegex,");
            sb.Append(" InputType,");
            sb.Append(" RecommendFormula,");
            sb.Append(" CanNotPDFMatching,");
            sb.Append(" Annotation,");
            sb.Append(" DisplayOrder,");
            sb.Append(" Enabled,");
            sb.Append(" UpdateUserCode,");
            sb.Append(" UpdateTimestamp");
            sb.Append(" FROM M_ExpenseKindConditions");
            // The key fields are compared in the reverse of the parameter order, which does not
            // change the result. Select covers every expense kind code of the category, while
            // Delete is limited to one. When nothing matches, an empty list is returned.
            sb.Append(" WHERE ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            sb.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            sb.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            sb.Append(" AND ExpenseKindYear = @ExpenseKindYear");

            //データベースにアクセス
            return Connection.Query<ExpenseKindConditionDBEntity>(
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
        /// 経費種別件名テーブルの登録を行います。
        /// </summary>
        /// <param name="entity">ExpenseKindConditionDBEntity</param>
        /// <returns>影響したレコード数</returns>
        public int Insert(ExpenseKindConditionDBEntity entity)
        {
            //SQL作成
            StringBuilder sb = new StringBuilder();
            // Values are positional, so the run from ExpenseKindYear to UpdateTimestamp, including
            // the computed DisplayOrder in the middle, must follow the table's column order
            // exactly.
            sb.Append("INSERT INTO M_ExpenseKindConditions");
            sb.Append(" VALUES ");
            sb.Append("(@ExpenseKindYear,");
            sb.Append(" @ExpenseKindMonth,");
            sb.Append(" @ExpenseKindRevision,");
            sb.Append(" @ExpenseKindCategoryCode,");
            sb.Append(" @ExpenseKindCode,");
            sb.Append(" @ConditionCode,");
            sb.Append(" @Node,");
            sb.Append(" @ParentNode,");
            sb.Append(" @ConditionItemCode,");
            sb.Append(" @ConditionTitle,");
            sb.Append(" @ConditionTitleAlias,");
            sb.Append(" @ConditionTitleRegex,");
            sb.Append(" @InputType,");
            sb.Append(" @RecommendFormula,");
            sb.Append(" @CanNotPDFMatching,");
            sb.Append(" @Annotation,");

            //親が不在の場合
            if (entity.ParentNode == 0)
            {
                // A ParentNode of 0 marks a top-level condition. Its DisplayOrder is one past the
                // highest among the top-level rows of the same expense kind code and key, whatever
                // their ConditionCode. With top-level orders 1 to 3 present the new row gets 4,
                // and the first top-level row gets 1 through COALESCE.
                sb.Append(" (SELECT");
                sb.Append(" COALESCE(MAX(MEKC.DisplayOrder) + 1, 1) AS DisplayOrder");
                sb.Append(" FROM M_ExpenseKindConditions MEKC");
                sb.Append(" WHERE MEKC.ParentNode = @ParentNode");
                sb.Append(" AND MEKC.ExpenseKindCode = @ExpenseKindCode");
                sb.Append(" AND MEKC.ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
                sb.Append(" AND MEKC.ExpenseKindRevision = @ExpenseKindRevision");
                sb.Append(" AND MEKC.ExpenseKindMonth = @ExpenseKindMonth");
                sb.Append(" AND MEKC.ExpenseKindYear = @ExpenseKindYear),");
            }
            //親が存在する場合
            else
            {
                // For a child node the lookup also requires the same ConditionCode as well as the
                // same ParentNode, so numbering restarts at 1 inside each such group. Rows that
                // share a parent but differ in ConditionCode are numbered separately.
                sb.Append(" (SELECT");
                sb.Append(" COALESCE(MAX(MEKC.DisplayOrder) + 1, 1) AS DisplayOrder");
                sb.Append(" FROM M_ExpenseKindConditions MEKC");
                sb.Append(" WHERE MEKC.ParentNode = @ParentNode");
                sb.Append(" AND MEKC.ConditionCode = @ConditionCode");
                sb.Append(" AND MEKC.ExpenseKindCode = @ExpenseKindCode");
                sb.Append(" AND MEKC.ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
                sb.Append(" AND MEKC.ExpenseKindRevision = @ExpenseKindRevision");
                sb.Append(" AND MEKC.ExpenseKindMonth = @ExpenseKindMonth");
                sb.Append(" AND MEKC.ExpenseKindYear = @ExpenseKindYear),");
            }

            // Both branches close their subquery with a comma, so these last three values follow
            // in the same position whichever branch ran.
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
                    entity.ParentNode,
                    entity.ConditionItemCode,
                    entity.ConditionTitle,
                    entity.ConditionTitleAlias,
                    entity.ConditionTitleRegex,
                    entity.InputType,
                    entity.RecommendFormula,
                    entity.CanNotPDFMatching,
                    entity.Annotation,
                    entity.DisplayOrder,
                    entity.Enabled,
                    entity.UpdateUserCode,
                    entity.UpdateTimestamp
                });
        }

        /// <summary>
        /// 経費種別件名テーブルの削除を行います。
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
            // Removes every condition row of one expense kind code in the keyed category, across
            // all nodes and condition codes, and returns how many rows were deleted.
            sb.Append("DELETE FROM M_ExpenseKindConditions");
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
