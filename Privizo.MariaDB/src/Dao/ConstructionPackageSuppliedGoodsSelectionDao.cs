/*
 * Reads, adds and removes rows of M_ConstructionPackageSuppliedGoodsSelections. Each row sits
 * under year, month, revision, orderer category code and standard category code, and also carries
 * a package code, sequence and item key. SQL is assembled in a StringBuilder, parameters are bound
 * by name from an anonymous object, and Dapper runs it on the connection supplied to the base
 * class. Select fetches a whole standard category at once, while Delete narrows to one package
 * code inside it. Clearing a category therefore takes one Delete call for each package code that
 * Select returns. Unlike the standard category reader, Select applies neither an Enabled filter
 * nor an ordering.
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
    /// 利用材絞込み条件テーブル操作クラス
    /// </summary>
    public class ConstructionPackageSuppliedGoodsSelectionDao : Dao.Bases.BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション情報</param>
        public ConstructionPackageSuppliedGoodsSelectionDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// データベースから、指定した年度・月・改定回数・発注者区分コード・標準カテゴリCDに紐づいた利用材絞込み条件を取得する
        /// </summary>
        /// <param name="constructionPackageYear">年度</param>
        /// <param name="constructionPackageMonth">月</param>
        /// <param name="constructionPackageRevision">改定回数</param>
        /// <param name="constructionPackageOrdererCategoryCode">発注者区分コード</param>
        /// <param name="constructionPackageStandardCategoryCode">標準カテゴリCD</param>
        /// <returns>年度・月・改定回数・発注者区分コード・標準カテゴリCDに紐づいた利用材絞込み条件</returns>
        public List<ConstructionPackageSuppliedGoodsSelectionDBEntity> Select(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode)
        {
            // Pieces after the first begin with a space so the concatenated statement parses.
            StringBuilder sqlBuf = new StringBuilder();

            sqlBuf.Append("SELECT");
            // Columns are selected without aliases. Dapper maps each one by its own column name to
            // the ConstructionPackageSuppliedGoodsSelectionDBEntity property of that name, and any
            // property without a matching column keeps its default.
            sqlBuf.Append(" CPS.ConstructionPackageYear,");
            sqlBuf.Append(" CPS.ConstructionPackageMonth,");
            sqlBuf.Append(" CPS.ConstructionPackageRevision,");
            sqlBuf.Append(" CPS.ConstructionPackageOrdererCategoryCode,");
            sqlBuf.Append(" CPS.ConstructionPackageStandardCategoryCode,");
            sqlBuf.Append(" CPS.ConstructionPackageCode,");
            sqlBuf.Append(" CPS.ConstitutionSequence,");
            sqlBuf.Append(" CPS.ConstitutionItemKey,");
            sqlBuf.Append(" CPS.ExpenseKindAggregateCode,");
            sqlBuf.Append(" CPS.SelectionFormula,");
            // Enabled is returned but not filtered on, so disabled rows come back too, and the
            // caller must check the flag where it matters.
            sqlBuf.Append(" CPS.Enabled,");
            sqlBuf.Append(" CPS.UpdateUserCode,");
            sqlBuf.Append(" CPS.UpdateTimestamp");
            sqlBuf.Append(" FROM M_ConstructionPackageSuppliedGoodsSelections CPS");
            // All five keys must match. There is no ORDER BY, so rows arrive in whatever order the
            // database returns them, and that order should not be relied on.
            sqlBuf.Append(" WHERE CPS.ConstructionPackageYear = @ConstructionPackageYear");
            sqlBuf.Append(" AND CPS.ConstructionPackageMonth = @ConstructionPackageMonth");
            sqlBuf.Append(" AND CPS.ConstructionPackageRevision = @ConstructionPackageRevision");
            sqlBuf.Append(" AND CPS.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sqlBuf.Append(" AND CPS.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");

            // Names here must equal the @ placeholders; the revision is passed as a short.
            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode
            };

            // Returns a fully read list that is empty when nothing matches; a null argument
            // becomes SQL NULL and matches no row.
            return Connection.Query<ConstructionPackageSuppliedGoodsSelectionDBEntity>(sqlBuf.ToString(), param).ToList();
        }

        /// <summary>
        /// データベースに、指定した利用材絞込み条件を登録する
        /// </summary>
        /// <param name="entity">利用材絞込み条件</param>
        /// <returns>挿入件数</returns>
        public int Insert(ConstructionPackageSuppliedGoodsSelectionDBEntity entity)
        {
            StringBuilder sqlBuf = new StringBuilder();

            sqlBuf.Append("INSERT INTO M_ConstructionPackageSuppliedGoodsSelections");
            // Values are positional because no column list is given, so the thirteen parameters
            // must follow the table's column order exactly, from year through UpdateTimestamp.
            sqlBuf.Append(" VALUES( ");
            sqlBuf.Append(" @ConstructionPackageYear,");
            sqlBuf.Append(" @ConstructionPackageMonth,");
            sqlBuf.Append(" @ConstructionPackageRevision,");
            sqlBuf.Append(" @ConstructionPackageOrdererCategoryCode,");
            sqlBuf.Append(" @ConstructionPackageStandardCategoryCode,");
            sqlBuf.Append(" @ConstructionPackageCode,");
            // ConstitutionSequence and ConstitutionItemKey are taken from the entity as they are;
            // nothing here assigns or checks them.
            sqlBuf.Append(" @ConstitutionSequence,");
            sqlBuf.Append(" @ConstitutionItemKey,");
            sqlBuf.Append(" @ExpenseKindAggregateCode,");
            // SelectionFormula is stored exactly as given and is neither parsed nor validated by
            // this method.
            sqlBuf.Append(" @SelectionFormula,");
            sqlBuf.Append(" @Enabled,");
            sqlBuf.Append(" @UpdateUserCode,");
            sqlBuf.Append(" @UpdateTimestamp)");

            var param = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,
                ConstructionPackageMonth = entity.ConstructionPackageMonth,
                ConstructionPackageRevision = entity.ConstructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,
                ConstructionPackageCode = entity.ConstructionPackageCode,
                ConstitutionSequence = entity.ConstitutionSequence,
                ConstitutionItemKey = entity.ConstitutionItemKey,
                ExpenseKindAggregateCode = entity.ExpenseKindAggregateCode,
                SelectionFormula = entity.SelectionFormula,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected count, normally 1; a violated constraint raises an exception
            // from the driver instead of returning 0.
            return Connection.Execute(sqlBuf.ToString(), param);
        }

        /// <summary>
        /// 指定した年度・月・改定回数・発注者区分コード・標準カテゴリCD・基準CDに紐づいた利用材絞込み条件を削除する
        /// </summary>
        /// <param name="constructionPackageYear">年度</param>
        /// <param name="constructionPackageMonth">月</param>
        /// <param name="constructionPackageRevision">改定回数</param>
        /// <param name="constructionPackageOrdererCategoryCode">発注者区分コード</param>
        /// <param name="constructionPackageStandardCategoryCode">標準カテゴリCD</param>
        /// <param name="constructionPackageCode">基準CD</param>
        /// <returns>削除件数</returns>
        public int Delete(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode, string constructionPackageCode)
        {
            StringBuilder sqlBuf = new StringBuilder();

            // Delete is one key finer than Select because the package code is required, so only
            // that package's rows within the category are removed.
            sqlBuf.Append("DELETE FROM M_ConstructionPackageSuppliedGoodsSelections");
            sqlBuf.Append(" WHERE ConstructionPackageYear = @ConstructionPackageYear");
            sqlBuf.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sqlBuf.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sqlBuf.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sqlBuf.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            // Enabled is not checked, so disabled rows for the package are deleted as well.
            sqlBuf.Append(" AND ConstructionPackageCode = @ConstructionPackageCode");

            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,
                ConstructionPackageCode = constructionPackageCode
            };

            // Returns the number of rows removed: 0 when nothing matches or when any argument is
            // null.
            return Connection.Execute(sqlBuf.ToString(), param);
        }
    }
}
