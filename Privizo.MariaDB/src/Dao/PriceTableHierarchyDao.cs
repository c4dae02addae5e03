/*
 * Reads, inserts and deletes rows of M_PriceTableHierarchies through Dapper on the MySqlConnection
 * held by BaseDao. Select and Delete take the same five key values (year, month, revision, orderer
 * category code, standard category code) and require all of them to match, so one call covers
 * every node row stored for one price table edition. Insert writes one row from an entity. Each
 * method builds its SQL text with StringBuilder and binds the values as named parameters rather
 * than putting them in the text. No transaction is opened here, so a Delete followed by Inserts is
 * only atomic if the caller arranges it.
 */
using System.Linq;
using System.Text;

using Dapper;

using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 積算内訳書の積算価格マスタのデータアクセスオブジェクトクラスです。
    /// </summary>
    public class PriceTableHierarchyDao : BaseDao
    {
        /// <summary>
        /// 積算内訳書の積算価格マスタのデータアクセスオブジェクトクラスのデフォルトコンストラクタです。
        /// </summary>
        /// <param name="connection">
        /// データベースとの接続を表す MySqlConnection インスタンスです。
        /// </param>
        public PriceTableHierarchyDao(MySqlConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// 積算内訳書の積算価格マスタのSELECT文を発行します。
        /// </summary>
        /// <param name="priceTableYear">
        /// 積算価格表年です。
        /// </param>
        /// <param name="priceTableMonth">
        /// 積算価格表月です。
        /// </param>
        /// <param name="priceTableRevision">
        /// 改訂番号です。
        /// </param>
        /// <param name="priceTableOrdererCategoryCode">
        /// 積算価格表発注者カテゴリコードです。
        /// </param>
        /// <param name="priceTableStandardCategoryCode">
        /// 積算価格表規格分類コードです。
        /// </param>
        /// <returns>
        /// 積算内訳書の積算価格マスタのテーブルのレコードです。
        /// </returns>
        public System.Collections.Generic.List<PriceTableHierarchyDBEntity> Select
        (
            string priceTableYear,
            string priceTableMonth,
            short  priceTableRevision,
            string priceTableOrdererCategoryCode,
            string priceTableStandardCategoryCode
        )
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            // Each column is aliased to the entity property of the same name, which is how Dapper
            // maps result columns onto PriceTableHierarchyDBEntity.
            query.Append(" MPTH.PriceTableYear AS PriceTableYear,");
            query.Append(" MPTH.PriceTableMonth AS PriceTableMonth,");
            query.Append(" MPTH.PriceTableRevision AS PriceTableRevision,");
            query.Append(" MPTH.PriceTableOrdererCategoryCode AS PriceTableOrdererCategoryCode,");
            query.Append(" MPTH.PriceTableStandardCategoryCode AS PriceTableStandardCategoryCode,");
            query.Append(" MPTH.Node AS Node,");
            query.Append(" MPTH.ParentNode AS ParentNode,");
            query.Append(" MPTH.ElementType AS ElementType,");
            query.Append(" MPTH.CategoryCode AS CategoryCode,");
            query.Append(" MPTH.CategoryName AS CategoryName,");
            query.Append(" MPTH.PriceTableCode AS PriceTableCode,");
            query.Append(" MPTH.DisplayOrder AS DisplayOrder,");
            query.Append(" MPTH.Enabled AS Enabled,");
            query.Append(" MPTH.UpdateUserCode AS UpdateUserCode,");
            query.Append(" MPTH.UpdateTimestamp AS UpdateTimestamp");
            query.Append(" FROM M_PriceTableHierarchies MPTH");
            // Rows with Enabled false are left out here, but Delete has no such filter, so it also
            // removes disabled rows that Select never returns.
            query.Append(" WHERE MPTH.Enabled = True");
            // All five keys are equality tests; a null string argument becomes = NULL in SQL,
            // which matches no row, so the result is empty rather than unfiltered.
            query.Append(" AND MPTH.PriceTableStandardCategoryCode = @PriceTableStandardCategoryCode");
            query.Append(" AND MPTH.PriceTableOrdererCategoryCode = @PriceTableOrdererCategoryCode");
            query.Append(" AND MPTH.PriceTableRevision = @PriceTableRevision");
            query.Append(" AND MPTH.PriceTableMonth = @PriceTableMonth");
            query.Append(" AND MPTH.PriceTableYear = @PriceTableYear");

            // The property names of this anonymous object must match the @ placeholders, since
            // Dapper binds by name; renaming one side alone leaves a placeholder unbound.
            var parameters = new
            {
                PriceTableYear                  = priceTableYear,
                PriceTableMonth                 = priceTableMonth,
                PriceTableRevision              = priceTableRevision,
                PriceTableOrdererCategoryCode   = priceTableOrdererCategoryCode,
                PriceTableStandardCategoryCode  = priceTableStandardCategoryCode
            };

            // Dapper yields an empty list when nothing matches. There is no ORDER BY, so row order
            // is up to the database, and callers needing tree order must sort by Node, ParentNode
            // or DisplayOrder themselves.
            return Connection.Query<PriceTableHierarchyDBEntity>(query.ToString(), parameters).ToList();
        }

        /// <summary>
        /// 積算内訳書の積算価格マスタのINSERT文を発行します。
        /// </summary>
        /// <param name="entity">
        /// 積算内訳書の積算価格マスタに対応したエンティティです。
        /// </param>
        /// <returns>
        /// 変更行数です。
        /// </returns>
        public int Insert(PriceTableHierarchyDBEntity entity)
        {
            var query = new StringBuilder();
            query.Append("INSERT INTO M_PriceTableHierarchies");
            // With no column list, the fifteen placeholders fill the table's columns by position,
            // so they must match the table's column count and order exactly; if the table gains or
            // reorders columns, this statement fails or writes values into the wrong columns.
            query.Append(" VALUES(");
            query.Append(" @PriceTableYear,");
            query.Append(" @PriceTableMonth,");
            query.Append(" @PriceTableRevision,");
            query.Append(" @PriceTableOrdererCategoryCode,");
            query.Append(" @PriceTableStandardCategoryCode,");
            query.Append(" @Node,");
            query.Append(" @ParentNode,");
            query.Append(" @ElementType,");
            query.Append(" @CategoryCode,");
            query.Append(" @CategoryName,");
            query.Append(" @PriceTableCode,");
            query.Append(" @DisplayOrder,");
            query.Append(" @Enabled,");
            query.Append(" @UpdateUserCode,");
            query.Append(" @UpdateTimestamp)");
            // Values are taken from the entity unchanged and nothing is defaulted here, so
            // UpdateUserCode and UpdateTimestamp must already be set by the caller.
            var parameters = new
            {
                PriceTableYear                  = entity.PriceTableYear,
                PriceTableMonth                 = entity.PriceTableMonth,
                PriceTableRevision              = entity.PriceTableRevision,
                PriceTableOrdererCategoryCode   = entity.PriceTableOrdererCategoryCode,
                PriceTableStandardCategoryCode  = entity.PriceTableStandardCategoryCode,
                Node                            = entity.Node,
                ParentNode                      = entity.ParentNode,
                ElementType                     = entity.ElementType,
                CategoryCode                    = entity.CategoryCode,
                CategoryName                    = entity.CategoryName,
                PriceTableCode                  = entity.PriceTableCode,
                DisplayOrder                    = entity.DisplayOrder,
                Enabled                         = entity.Enabled,
                UpdateUserCode                  = entity.UpdateUserCode,
                UpdateTimestamp                 = entity.UpdateTimestamp
            };

            // Returns the affected row count, 1 for a successful insert; a rejected insert
            // surfaces as an exception from the driver instead of a 0.
            return Connection.Execute(query.ToString(), parameters);
        }

        /// <summary>
        /// 積算内訳書の積算価格マスタのDELETE文を発行します。
        /// </summary>
        /// <param name="priceTableYear">
        /// 積算価格表年です。
        /// </param>
        /// <param name="priceTableMonth">
        /// 積算価格表月です。
        /// </param>
        /// <param name="priceTableRevision">
        /// 改訂番号です。
        /// </param>
        /// <param name="priceTableOrdererCategoryCode">
        /// 積算価格表発注者カテゴリコードです。
        /// </param>
        /// <param name="priceTableStandardCategoryCode">
        /// 積算価格表規格分類コードです。
        /// </param>
        /// <returns>
        /// 変更行数です。
        /// </returns>
        public int Delete
        (
            string priceTableYear,
            string priceTableMonth,
            short  priceTableRevision,
            string priceTableOrdererCategoryCode,
            string priceTableStandardCategoryCode
        )
        {
            var query = new StringBuilder();
            query.Append("DELETE FROM M_PriceTableHierarchies");
            // This is the same five-key match as Select but without the Enabled condition, so
            // every row of the edition is removed, enabled or not.
            query.Append(" WHERE PriceTableStandardCategoryCode = @PriceTableStandardCategoryCode");
            query.Append(" AND PriceTableOrdererCategoryCode = @PriceTableOrdererCategoryCode");
            query.Append(" AND PriceTableRevision = @PriceTableRevision");
            query.Append(" AND PriceTableMonth = @PriceTableMonth");
            query.Append(" AND PriceTableYear = @PriceTableYear");

            var parameters = new
            {
                PriceTableYear                  = priceTableYear,
                PriceTableMonth                 = priceTableMonth,
                PriceTableRevision              = priceTableRevision,
                PriceTableOrdererCategoryCode   = priceTableOrdererCategoryCode,
                PriceTableStandardCategoryCode  = priceTableStandardCategoryCode
            };

            // Returns how many rows were removed; 0 means no row of that edition existed, and that
            // is not treated as an error.
            return Connection.Execute(query.ToString(), parameters);
        }
    }
}
