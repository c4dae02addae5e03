/*
 * Reads and writes the row that links a unit price key (district code, year, month and revision)
 * to a machine loss category at a given year, month and revision. The SQL is built with a
 * StringBuilder and run through Dapper on the Connection inherited from the base class, with
 * values bound by parameter name. Select joins the link row to its category master row to add the
 * category name and returns one entity or null. Insert adds a single row and Delete removes the
 * rows for a key.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 単価区分_機械損耗(C_UnitPriceKindsToMachineLosses)テーブルにアクセスするためのデータアクセスオブジェクトです。
    /// </summary>
    public class UnitPriceKindToMachineLossDao : BaseDao
    {
        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public UnitPriceKindToMachineLossDao(MySqlConnection connection) :
            base(connection)
        {
        }

        #region SELECT

        /// <summary>
        /// 特定の条件で単価区分_機械損耗(C_UnitPriceKindsToMachineLosses)テーブルを検索します。
        /// </summary>
        public UnitPriceKindToMachineLossDBEntity Select(
            string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision)
        {
            // The columns are aliased to the property names of UnitPriceKindToMachineLossDBEntity
            // so that Dapper can map both the link-table and master-table columns onto it.
            var sbSql = new StringBuilder();

            sbSql.Append("SELECT");
            sbSql.Append(" CUPKTML.UnitPriceDistrictCode AS UnitPriceDistrictCode,");
            sbSql.Append(" CUPKTML.UnitPriceYear AS UnitPriceYear,");
            sbSql.Append(" CUPKTML.UnitPriceMonth AS UnitPriceMonth,");
            sbSql.Append(" CUPKTML.UnitPriceRevision AS UnitPriceRevision,");
            sbSql.Append(" CUPKTML.MachineLossYear AS MachineLossYear,");
            sbSql.Append(" CUPKTML.MachineLossMonth AS MachineLossMonth,");
            sbSql.Append(" CUPKTML.MachineLossRevision AS MachineLossRevision,");
            sbSql.Append(" MMLC.MachineLossCategoryCode AS MachineLossCategoryCode,");
            sbSql.Append(" MMLC.MachineLossCategoryName AS MachineLossCategoryName");
            sbSql.Append(" FROM C_UnitPriceKindsToMachineLosses CUPKTML");
            // The join matches the category code together with the machine loss year, month and
            // revision, so only the master row of that exact version pairs with the link row.
            sbSql.Append(" INNER JOIN M_MachineLossCategories MMLC");
            sbSql.Append(" ON MMLC.MachineLossCategoryCode = CUPKTML.MachineLossCategoryCode");
            sbSql.Append(" AND MMLC.MachineLossRevision = CUPKTML.MachineLossRevision");
            sbSql.Append(" AND MMLC.MachineLossMonth = CUPKTML.MachineLossMonth");
            sbSql.Append(" AND MMLC.MachineLossYear = CUPKTML.MachineLossYear");

            // All four key parts must match; the WHERE and the join are applied before counting,
            // so the method sees only joined rows for the key.
            sbSql.Append(" WHERE CUPKTML.UnitPriceRevision = @UnitPriceRevision");
            sbSql.Append(" AND CUPKTML.UnitPriceMonth = @UnitPriceMonth");
            sbSql.Append(" AND CUPKTML.UnitPriceYear = @UnitPriceYear");
            sbSql.Append(" AND CUPKTML.UnitPriceDistrictCode = @UnitPriceDistrictCode");
            sbSql.Append(" ORDER BY MMLC.DisplayOrder");

            var parameter = new
            {
                UnitPriceDistrictCode = unitPriceDistrictCode,
                UnitPriceYear = unitPriceYear,
                UnitPriceMonth = unitPriceMonth,
                UnitPriceRevision = unitPriceRevision
            };
            // The count is taken over joined rows. A link row whose category has no master row at
            // its year, month and revision is dropped by the INNER JOIN, so it counts as zero
            // rows.
            var result = Connection.Query<UnitPriceKindToMachineLossDBEntity>(sbSql.ToString(), parameter);

            // Null comes back when the key has no joined row or more than one; for example, a
            // missing master row for the stored version, or two link rows for one key, both give
            // null.
            if (result.Count() != 1)
            {
                return null;
            }

            // This line is reached only with exactly one joined row, so index 0 is that row.
            return result.ElementAt(0);
        }

        #endregion //SELECT

        #region INSERT

        /// <summary>
        /// 単価区分_機械損耗(C_UnitPriceKindsToMachineLosses)テーブルに登録を行います。
        /// </summary>
        public int Insert(UnitPriceKindToMachineLossDBEntity entity)
        {
            var sbSql = new StringBuilder();
            // The eight placeholders fill the table's columns by position, since no column list is
            // given, so they must follow the table's column order; the category name is not stored
            // here.
            sbSql.Append("INSERT INTO C_UnitPriceKindsToMachineLosses");
            sbSql.Append(" VALUES ");
            sbSql.Append("(@UnitPriceDistrictCode,");
            sbSql.Append(" @UnitPriceYear,");
            sbSql.Append(" @UnitPriceMonth,");
            sbSql.Append(" @UnitPriceRevision,");
            sbSql.Append(" @MachineLossYear,");
            sbSql.Append(" @MachineLossMonth,");
            sbSql.Append(" @MachineLossRevision,");
            sbSql.Append(" @MachineLossCategoryCode)");

            var parameter = new
            {
                UnitPriceDistrictCode = entity.UnitPriceDistrictCode,
                UnitPriceYear = entity.UnitPriceYear,
                UnitPriceMonth = entity.UnitPriceMonth,
                UnitPriceRevision = entity.UnitPriceRevision,
                MachineLossYear = entity.MachineLossYear,
                MachineLossMonth = entity.MachineLossMonth,
                MachineLossRevision = entity.MachineLossRevision,
                MachineLossCategoryCode = entity.MachineLossCategoryCode
            };
            return Connection.Execute(sbSql.ToString(), parameter);
        }

        #endregion //INSERT

        #region DELETE

        /// <summary>
        /// 単価区分_機械損耗(C_UnitPriceKindsToMachineLosses)テーブルを削除します。
        /// </summary>
        public int Delete(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision)
        {
            var sbSql = new StringBuilder();
            // All four key parts must match; the returned count is the number of rows removed, and
            // it is 0 when the key had no row.
            sbSql.Append("DELETE FROM C_UnitPriceKindsToMachineLosses");
            sbSql.Append(" WHERE UnitPriceRevision = @UnitPriceRevision");
            sbSql.Append(" AND UnitPriceMonth = @UnitPriceMonth");
            sbSql.Append(" AND UnitPriceYear = @UnitPriceYear");
            sbSql.Append(" AND UnitPriceDistrictCode = @UnitPriceDistrictCode");

            var parameter = new
            {
                UnitPriceDistrictCode = unitPriceDistrictCode,
                UnitPriceYear = unitPriceYear,
                UnitPriceMonth = unitPriceMonth,
                UnitPriceRevision = unitPriceRevision
            };

            return Connection.Execute(sbSql.ToString(), parameter);
        }

        #endregion //DELETE
    }
}
