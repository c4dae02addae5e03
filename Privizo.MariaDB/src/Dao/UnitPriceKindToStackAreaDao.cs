/*
 * Reads, adds and removes rows of C_UnitPriceKindsToStackAreas, which link a four-part unit-price
 * key (district code, year, month, revision) to a stack-area year, month, revision and orderer
 * category code. Select joins M_StackAreaOrdererCategories to add the category name. Insert and
 * Delete touch only the link table. Every statement is built with a StringBuilder and executed
 * through Dapper on the base class's Connection with named parameters.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public class UnitPriceKindToStackAreaDao : BaseDao
    {
        public UnitPriceKindToStackAreaDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// データベースから建単価ごとの現場における品目と堆積エリアを取得する。
        /// </summary>
        /// <param name="unitPriceDistrictCode">建単価地区コード</param>
        /// <param name="unitPriceYear">建単価年</param>
        /// <param name="unitPriceMonth">建単価月</param>
        /// <param name="unitPriceRevision">建単価改定回数</param>
        /// <returns>建単価ごとの現場における品目と堆積エリアクラス単体</returns>
        public UnitPriceKindToStackAreaDBEntity Select(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision)
        {
            // Each column is aliased to its own name so that Dapper maps it directly onto the
            // entity property of that name.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" CUPKTSA.UnitPriceDistrictCode AS UnitPriceDistrictCode,");
            sql.Append(" CUPKTSA.UnitPriceYear AS UnitPriceYear,");
            sql.Append(" CUPKTSA.UnitPriceMonth AS UnitPriceMonth,");
            sql.Append(" CUPKTSA.UnitPriceRevision AS UnitPriceRevision,");
            sql.Append(" CUPKTSA.StackAreaYear AS StackAreaYear,");
            sql.Append(" CUPKTSA.StackAreaMonth AS StackAreaMonth,");
            sql.Append(" CUPKTSA.StackAreaRevision AS StackAreaRevision,");
            // The orderer category code is read from the master side of the join; the ON clause
            // makes it equal to the link row's own code, so the value is the same.
            sql.Append(" MSAOC.StackAreaOrdererCategoryCode AS StackAreaOrdererCategoryCode,");
            sql.Append(" MSAOC.StackAreaOrdererCategoryName AS StackAreaOrdererCategoryName");
            sql.Append(" FROM C_UnitPriceKindsToStackAreas CUPKTSA");
            // With an inner join, a link row whose stack-area key has no master row is not
            // returned, so Select can yield the default while a matching link row still exists.
            sql.Append(" INNER JOIN M_StackAreaOrdererCategories MSAOC");
            sql.Append(" ON MSAOC.StackAreaYear = CUPKTSA.StackAreaYear");
            sql.Append(" AND MSAOC.StackAreaMonth = CUPKTSA.StackAreaMonth");
            sql.Append(" AND MSAOC.StackAreaRevision = CUPKTSA.StackAreaRevision");
            sql.Append(" AND MSAOC.StackAreaOrdererCategoryCode = CUPKTSA.StackAreaOrdererCategoryCode");
            sql.Append(" WHERE CUPKTSA.UnitPriceDistrictCode = @UnitPriceDistrictCode");
            sql.Append(" AND CUPKTSA.UnitPriceYear = @UnitPriceYear");
            sql.Append(" AND CUPKTSA.UnitPriceMonth = @UnitPriceMonth");
            sql.Append(" AND CUPKTSA.UnitPriceRevision = @UnitPriceRevision");

            var args = new
            {
                @UnitPriceDistrictCode = unitPriceDistrictCode,
                @UnitPriceYear = unitPriceYear,
                @UnitPriceMonth = unitPriceMonth,
                @UnitPriceRevision = unitPriceRevision
            };

            // FirstOrDefault returns the type's default when no row matches and ignores any extra
            // rows, so only one of several links under one key is returned, in no set order.
            return Connection.Query<UnitPriceKindToStackAreaDBEntity>(sql.ToString(), args).FirstOrDefault();

        }

        /// <summary>
        /// 建単価ごとの現場における品目と堆積エリアを追加する
        /// </summary>
        /// <param name="entity">建単価ごとの現場における品目と堆積エリアDBエンティティ</param>
        /// <returns>実行結果</returns>
        public int Insert(UnitPriceKindToStackAreaDBEntity entity)
        {
            // No column list is given, so the eight values must match the number and order of the
            // table's columns exactly. Adding, dropping or reordering a table column makes this
            // insert fail or put values into the wrong columns.
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO C_UnitPriceKindsToStackAreas");
            sql.Append(" VALUES ");
            sql.Append("(@UnitPriceDistrictCode,");
            sql.Append(" @UnitPriceYear,");
            sql.Append(" @UnitPriceMonth,");
            sql.Append(" @UnitPriceRevision,");
            sql.Append(" @StackAreaYear,");
            sql.Append(" @StackAreaMonth,");
            sql.Append(" @StackAreaRevision,");
            sql.Append(" @StackAreaOrdererCategoryCode)");

            // Only the eight stored fields are passed; the category name filled by Select is not
            // written.
            var args = new
            {
                @UnitPriceDistrictCode = entity.UnitPriceDistrictCode,
                @UnitPriceYear = entity.UnitPriceYear,
                @UnitPriceMonth = entity.UnitPriceMonth,
                @UnitPriceRevision = entity.UnitPriceRevision,
                @StackAreaYear = entity.StackAreaYear,
                @StackAreaMonth = entity.StackAreaMonth,
                @StackAreaRevision = entity.StackAreaRevision,
                @StackAreaOrdererCategoryCode = entity.StackAreaOrdererCategoryCode
            };

            // Returns the affected-row count; key or constraint violations come back as a
            // MySqlException, not as 0.
            return Connection.Execute(sql.ToString(), args);

        }

        /// <summary>
        /// 建単価ごとの現場における品目と堆積エリアを削除する
        /// </summary>
        /// <param name="unitPriceDistrictCode">建単価地区コード</param>
        /// <param name="unitPriceYear">建単価年</param>
        /// <param name="unitPriceMonth">建単価月</param>
        /// <param name="unitPriceRevision">建単価改定回数</param>
        public int Delete(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision)
        {
            // The conditions appear in reverse key order, which has no effect because they are
            // joined by AND. Every link row under the four-part unit-price key is removed.
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM C_UnitPriceKindsToStackAreas");
            sql.Append(" WHERE UnitPriceRevision = @UnitPriceRevision");
            sql.Append(" AND UnitPriceMonth = @UnitPriceMonth");
            sql.Append(" AND UnitPriceYear = @UnitPriceYear");
            sql.Append(" AND UnitPriceDistrictCode = @UnitPriceDistrictCode");

            var args = new
            {
                @UnitPriceDistrictCode = unitPriceDistrictCode,
                @UnitPriceYear = unitPriceYear,
                @UnitPriceMonth = unitPriceMonth,
                @UnitPriceRevision = unitPriceRevision
            };

            // Returns how many rows were deleted, 0 when the key matched nothing.
            return Connection.Execute(sql.ToString(), args);

        }
    }
}
