/*
 * Reads, adds and removes district rows of the CRI basic unit price tables, one set per year,
 * month and revision, through Dapper on a MySQL connection. Select returns the enabled districts
 * of one version. Insert appends a district and gives it the next display order within that
 * version. Delete removes one district of a version. Display order is computed in the database at
 * insert time, so the order in which Insert is called fixes the sequence that DisplayOrder
 * records.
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
    /// CRI基準単価地区DBから情報を取得する処理紐付ファイルクラス
    /// </summary>
    public class CRIBasicUnitPriceDistrictDao : BaseDao
    {
        #region Constructor.
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクションインスタンス</param>
        public CRIBasicUnitPriceDistrictDao(MySqlConnection connection) : base(connection)
        {
        }
        #endregion

        #region Query.
        /// <summary>
        /// 選択クエリを実行します。
        /// </summary>
        /// <param name="criBasicUnitPriceYear">CRI基準単価年</param>
        /// <param name="criBasicUnitPriceMonth">CRI基準単価月</param>
        /// <param name="criBasicUnitPriceRevision">CRI基準単価版</param>
        public List<CRIBasicUnitPriceDistrictDBEntity> Select(
            string criBasicUnitPriceYear,
            string criBasicUnitPriceMonth,
            short criBasicUnitPriceRevision
        )
        {
            var stringBuilder = new StringBuilder();
            // Each column is aliased to the entity's property name so Dapper can fill
            // CRIBasicUnitPriceDistrictDBEntity by name.
            stringBuilder.Append("SELECT");
            stringBuilder.Append(" MCRIBUPD.CRIBasicUnitPriceYear AS CRIBasicUnitPriceYear,");
            stringBuilder.Append(" MCRIBUPD.CRIBasicUnitPriceMonth AS CRIBasicUnitPriceMonth,");
            stringBuilder.Append(" MCRIBUPD.CRIBasicUnitPriceRevision AS CRIBasicUnitPriceRevision,");
            stringBuilder.Append(" MCRIBUPD.CRIBasicUnitPriceDistrictCode AS CRIBasicUnitPriceDistrictCode,");
            stringBuilder.Append(" MCRIBUPD.CRIBasicUnitPriceDistrictName AS CRIBasicUnitPriceDistrictName,");
            stringBuilder.Append(" MCRIBUPD.DisplayOrder AS DisplayOrder,");
            stringBuilder.Append(" MCRIBUPD.Enabled AS Enabled,");
            stringBuilder.Append(" MCRIBUPD.UpdateUserCode AS UpdateUserCode,");
            stringBuilder.Append(" MCRIBUPD.UpdateTimestamp AS UpdateTimestamp");
            stringBuilder.Append(" FROM M_CRIBasicUnitPriceDistricts MCRIBUPD");
            // Disabled districts are left out; they stay in the table but never reach callers of
            // this method.
            stringBuilder.Append(" WHERE MCRIBUPD.Enabled = True");
            stringBuilder.Append(" AND MCRIBUPD.CRIBasicUnitPriceRevision = @CRIBasicUnitPriceRevision");
            stringBuilder.Append(" AND MCRIBUPD.CRIBasicUnitPriceMonth = @CRIBasicUnitPriceMonth");
            // No ORDER BY follows, so the list comes in whatever order the server returns, and
            // DisplayOrder is only carried along as a value.
            stringBuilder.Append(" AND MCRIBUPD.CRIBasicUnitPriceYear = @CRIBasicUnitPriceYear");

            var param = new
            {
                CRIBasicUnitPriceYear = criBasicUnitPriceYear,
                CRIBasicUnitPriceMonth = criBasicUnitPriceMonth,
                CRIBasicUnitPriceRevision = criBasicUnitPriceRevision
            };
            // buffered: true reads every row before returning, and ToList yields a List; with no
            // matching version the list is empty, not null.
            return Connection.Query<CRIBasicUnitPriceDistrictDBEntity>(stringBuilder.ToString(), param, buffered: true).ToList();
        }

        /// <summary>
        /// 挿入クエリを実行します。
        /// </summary>
        /// <param name="entity">CRI基準単価地区情報DBエンティティ</param>
        public int Insert(CRIBasicUnitPriceDistrictDBEntity entity)
        {
            var stringBuilder = new StringBuilder();
            // The column list is omitted, so the values below follow the table's column order: the
            // sixth value is DisplayOrder, supplied by the subquery rather than by the entity.
            stringBuilder.Append("INSERT INTO M_CRIBasicUnitPriceDistricts");
            stringBuilder.Append(" VALUES(");
            stringBuilder.Append(" @CRIBasicUnitPriceYear,");
            stringBuilder.Append(" @CRIBasicUnitPriceMonth,");
            stringBuilder.Append(" @CRIBasicUnitPriceRevision,");
            stringBuilder.Append(" @CRIBasicUnitPriceDistrictCode,");
            stringBuilder.Append(" @CRIBasicUnitPriceDistrictName,");
            stringBuilder.Append(" (SELECT");
            // The next display order is one above the highest already used in the same year, month
            // and revision, counted over all districts of that version. With orders 1, 2 and 3
            // stored, the new row gets 4. When the version has no districts yet, MAX yields NULL,
            // NULL + 1 stays NULL, and COALESCE turns it into 1.
            stringBuilder.Append(" COALESCE(MAX(MCRIBUPD.DisplayOrder) + 1, 1) AS DisplayOrder");
            stringBuilder.Append(" FROM M_CRIBasicUnitPriceDistricts MCRIBUPD");
            stringBuilder.Append(" WHERE MCRIBUPD.CRIBasicUnitPriceRevision = @CRIBasicUnitPriceRevision");
            stringBuilder.Append(" AND MCRIBUPD.CRIBasicUnitPriceMonth = @CRIBasicUnitPriceMonth");
            stringBuilder.Append(" AND MCRIBUPD.CRIBasicUnitPriceYear = @CRIBasicUnitPriceYear),");
            stringBuilder.Append(" @Enabled,");
            stringBuilder.Append(" @UpdateUserCode,");
            stringBuilder.Append(" @UpdateTimestamp)");

            // The entity's DisplayOrder is not passed, so any value set on it is ignored by this
            // insert.
            var param = new
            {
                CRIBasicUnitPriceYear = entity.CRIBasicUnitPriceYear,
                CRIBasicUnitPriceMonth = entity.CRIBasicUnitPriceMonth,
                CRIBasicUnitPriceRevision = entity.CRIBasicUnitPriceRevision,
                CRIBasicUnitPriceDistrictCode = entity.CRIBasicUnitPriceDistrictCode,
                CRIBasicUnitPriceDistrictName = entity.CRIBasicUnitPriceDistrictName,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };
            // Returns the affected row count from Execute, 1 for the single inserted district.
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
            stringBuilder.Append("DELETE FROM M_CRIBasicUnitPriceDistricts");
            // Removes only the district row itself; city and unit rows keyed by the same district
            // code live in other tables, which have their own Delete methods in the city and unit
            // DAOs.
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
            // Returns the number of rows removed, 0 if that district did not exist in the version.
            return Connection.Execute(stringBuilder.ToString(), param);
        }
        #endregion
    }
}
