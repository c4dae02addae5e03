/*
 * Manages the version header rows of the CRI basic unit price data, where a version is a year and
 * month pair plus a revision number. Select with no arguments lists every enabled version, newest
 * first. Select with arguments fetches one enabled version. SelectMaxRevision works out the
 * revision a new version of a given year and month would take. Insert and Delete add or remove one
 * version row, and Insert stores whatever revision the entity carries, so a new number has to be
 * computed beforehand.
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
    /// CRI基準単価年DBから情報を取得する処理紐付ファイルクラス
    /// </summary>
    public class CRIBasicUnitPriceYearsDao : BaseDao
    {
        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクションインスタンス</param>
        public CRIBasicUnitPriceYearsDao(MySqlConnection connection) : base(connection)
        {
        }
        #endregion

        #region Query
        /// <summary>
        /// 選択クエリを実行します。
        /// </summary>
        public List<CRIBasicUnitPriceYearsDBEntity> Select()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("SELECT");
            // Aliases match the property names of CRIBasicUnitPriceYearsDBEntity so Dapper maps
            // each column by name.
            stringBuilder.Append(" MCRIBUPY.CRIBasicUnitPriceYear AS CRIBasicUnitPriceYear,");
            stringBuilder.Append(" MCRIBUPY.CRIBasicUnitPriceMonth AS CRIBasicUnitPriceMonth,");
            stringBuilder.Append(" MCRIBUPY.CRIBasicUnitPriceRevision AS CRIBasicUnitPriceRevision,");
            stringBuilder.Append(" MCRIBUPY.Enabled AS Enabled,");
            stringBuilder.Append(" MCRIBUPY.UpdateUserCode AS UpdateUserCode,");
            stringBuilder.Append(" MCRIBUPY.UpdateTimestamp AS UpdateTimestamp");
            stringBuilder.Append(" FROM M_CRIBasicUnitPriceYears MCRIBUPY");
            stringBuilder.Append(" WHERE MCRIBUPY.Enabled = True");
            // Year and month are joined and compared as text, and revision then breaks ties, so
            // the newest version comes first. For example, year "2023" with month "04" gives
            // "202304", which sorts ahead of "202212"; two revisions of "202304" then come out as
            // 1 before 0.
            stringBuilder.Append(" ORDER BY CONCAT(MCRIBUPY.CRIBasicUnitPriceYear, MCRIBUPY.CRIBasicUnitPriceMonth) DESC, MCRIBUPY.CRIBasicUnitPriceRevision DESC");
            // No parameters are needed; the list is empty when no version is enabled.
            return Connection.Query<CRIBasicUnitPriceYearsDBEntity>(stringBuilder.ToString(), buffered: true).ToList();
        }

        /// <summary>
        /// 選択クエリを実行します。
        /// </summary>
        /// <param name="criBasicUnitPriceYear">CRI基準単価年</param>
        /// <param name="criBasicUnitPriceMonth">CRI基準単価月</param>
        /// <param name="criBasicUnitPriceRevision">CRI基準単価版</param>
        public List<CRIBasicUnitPriceYearsDBEntity> Select(
            string criBasicUnitPriceYear,
            string criBasicUnitPriceMonth,
            short criBasicUnitPriceRevision
        )
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("SELECT");
            stringBuilder.Append(" MCRIBUPY.CRIBasicUnitPriceYear AS CRIBasicUnitPriceYear,");
            stringBuilder.Append(" MCRIBUPY.CRIBasicUnitPriceMonth AS CRIBasicUnitPriceMonth,");
            stringBuilder.Append(" MCRIBUPY.CRIBasicUnitPriceRevision AS CRIBasicUnitPriceRevision,");
            stringBuilder.Append(" MCRIBUPY.Enabled AS Enabled,");
            stringBuilder.Append(" MCRIBUPY.UpdateUserCode AS UpdateUserCode,");
            stringBuilder.Append(" MCRIBUPY.UpdateTimestamp AS UpdateTimestamp");
            stringBuilder.Append(" FROM M_CRIBasicUnitPriceYears MCRIBUPY");
            stringBuilder.Append(" WHERE MCRIBUPY.Enabled = True");
            stringBuilder.Append(" AND MCRIBUPY.CRIBasicUnitPriceRevision = @CRIBasicUnitPriceRevision");
            stringBuilder.Append(" AND MCRIBUPY.CRIBasicUnitPriceMonth = @CRIBasicUnitPriceMonth");
            // The three conditions identify a single version; the result stays a list and is empty
            // when that version is missing or disabled.
            stringBuilder.Append(" AND MCRIBUPY.CRIBasicUnitPriceYear = @CRIBasicUnitPriceYear");

            var param = new
            {
                CRIBasicUnitPriceYear = criBasicUnitPriceYear,
                CRIBasicUnitPriceMonth = criBasicUnitPriceMonth,
                CRIBasicUnitPriceRevision = criBasicUnitPriceRevision
            };
            return Connection.Query<CRIBasicUnitPriceYearsDBEntity>(stringBuilder.ToString(), param, buffered: true).ToList();
        }

        /// <summary>
        /// 選択クエリを実行します。
        /// </summary>
        /// <param name="criBasicUnitPriceYear">CRI基準単価年</param>
        /// <param name="criBasicUnitPriceMonth">CRI基準単価月</param>
        public short SelectMaxRevision(
            string criBasicUnitPriceYear,
            string criBasicUnitPriceMonth
        )
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("SELECT");
            // MAX without GROUP BY makes this a single aggregate row. When no row matches the year
            // and month, the bare revision column is NULL and the result is 0; otherwise it is the
            // highest revision plus 1, so stored revisions 0, 1 and 2 give 3. Disabled rows count
            // too, because there is no Enabled filter.
            stringBuilder.Append(" IF(MCRIBUPY.CRIBasicUnitPriceRevision IS NULL, 0, MAX(MCRIBUPY.CRIBasicUnitPriceRevision) + 1) AS CRIBasicUnitPriceRevision");
            stringBuilder.Append(" FROM M_CRIBasicUnitPriceYears MCRIBUPY");
            stringBuilder.Append(" WHERE MCRIBUPY.CRIBasicUnitPriceMonth = @CRIBasicUnitPriceMonth");
            stringBuilder.Append(" AND MCRIBUPY.CRIBasicUnitPriceYear = @CRIBasicUnitPriceYear");

            var param = new
            {
                CRIBasicUnitPriceYear = criBasicUnitPriceYear,
                CRIBasicUnitPriceMonth = criBasicUnitPriceMonth,
            };
            // The value comes back under the alias CRIBasicUnitPriceRevision, so it lands in that
            // property of an entity rather than being read as a scalar.
            var result = Connection.Query<CRIBasicUnitPriceYearsDBEntity>(stringBuilder.ToString(), param, buffered: true).ToList();
            // Any row count other than one is treated as no prior revision and gives 0, the same
            // as the empty case inside the SQL.
            if (1 != result.Count)
            {
                return 0;
            }
            return result[0].CRIBasicUnitPriceRevision;
        }

        /// <summary>
        /// 挿入クエリを実行します。
        /// </summary>
        /// <param name="entity">CRI基準単価年月次DBエンティティ</param>
        public int Insert(CRIBasicUnitPriceYearsDBEntity entity)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("INSERT INTO M_CRIBasicUnitPriceYears");
            // The six placeholders are positional because no column list is given, so they must
            // follow the table's column order.
            stringBuilder.Append(" VALUES(");
            stringBuilder.Append(" @CRIBasicUnitPriceYear,");
            stringBuilder.Append(" @CRIBasicUnitPriceMonth,");
            stringBuilder.Append(" @CRIBasicUnitPriceRevision,");
            stringBuilder.Append(" @Enabled,");
            stringBuilder.Append(" @UpdateUserCode,");
            stringBuilder.Append(" @UpdateTimestamp)");
            var param = new
            {
                CRIBasicUnitPriceYear = entity.CRIBasicUnitPriceYear,
                CRIBasicUnitPriceMonth = entity.CRIBasicUnitPriceMonth,
                CRIBasicUnitPriceRevision = entity.CRIBasicUnitPriceRevision,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };
            // Returns 1 for the inserted version row; the revision is stored exactly as set on the
            // entity.
            return Connection.Execute(stringBuilder.ToString(), param);
        }

        /// <summary>
        /// DBに登録されているデータを削除する処理を実行します。
        /// </summary>
        /// <param name="criBasicUnitPriceYear">CRI基準単価年</param>
        /// <param name="criBasicUnitPriceMonth">CRI基準単価月</param>
        /// <param name="criBasicUnitPriceRevision">CRI基準単価版</param>
        public int Delete(
            string criBasicUnitPriceYear,
            string criBasicUnitPriceMonth,
            short criBasicUnitPriceRevision
        )
        {
            // Only the version header row is removed; district, city and unit rows of the same
            // year, month and revision are untouched by this statement.
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("DELETE FROM M_CRIBasicUnitPriceYears");
            stringBuilder.Append(" WHERE CRIBasicUnitPriceRevision = @CRIBasicUnitPriceRevision");
            stringBuilder.Append(" AND CRIBasicUnitPriceMonth = @CRIBasicUnitPriceMonth");
            stringBuilder.Append(" AND CRIBasicUnitPriceYear = @CRIBasicUnitPriceYear");

            var param = new
            {
                CRIBasicUnitPriceYear = criBasicUnitPriceYear,
                CRIBasicUnitPriceMonth = criBasicUnitPriceMonth,
                CRIBasicUnitPriceRevision = criBasicUnitPriceRevision
            };
            // Returns the number of rows deleted, 0 when the version was not there.
            return Connection.Execute(stringBuilder.ToString(), param);
        }
        #endregion
    }
}
