/*
 * Writes and removes city rows of the CRI basic unit price tables through Dapper on a MySQL
 * connection. Each row belongs to a year, month, revision and district. Insert adds one city row
 * from an entity. Delete removes every city row of one district in one such version. Both return
 * the affected row count from Execute. The connection is handed to BaseDao, and each query runs on
 * the inherited Connection, so opening it and any transaction are left to the caller.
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
    /// CRI基準単価市区町村DBから情報を取得する処理紐付ファイルクラス
    /// </summary>
    public class CRIBasicUnitPriceCityDao : BaseDao
    {
        #region Constructor.
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクションインスタンス</param>
        public CRIBasicUnitPriceCityDao(MySqlConnection connection) : base(connection)
        {
        }
        #endregion

        #region Query..
        /// <summary>
        /// 挿入クエリを実行します。
        /// </summary>
        /// <param name="entity">市区町村情報</param>
        public int Insert(CRIBasicUnitPriceCityDBEntity entity)
        {
            var stringBuilder = new StringBuilder();
            // The INSERT names no columns, so the nine values are bound by position and must
            // follow the table's column order exactly; a reordered or added column shifts or
            // rejects the values.
            stringBuilder.Append("INSERT INTO M_CRIBasicUnitPriceCities");
            stringBuilder.Append(" VALUES(");
            stringBuilder.Append(" @CRIBasicUnitPriceYear,");
            stringBuilder.Append(" @CRIBasicUnitPriceMonth,");
            stringBuilder.Append(" @CRIBasicUnitPriceRevision,");
            stringBuilder.Append(" @CRIBasicUnitPriceDistrictCode,");
            stringBuilder.Append(" @CRICityCode,");
            stringBuilder.Append(" @CRICityName,");
            stringBuilder.Append(" @Enabled,");
            stringBuilder.Append(" @UpdateUserCode,");
            stringBuilder.Append(" @UpdateTimestamp)");
            // Each property name matches one @ placeholder above, which is how Dapper pairs the
            // entity's values with the SQL; nothing is computed or defaulted here.
            var param = new
            {
                CRIBasicUnitPriceYear = entity.CRIBasicUnitPriceYear,
                CRIBasicUnitPriceMonth = entity.CRIBasicUnitPriceMonth,
                CRIBasicUnitPriceRevision = entity.CRIBasicUnitPriceRevision,
                CRIBasicUnitPriceDistrictCode = entity.CRIBasicUnitPriceDistrictCode,
                CRICityCode = entity.CRICityCode,
                CRICityName = entity.CRICityName,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };
            // Returns the affected row count, 1 when the city is stored; a statement the server
            // rejects throws rather than returning 0.
            return Connection.Execute(stringBuilder.ToString(), param);
        }

        /// <summary>
        /// DBに登録されているデータを削除する処理を実行します。
        /// </summary>
        /// <param name="criBasicUnitPriceYear">CRI基準単価年</param>
        /// <param name="criBasicUnitPriceMonth">CRI基準単価月</param>
        /// <param name="criBasicUnitPriceRevision">CRI基準単価版</param>
        /// <param name="criBasicUnitPriceDistrictCode">CRI基準単価地区コード</param>
        public int Delete(
            string criBasicUnitPriceYear,
            string criBasicUnitPriceMonth,
            short criBasicUnitPriceRevision,
            string criBasicUnitPriceDistrictCode
        )
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("DELETE FROM M_CRIBasicUnitPriceCities");
            // The district code narrows the delete to one district, so a single call clears all
            // its cities for the given year, month and revision, while other districts of the same
            // version keep theirs.
            stringBuilder.Append(" WHERE CRIBasicUnitPriceDistrictCode = @CRIBasicUnitPriceDistrictCode");
            stringBuilder.Append(" AND CRIBasicUnitPriceRevision = @CRIBasicUnitPriceRevision");
            stringBuilder.Append(" AND CRIBasicUnitPriceMonth = @CRIBasicUnitPriceMonth");
            stringBuilder.Append(" AND CRIBasicUnitPriceYear = @CRIBasicUnitPriceYear");

            var param = new
            {
                criBasicUnitPriceYear = criBasicUnitPriceYear,
                criBasicUnitPriceMonth = criBasicUnitPriceMonth,
                criBasicUnitPriceRevision = criBasicUnitPriceRevision,
                criBasicUnitPriceDistrictCode = criBasicUnitPriceDistrictCode
            };
            // Yields the number of rows removed, which is 0 when the district had no cities in
            // that version.
            return Connection.Execute(stringBuilder.ToString(), param);
        }
        #endregion
    }
}
