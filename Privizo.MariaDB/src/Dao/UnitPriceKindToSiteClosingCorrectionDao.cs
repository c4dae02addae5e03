/*
 * Reads, adds and removes rows of C_UnitPriceKindsToSiteClosingCorrections, which link a four-part
 * unit-price key (district code, year, month, revision) to a site-closing-correction year, month,
 * revision and orderer category code. Each method builds its SQL in a StringBuilder and runs it
 * through Dapper on the Connection held by BaseDao, passing values as named parameters. Select
 * also joins the category master table to bring back the category name. Insert and Delete write
 * only the link table. Select and Delete take the same four key values.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public class UnitPriceKindToSiteClosingCorrectionDao : BaseDao
    {
        public UnitPriceKindToSiteClosingCorrectionDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// データベースから建単価ごとの現場閉時補正を取得する。
        /// </summary>
        /// <param name="unitPriceDistrictCode">建単価地区コード</param>
        /// <param name="unitPriceYear">建単価年</param>
        /// <param name="unitPriceMonth">建単価月</param>
        /// <param name="unitPriceRevision">建単価改定回数</param>
        /// <returns>建単価ごとの現場閉時補正クラス単体</returns>
        public UnitPriceKindToSiteClosingCorrectionDBEntity Select(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision)
        {
            // The four unit-price columns form the lookup key. The result carries the linked
            // correction key plus the category name taken from the master table.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" CUPKTSCC.UnitPriceDistrictCode,");
            sql.Append(" CUPKTSCC.UnitPriceYear,");
            sql.Append(" CUPKTSCC.UnitPriceMonth,");
            sql.Append(" CUPKTSCC.UnitPriceRevision,");
            sql.Append(" CUPKTSCC.SiteClosingCorrectionYear,");
            sql.Append(" CUPKTSCC.SiteClosingCorrectionMonth,");
            sql.Append(" CUPKTSCC.SiteClosingCorrectionRevision,");
            sql.Append(" CUPKTSCC.SiteClosingCorrectionOrdererCategoryCode,");
            sql.Append(" MSCCOC.SiteClosingCorrectionOrdererCategoryName");
            sql.Append(" FROM C_UnitPriceKindsToSiteClosingCorrections CUPKTSCC");
            // Because this is an inner join, a link row whose four correction columns have no
            // matching M_SiteClosingCorrectionOrdererCategories row is not returned. Select then
            // yields the default, even though Delete with the same key would still find and remove
            // that row.
            sql.Append(" INNER JOIN M_SiteClosingCorrectionOrdererCategories MSCCOC");
            sql.Append(" ON MSCCOC.SiteClosingCorrectionYear = CUPKTSCC.SiteClosingCorrectionYear");
            sql.Append(" AND MSCCOC.SiteClosingCorrectionMonth = CUPKTSCC.SiteClosingCorrectionMonth");
            sql.Append(" AND MSCCOC.SiteClosingCorrectionRevision = CUPKTSCC.SiteClosingCorrectionRevision");
            sql.Append(" AND MSCCOC.SiteClosingCorrectionOrdererCategoryCode = CUPKTSCC.SiteClosingCorrectionOrdererCategoryCode");
            sql.Append(" WHERE CUPKTSCC.UnitPriceDistrictCode = @UnitPriceDistrictCode");
            sql.Append(" AND CUPKTSCC.UnitPriceYear = @UnitPriceYear");
            sql.Append(" AND CUPKTSCC.UnitPriceMonth = @UnitPriceMonth");
            sql.Append(" AND CUPKTSCC.UnitPriceRevision = @UnitPriceRevision");

            // Dapper binds each property of this anonymous object to the @-placeholder of the same
            // name, so the values are sent as parameters and never spliced into the SQL text.
            var args = new
            {
                @UnitPriceDistrictCode = unitPriceDistrictCode,
                @UnitPriceYear = unitPriceYear,
                @UnitPriceMonth = unitPriceMonth,
                @UnitPriceRevision = unitPriceRevision
            };

            // Selected column names equal the entity's property names, which is how Dapper fills
            // the entity. FirstOrDefault returns the type's default when nothing matches and drops
            // every row after the first, so if one key links to several correction rows, only one
            // comes back, in no set order.
            return Connection.Query<UnitPriceKindToSiteClosingCorrectionDBEntity>(sql.ToString(), args).FirstOrDefault();

        }

        /// <summary>
        /// 建単価ごとの現場閉時補正クラスを追加する
        /// </summary>
        /// <param name="entity">建単価ごとの現場閉時補正DBエンティティ</param>
        /// <returns>実行結果</returns>
        public int Insert(UnitPriceKindToSiteClosingCorrectionDBEntity entity)
        {
            // The eight target columns are named explicitly, so this insert does not depend on the
            // table's physical column order.
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO C_UnitPriceKindsToSiteClosingCorrections( ");
            sql.Append(" UnitPriceDistrictCode,");
            sql.Append(" UnitPriceYear,");
            sql.Append(" UnitPriceMonth,");
            sql.Append(" UnitPriceRevision,");
            sql.Append(" SiteClosingCorrectionYear,");
            sql.Append(" SiteClosingCorrectionMonth,");
            sql.Append(" SiteClosingCorrectionRevision,");
            sql.Append(" SiteClosingCorrectionOrdererCategoryCode) ");
            sql.Append(" VALUES ( ");
            sql.Append(" @UnitPriceDistrictCode,");
            sql.Append(" @UnitPriceYear,");
            sql.Append(" @UnitPriceMonth,");
            sql.Append(" @UnitPriceRevision,");
            sql.Append(" @SiteClosingCorrectionYear,");
            sql.Append(" @SiteClosingCorrectionMonth,");
            sql.Append(" @SiteClosingCorrectionRevision,");
            sql.Append(" @SiteClosingCorrectionOrdererCategoryCode)");

            // Only the eight stored columns are passed; the category name that Select reads
            // through the join is not written here.
            var args = new
            {
                @UnitPriceDistrictCode = entity.UnitPriceDistrictCode,
                @UnitPriceYear = entity.UnitPriceYear,
                @UnitPriceMonth = entity.UnitPriceMonth,
                @UnitPriceRevision = entity.UnitPriceRevision,
                @SiteClosingCorrectionYear = entity.SiteClosingCorrectionYear,
                @SiteClosingCorrectionMonth = entity.SiteClosingCorrectionMonth,
                @SiteClosingCorrectionRevision = entity.SiteClosingCorrectionRevision,
                @SiteClosingCorrectionOrdererCategoryCode = entity.SiteClosingCorrectionOrdererCategoryCode
            };

            // Execute returns the row count the driver reports, 1 for a stored row. A duplicate
            // key or other constraint failure surfaces as a MySqlException rather than as a return
            // of 0.
            return Connection.Execute(sql.ToString(), args);

        }

        /// <summary>
        /// 建単価ごとの現場閉時補正クラスを削除する
        /// </summary>
        /// <param name="unitPriceDistrictCode">建単価地区コード</param>
        /// <param name="unitPriceYear">建単価年</param>
        /// <param name="unitPriceMonth">建単価月</param>
        /// <param name="unitPriceRevision">建単価改定回数</param>
        public int Delete(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision)
        {
            // Only the unit-price key is matched, so every link row under that district, year,
            // month and revision is removed, whatever correction it points to.
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM C_UnitPriceKindsToSiteClosingCorrections ");
            sql.Append(" WHERE UnitPriceDistrictCode = @UnitPriceDistrictCode");
            sql.Append(" AND UnitPriceYear = @UnitPriceYear");
            sql.Append(" AND UnitPriceMonth = @UnitPriceMonth");
            sql.Append(" AND UnitPriceRevision = @UnitPriceRevision");

            var args = new
            {
                @UnitPriceDistrictCode = unitPriceDistrictCode,
                @UnitPriceYear = unitPriceYear,
                @UnitPriceMonth = unitPriceMonth,
                @UnitPriceRevision = unitPriceRevision
            };

            // Returns the number of rows removed; 0 means nothing matched and is not treated as an
            // error.
            return Connection.Execute(sql.ToString(), args);

        }
    }
}
