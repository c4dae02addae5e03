/*
 * Stores the individual cells of common tables for one construction package. A package is
 * identified by year, month, revision, orderer category code and standard category code. Select
 * returns every cell of every common table in the package. Delete narrows the match to a single
 * CommonTableCode. Insert writes one cell per call, so a table's cells are replaced by running
 * Delete on its code and then one Insert per cell. All statements run on BaseDao's Connection
 * through Dapper.
 */
using System.Collections.Generic;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Text;
using System.Linq;
using MySql.Data.MySqlClient;
using Dapper;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 積算書共通テーブルセルダオ
    /// </summary>
    public class ConstructionPackageCommonTableCellDao : BaseDao
    {
        /// <summary>
        /// Passes the connection to BaseDao; Select, Insert and Delete all run on its Connection
        /// member.
        /// </summary>
        public ConstructionPackageCommonTableCellDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// データ検索
        /// </summary>
        /// <param name="constructionPackageYear">積算書年</param>
        /// <param name="constructionPackageMonth">積算書月</param>
        /// <param name="constructionPackageRevision">積算書修正版数</param>
        /// <param name="constructionPackageOrdererCategoryCode">積算書発注者区分コード</param>
        /// <param name="constructionPackageStandardCategoryCode">積算書標準区分コード</param>
        /// <returns>積算書共通テーブルセルリスト</returns>
        public List<ConstructionPackageCommonTableCellDBEntity> Select(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode)
        {
            // Selects the columns without aliases, so Dapper maps them straight onto same-named
            // properties of ConstructionPackageCommonTableCellDBEntity.
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" ConstructionPackageYear,");
            sql.Append(" ConstructionPackageMonth,");
            sql.Append(" ConstructionPackageRevision,");
            sql.Append(" ConstructionPackageOrdererCategoryCode,");
            sql.Append(" ConstructionPackageStandardCategoryCode,");
            sql.Append(" CommonTableCode,");
            sql.Append(" CommonTableCell,");
            sql.Append(" CommonTableCellType,");
            sql.Append(" CommonTableCellValue,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_ConstructionPackageCommonTableCells");
            // The five package keys are the only filter, so the result spans all common tables in
            // the package. There is no ORDER BY, so the row order is not fixed.
            sql.Append(" WHERE ConstructionPackageYear = @ConstructionPackageYear");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");

            // The property names must equal the @ placeholders, because Dapper binds parameters by
            // name.
            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode
            };

            // Returns a list, which is empty when the package has no cells.
            return Connection.Query<ConstructionPackageCommonTableCellDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// 登録
        /// </summary>
        /// <param name="entity">積算書共通テーブルセルDBエンティティ</param>
        /// <returns> 影響を受けた行数</returns>
        public int Insert(ConstructionPackageCommonTableCellDBEntity entity)
        {
            var sql = new StringBuilder();

            // Uses positional VALUES, so the twelve placeholders must match the table's column
            // order and count.
            sql.Append("INSERT INTO M_ConstructionPackageCommonTableCells");
            sql.Append(" VALUES ");
            sql.Append("(@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @CommonTableCode,");
            sql.Append(" @CommonTableCell,");
            sql.Append(" @CommonTableCellType,");
            sql.Append(" @CommonTableCellValue,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // Copies the entity field by field; UpdateTimestamp is written as the entity carries
            // it.
            var param = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,
                ConstructionPackageMonth = entity.ConstructionPackageMonth,
                ConstructionPackageRevision = entity.ConstructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,
                CommonTableCode = entity.CommonTableCode,
                CommonTableCell = entity.CommonTableCell,
                CommonTableCellType = entity.CommonTableCellType,
                CommonTableCellValue = entity.CommonTableCellValue,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected-row count, which is 1 for the inserted cell.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="constructionPackageYear">積算書年</param>
        /// <param name="constructionPackageMonth">積算書月</param>
        /// <param name="constructionPackageRevision">積算書修正版数</param>
        /// <param name="constructionPackageOrdererCategoryCode">積算書発注者区分コード</param>
        /// <param name="constructionPackageStandardCategoryCode">積算書標準区分コード</param>
        /// <param name="commonTableCode">共通テーブルコード</param>
        /// <returns>影響を受けた行数</returns>
        public int Delete(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode, string commonTableCode)
        {
            var sql = new StringBuilder();

            // Has six conditions: the five package keys plus CommonTableCode. All cells of that
            // one table go, and cells of other tables in the package stay.
            sql.Append("DELETE FROM M_ConstructionPackageCommonTableCells");
            sql.Append(" WHERE ConstructionPackageYear = @ConstructionPackageYear");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            // Deletes every cell of the table, whatever its CommonTableCell or
            // CommonTableCellType.
            sql.Append(" AND CommonTableCode = @CommonTableCode");

            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,
                CommonTableCode = commonTableCode
            };

            // Returns how many cells were removed, which is 0 if the table had none.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
