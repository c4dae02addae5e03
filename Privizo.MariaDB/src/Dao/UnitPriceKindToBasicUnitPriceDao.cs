/*
 * Reads and writes the rows that link a unit price key (district code, year, month and revision)
 * to basic unit price categories, each row carrying a Priority. Every method builds its SQL text
 * with a StringBuilder and runs it through Dapper on the Connection inherited from the base class.
 * Values are bound by parameter name rather than spliced into the text. The two reads join each
 * link row to its category master row to add the category name. On the write side, Insert adds one
 * row and Delete clears every link row for one key, so a key's whole set can be replaced by a
 * Delete followed by one Insert per row.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 単価区分_基礎単価(C_UnitPriceKindsToBasicUnitPrices)テーブルにアクセスするためのデータアクセスオブジェクトです。
    /// </summary>
    public class UnitPriceKindToBasicUnitPriceDao : BaseDao
    {
        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public UnitPriceKindToBasicUnitPriceDao(MySqlConnection connection) :
            base(connection)
        {
        }

        #region SELECT

        /// <summary>
        /// 特定の条件で単価区分_基礎単価(C_UnitPriceKindsToBasicUnitPrices)テーブルを検索します。
        /// </summary>
        public IEnumerable<UnitPriceKindToBasicUnitPriceDBEntity> Select(
            string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision)
        {
            // Each selected column is aliased to its entity property name so that Dapper can map
            // it onto UnitPriceKindToBasicUnitPriceDBEntity; renaming a property without changing
            // its alias leaves that property at its default value.
            var sbSql = new StringBuilder();
            
            sbSql.Append("SELECT");
            sbSql.Append(" CUPKTBUP.UnitPriceDistrictCode AS UnitPriceDistrictCode,");
            sbSql.Append(" CUPKTBUP.UnitPriceYear AS UnitPriceYear,");
            sbSql.Append(" CUPKTBUP.UnitPriceMonth AS UnitPriceMonth,");
            sbSql.Append(" CUPKTBUP.UnitPriceRevision AS UnitPriceRevision,");
            sbSql.Append(" CUPKTBUP.BasicUnitPriceYear AS BasicUnitPriceYear,");
            sbSql.Append(" CUPKTBUP.BasicUnitPriceMonth AS BasicUnitPriceMonth,");
            sbSql.Append(" CUPKTBUP.BasicUnitPriceRevision AS BasicUnitPriceRevision,");
            sbSql.Append(" MBUPC.BasicUnitPriceCategoryCode AS BasicUnitPriceCategoryCode,");
            sbSql.Append(" MBUPC.BasicUnitPriceCategoryName AS BasicUnitPriceCategoryName,");
            sbSql.Append(" CUPKTBUP.Priority AS Priority");
            sbSql.Append(" FROM C_UnitPriceKindsToBasicUnitPrices CUPKTBUP");
            // The join matches on the category code and on the basic unit price year, month and
            // revision, so a link row pairs only with the category master row of that exact
            // version; being an INNER JOIN, it drops any link row whose version has no master row,
            // so fewer rows can come back than are stored.
            sbSql.Append(" INNER JOIN M_BasicUnitPriceCategories MBUPC");
            sbSql.Append(" ON MBUPC.BasicUnitPriceCategoryCode = CUPKTBUP.BasicUnitPriceCategoryCode");
            sbSql.Append(" AND MBUPC.BasicUnitPriceRevision = CUPKTBUP.BasicUnitPriceRevision");
            sbSql.Append(" AND MBUPC.BasicUnitPriceMonth = CUPKTBUP.BasicUnitPriceMonth");
            sbSql.Append(" AND MBUPC.BasicUnitPriceYear = CUPKTBUP.BasicUnitPriceYear");

            // All four key parts must match; an unknown key yields an empty sequence, not null.
            sbSql.Append(" WHERE CUPKTBUP.UnitPriceRevision = @UnitPriceRevision");
            sbSql.Append(" AND CUPKTBUP.UnitPriceMonth = @UnitPriceMonth");
            sbSql.Append(" AND CUPKTBUP.UnitPriceYear = @UnitPriceYear");
            sbSql.Append(" AND CUPKTBUP.UnitPriceDistrictCode = @UnitPriceDistrictCode");
            // Rows come back in ascending Priority, so callers can take the sequence order
            // directly as the order of the linked categories.
            sbSql.Append(" ORDER BY CUPKTBUP.Priority");

            // The property names of this object match the @ placeholders, which is how Dapper
            // binds them; since the SQL is a plain string, a misspelt name is not caught at
            // compile time.
            var parameter = new
            {
                UnitPriceDistrictCode = unitPriceDistrictCode,
                UnitPriceYear = unitPriceYear,
                UnitPriceMonth = unitPriceMonth,
                UnitPriceRevision = unitPriceRevision
            };
            return Connection.Query<UnitPriceKindToBasicUnitPriceDBEntity>(sbSql.ToString(), parameter);
        }

        /// <summary>
        /// 単価区分_基礎単価(C_UnitPriceKindsToBasicUnitPrices)テーブルを全て検索します。
        /// </summary>
        public IEnumerable<UnitPriceKindToBasicUnitPriceDBEntity> SelectAll()
        {
            // Uses the same column list and join as the keyed Select but has no WHERE, so it
            // returns every link row that has a matching category master row.
            var sbSql = new StringBuilder();

            sbSql.Append("SELECT");
            sbSql.Append(" CUPKTBUP.UnitPriceDistrictCode AS UnitPriceDistrictCode,");
            sbSql.Append(" CUPKTBUP.UnitPriceYear AS UnitPriceYear,");
            sbSql.Append(" CUPKTBUP.UnitPriceMonth AS UnitPriceMonth,");
            sbSql.Append(" CUPKTBUP.UnitPriceRevision AS UnitPriceRevision,");
            sbSql.Append(" CUPKTBUP.BasicUnitPriceYear AS BasicUnitPriceYear,");
            sbSql.Append(" CUPKTBUP.BasicUnitPriceMonth AS BasicUnitPriceMonth,");
            sbSql.Append(" CUPKTBUP.BasicUnitPriceRevision AS BasicUnitPriceRevision,");
            sbSql.Append(" MBUPC.BasicUnitPriceCategoryCode AS BasicUnitPriceCategoryCode,");
            sbSql.Append(" MBUPC.BasicUnitPriceCategoryName AS BasicUnitPriceCategoryName,");
            sbSql.Append(" CUPKTBUP.Priority AS Priority");
            sbSql.Append(" FROM C_UnitPriceKindsToBasicUnitPrices CUPKTBUP");
            sbSql.Append(" INNER JOIN M_BasicUnitPriceCategories MBUPC");
            sbSql.Append(" ON MBUPC.BasicUnitPriceCategoryCode = CUPKTBUP.BasicUnitPriceCategoryCode");
            sbSql.Append(" AND MBUPC.BasicUnitPriceRevision = CUPKTBUP.BasicUnitPriceRevision");
            sbSql.Append(" AND MBUPC.BasicUnitPriceMonth = CUPKTBUP.BasicUnitPriceMonth");
            sbSql.Append(" AND MBUPC.BasicUnitPriceYear = CUPKTBUP.BasicUnitPriceYear");
            // Sorting by the four key parts first keeps all rows of one key together, and Priority
            // last orders the rows within a key the same way the keyed Select does; for keys A and
            // B that each have priorities 1 and 2, the rows come back as A1, A2, B1, B2.
            sbSql.Append(" ORDER BY CUPKTBUP.UnitPriceDistrictCode, CUPKTBUP.UnitPriceYear, CUPKTBUP.UnitPriceMonth, CUPKTBUP.UnitPriceRevision");
            sbSql.Append(", CUPKTBUP.Priority");

            return Connection.Query<UnitPriceKindToBasicUnitPriceDBEntity>(sbSql.ToString());
        }

        #endregion //SELECT

        #region INSERT

        /// <summary>
        /// 単価区分_基礎単価(C_UnitPriceKindsToBasicUnitPrices)テーブルに登録を行います。
        /// </summary>
        public int Insert(UnitPriceKindToBasicUnitPriceDBEntity entity)
        {
            var sbSql = new StringBuilder();
            // The VALUES list has no column names, so its nine values fill the table's columns by
            // position; the placeholders must stay in the table's column order and cover every
            // column, and any change to the table's columns needs a matching change here.
            sbSql.Append("INSERT INTO C_UnitPriceKindsToBasicUnitPrices");
            sbSql.Append(" VALUES ");
            sbSql.Append("(@UnitPriceDistrictCode,");
            sbSql.Append(" @UnitPriceYear,");
            sbSql.Append(" @UnitPriceMonth,");
            sbSql.Append(" @UnitPriceRevision,");
            sbSql.Append(" @BasicUnitPriceYear,");
            sbSql.Append(" @BasicUnitPriceMonth,");
            sbSql.Append(" @BasicUnitPriceRevision,");
            sbSql.Append(" @BasicUnitPriceCategoryCode,");
            sbSql.Append(" @Priority)");

            // The category name is not written here because it is read from the category master
            // table; the link row stores only the code.
            var parameter = new
            {
                UnitPriceDistrictCode = entity.UnitPriceDistrictCode,
                UnitPriceYear = entity.UnitPriceYear,
                UnitPriceMonth = entity.UnitPriceMonth,
                UnitPriceRevision = entity.UnitPriceRevision,
                BasicUnitPriceYear = entity.BasicUnitPriceYear,
                BasicUnitPriceMonth = entity.BasicUnitPriceMonth,
                BasicUnitPriceRevision = entity.BasicUnitPriceRevision,
                BasicUnitPriceCategoryCode = entity.BasicUnitPriceCategoryCode,
                Priority = entity.Priority
            };
            // Returns Dapper's affected-row count, which is 1 when the row is stored.
            return Connection.Execute(sbSql.ToString(), parameter);
        }

        #endregion //INSERT

        #region DELETE

        /// <summary>
        /// 単価区分_基礎単価(C_UnitPriceKindsToBasicUnitPrices)テーブルを削除します。
        /// </summary>
        public int Delete(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision)
        {
            var sbSql = new StringBuilder();
            // Removes every link row of the key at once, not a single category; the returned count
            // is the number of rows removed, and it is 0 when the key has none.
            sbSql.Append("DELETE FROM C_UnitPriceKindsToBasicUnitPrices");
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
