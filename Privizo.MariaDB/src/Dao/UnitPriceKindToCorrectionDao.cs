/*
 * Reads and writes the row that links a unit price key (district code, year, month and revision)
 * to a correction year, month and revision. The SQL is built with a StringBuilder and run through
 * Dapper on the Connection inherited from the base class, with values bound by parameter name.
 * Select hands back at most one entity, Insert writes one row, and Delete removes the rows for a
 * key.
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
    /// 単価区分_補正(C_UnitPriceKindsToCorrections)テーブルにアクセスするためのデータアクセスオブジェクトです。
    /// </summary>
    public class UnitPriceKindToCorrectionDao : BaseDao
    {
        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public UnitPriceKindToCorrectionDao(MySqlConnection connection) :
            base(connection)
        {
        }

        #region SELECT

        /// <summary>
        /// 特定の条件で単価区分_補正(C_UnitPriceKindsToCorrections)テーブルを検索します。
        /// </summary>
        public UnitPriceKindToCorrectionDBEntity Select(
            string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision)
        {
            // The columns are selected without aliases, so the table's column names must equal the
            // property names of UnitPriceKindToCorrectionDBEntity for Dapper to fill them.
            var sbSql = new StringBuilder();

            sbSql.Append("SELECT");
            sbSql.Append(" UnitPriceDistrictCode,");
            sbSql.Append(" UnitPriceYear,");
            sbSql.Append(" UnitPriceMonth,");
            sbSql.Append(" UnitPriceRevision,");
            sbSql.Append(" CorrectionYear,");
            sbSql.Append(" CorrectionMonth,");
            sbSql.Append(" CorrectionRevision");
            sbSql.Append(" FROM C_UnitPriceKindsToCorrections");
            sbSql.Append(" WHERE UnitPriceDistrictCode = @UnitPriceDistrictCode");
            sbSql.Append(" AND UnitPriceYear = @UnitPriceYear");
            sbSql.Append(" AND UnitPriceMonth = @UnitPriceMonth");
            sbSql.Append(" AND UnitPriceRevision = @UnitPriceRevision");

            // The property names of this object must match the @ placeholders above; Dapper binds
            // by name, so their order here does not matter.
            var parameter = new
            {
                UnitPriceDistrictCode = unitPriceDistrictCode,
                UnitPriceYear = unitPriceYear,
                UnitPriceMonth = unitPriceMonth,
                UnitPriceRevision = unitPriceRevision
            };
            var queryResult = Connection.Query<UnitPriceKindToCorrectionDBEntity>(sbSql.ToString(), parameter);

            // Any count other than exactly one returns null: a key with no row gives null, and so
            // does a key with two rows, rather than the first of them. A caller cannot tell a
            // missing key from a duplicated one by the result alone.
            if (queryResult.Count() != 1)
            {
                return null;
            }

            // This line is reached only when there is exactly one row, so index 0 is that row.
            return queryResult.ElementAt(0);
        }

        #endregion SELECT

        #region INSERT

        /// <summary>
        /// 単価区分_補正(C_UnitPriceKindsToCorrections)テーブルに登録を行います。
        /// </summary>
        public int Insert(UnitPriceKindToCorrectionDBEntity entity)
        {
            var sbSql = new StringBuilder();
            // The values are positional with no column list, so the seven placeholders must follow
            // the table's column order and cover every column.
            sbSql.Append("INSERT INTO C_UnitPriceKindsToCorrections");
            sbSql.Append(" VALUES ");
            sbSql.Append("(@UnitPriceDistrictCode,");
            sbSql.Append(" @UnitPriceYear,");
            sbSql.Append(" @UnitPriceMonth,");
            sbSql.Append(" @UnitPriceRevision,");
            sbSql.Append(" @CorrectionYear,");
            sbSql.Append(" @CorrectionMonth,");
            sbSql.Append(" @CorrectionRevision)");

            var parameter = new
            {
                UnitPriceDistrictCode = entity.UnitPriceDistrictCode,
                UnitPriceYear = entity.UnitPriceYear,
                UnitPriceMonth = entity.UnitPriceMonth,
                UnitPriceRevision = entity.UnitPriceRevision,
                CorrectionYear = entity.CorrectionYear,
                CorrectionMonth = entity.CorrectionMonth,
                CorrectionRevision = entity.CorrectionRevision
            };
            return Connection.Execute(sbSql.ToString(), parameter);
        }

        #endregion INSERT

        #region DELETE

        /// <summary>
        /// 単価区分_補正(C_UnitPriceKindsToCorrections)テーブルを削除します。
        /// </summary>
        public int Delete(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision)
        {
            var sbSql = new StringBuilder();
            // Returns the number of deleted rows; 0 means the key had no row, and this is not
            // treated as an error.
            sbSql.Append("DELETE FROM C_UnitPriceKindsToCorrections");
            sbSql.Append(" WHERE UnitPriceDistrictCode = @UnitPriceDistrictCode");
            sbSql.Append(" AND UnitPriceYear = @UnitPriceYear");
            sbSql.Append(" AND UnitPriceMonth = @UnitPriceMonth");
            sbSql.Append(" AND UnitPriceRevision = @UnitPriceRevision");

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
