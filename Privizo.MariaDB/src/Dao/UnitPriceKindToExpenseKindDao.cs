/*
 * Reads and writes the rows that link a unit price key (district code, year, month and revision)
 * to expense kind categories, each row carrying an IsDefault flag. The SQL is built with a
 * StringBuilder and run through Dapper on the Connection inherited from the base class, with
 * values bound by parameter name. Select joins each link row to its category master row to return
 * the category name alongside the stored codes. Insert adds one link row and Delete removes all
 * link rows of a key, so a key's set can be rebuilt by a Delete followed by one Insert per
 * category.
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
    /// 単価区分_経費区分(C_UnitPriceKindsToExpenseKinds)テーブルにアクセスするためのデータアクセスオブジェクトです。
    /// </summary>
    public class UnitPriceKindToExpenseKindDao : BaseDao
    {
        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public UnitPriceKindToExpenseKindDao(MySqlConnection connection) :
            base(connection)
        {
        }

        #region SELECT

        /// <summary>
        /// 特定の条件で単価区分_経費区分(C_UnitPriceKindsToExpenseKinds)テーブルを検索します。
        /// </summary>
        public IEnumerable<UnitPriceKindToExpenseKindDBEntity> Select(
            string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision)
        {
            // Every column is aliased to the property name on UnitPriceKindToExpenseKindDBEntity
            // because Dapper maps result columns to properties by name.
            var sbSql = new StringBuilder();
            
            sbSql.Append("SELECT");
            sbSql.Append(" CUPKTEK.UnitPriceDistrictCode AS UnitPriceDistrictCode,");
            sbSql.Append(" CUPKTEK.UnitPriceYear AS UnitPriceYear,");
            sbSql.Append(" CUPKTEK.UnitPriceMonth AS UnitPriceMonth,");
            sbSql.Append(" CUPKTEK.UnitPriceRevision AS UnitPriceRevision,");
            sbSql.Append(" CUPKTEK.ExpenseKindYear AS ExpenseKindYear,");
            sbSql.Append(" CUPKTEK.ExpenseKindMonth AS ExpenseKindMonth,");
            sbSql.Append(" CUPKTEK.ExpenseKindRevision AS ExpenseKindRevision,");
            sbSql.Append(" MEKC.ExpenseKindCategoryCode AS ExpenseKindCategoryCode,");
            sbSql.Append(" MEKC.ExpenseKindCategoryName AS ExpenseKindCategoryName,");
            sbSql.Append(" CUPKTEK.IsDefault AS IsDefault");
            sbSql.Append(" FROM C_UnitPriceKindsToExpenseKinds CUPKTEK");
            // The join requires the category code and the expense kind year, month and revision to
            // match, tying each link row to one version of the category; as an INNER JOIN it
            // silently drops a link row whose version has no master row.
            sbSql.Append(" INNER JOIN M_ExpenseKindCategories MEKC");
            sbSql.Append(" ON MEKC.ExpenseKindCategoryCode = CUPKTEK.ExpenseKindCategoryCode");
            sbSql.Append(" AND MEKC.ExpenseKindRevision = CUPKTEK.ExpenseKindRevision");
            sbSql.Append(" AND MEKC.ExpenseKindMonth = CUPKTEK.ExpenseKindMonth");
            sbSql.Append(" AND MEKC.ExpenseKindYear = CUPKTEK.ExpenseKindYear");

            // An unknown key returns an empty sequence rather than null. There is no ORDER BY, so
            // the database decides the row order and callers should not rely on it.
            sbSql.Append(" WHERE CUPKTEK.UnitPriceRevision = @UnitPriceRevision");
            sbSql.Append(" AND CUPKTEK.UnitPriceMonth = @UnitPriceMonth");
            sbSql.Append(" AND CUPKTEK.UnitPriceYear = @UnitPriceYear");
            sbSql.Append(" AND CUPKTEK.UnitPriceDistrictCode = @UnitPriceDistrictCode");

            // The property names of this object must match the @ placeholders; Dapper binds by
            // name, and a mismatch only shows up when the query runs.
            var parameter = new
            {
                UnitPriceDistrictCode = unitPriceDistrictCode,
                UnitPriceYear = unitPriceYear,
                UnitPriceMonth = unitPriceMonth,
                UnitPriceRevision = unitPriceRevision
            };
            return Connection.Query<UnitPriceKindToExpenseKindDBEntity>(sbSql.ToString(), parameter);
        }

        #endregion //SELECT

        #region INSERT

        /// <summary>
        /// 単価区分_経費区分(C_UnitPriceKindsToExpenseKinds)テーブルに登録を行います。
        /// </summary>
        public int Insert(UnitPriceKindToExpenseKindDBEntity entity)
        {
            var sbSql = new StringBuilder();
            // The VALUES list has no column names, so the nine placeholders fill the table's
            // columns by position and must keep the table's column order.
            sbSql.Append("INSERT INTO C_UnitPriceKindsToExpenseKinds");
            sbSql.Append(" VALUES ");
            sbSql.Append("(@UnitPriceDistrictCode,");
            sbSql.Append(" @UnitPriceYear,");
            sbSql.Append(" @UnitPriceMonth,");
            sbSql.Append(" @UnitPriceRevision,");
            sbSql.Append(" @ExpenseKindYear,");
            sbSql.Append(" @ExpenseKindMonth,");
            sbSql.Append(" @ExpenseKindRevision,");
            sbSql.Append(" @ExpenseKindCategoryCode,");
            sbSql.Append(" @IsDefault)");

            // The category name is not part of the stored row; only the code is written, and
            // Select reads the name back from the category master.
            var parameter = new
            {
                UnitPriceDistrictCode = entity.UnitPriceDistrictCode,
                UnitPriceYear = entity.UnitPriceYear,
                UnitPriceMonth = entity.UnitPriceMonth,
                UnitPriceRevision = entity.UnitPriceRevision,
                ExpenseKindYear = entity.ExpenseKindYear,
                ExpenseKindMonth = entity.ExpenseKindMonth,
                ExpenseKindRevision = entity.ExpenseKindRevision,
                ExpenseKindCategoryCode = entity.ExpenseKindCategoryCode,
                IsDefault = entity.IsDefault
            };
            // Returns Dapper's affected-row count, which is 1 when the row is stored.
            return Connection.Execute(sbSql.ToString(), parameter);
        }

        #endregion //INSERT

        #region DELETE

        /// <summary>
        /// 単価区分_経費区分(C_UnitPriceKindsToExpenseKinds)テーブルを削除します。
        /// </summary>
        public int Delete(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision)
        {
            var sbSql = new StringBuilder();
            // Deletes every link row of the key, including the one flagged IsDefault; the count
            // returned is the number of rows removed, 0 when the key had none.
            sbSql.Append("DELETE FROM C_UnitPriceKindsToExpenseKinds");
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
