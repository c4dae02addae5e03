/*
 * Manages M_UnitPriceYears, one row per unit-price district code, year, month and revision, with a
 * download-target flag, an enabled flag and the last updater and timestamp. It lists rows for all
 * districts or for one district, newest first. SelectMaxRevision computes the next revision number
 * for a district, year and month, which gives the revision value for a new row. Insert, Delete and
 * ChangeIsDownloadTargetStatus then act on rows identified by the full four-part key. All
 * statements run through Dapper on the base class's Connection with named parameters.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public class UnitPriceYearsDao : BaseDao
    {
        public UnitPriceYearsDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// データベースから建単価年一覧を取得する。
        /// </summary>
        /// <returns>建単価年クラスリスト</returns>
        public IEnumerable<UnitPriceYearsDBEntity> Select()
        {
            // Returns every row across all districts; there is no ORDER BY, so callers must not
            // rely on the row order.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MUPY.UnitPriceDistrictCode AS UnitPriceDistrictCode,");
            sql.Append(" MUPY.UnitPriceYear AS UnitPriceYear,");
            sql.Append(" MUPY.UnitPriceMonth AS UnitPriceMonth,");
            sql.Append(" MUPY.UnitPriceRevision AS UnitPriceRevision,");
            sql.Append(" MUPY.IsDownloadTarget AS IsDownloadTarget,");
            sql.Append(" MUPY.Enabled AS Enabled,");
            sql.Append(" MUPY.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MUPY.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_UnitPriceYears MUPY");

            // Dapper's Query buffers by default, reading all rows before it returns, so the result
            // can be enumerated repeatedly without another round trip.
            return Connection.Query<UnitPriceYearsDBEntity>(sql.ToString());

        }

        /// <summary>
        /// データベースから建単価年一覧を取得する。
        /// </summary>
        /// <param name="unitPriceDistrictCode">建単価地区コード</param>
        /// <returns>建単価年クラスリスト</returns>
        public IEnumerable<UnitPriceYearsDBEntity> Select(string unitPriceDistrictCode)
        {
            // The same columns as the parameterless Select, limited to one district and sorted.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MUPY.UnitPriceDistrictCode AS UnitPriceDistrictCode,");
            sql.Append(" MUPY.UnitPriceYear AS UnitPriceYear,");
            sql.Append(" MUPY.UnitPriceMonth AS UnitPriceMonth,");
            sql.Append(" MUPY.UnitPriceRevision AS UnitPriceRevision,");
            sql.Append(" MUPY.IsDownloadTarget AS IsDownloadTarget,");
            sql.Append(" MUPY.Enabled AS Enabled,");
            sql.Append(" MUPY.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MUPY.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_UnitPriceYears MUPY");
            sql.Append(" WHERE MUPY.UnitPriceDistrictCode = @UnitPriceDistrictCode");
            // Year and month are concatenated as strings and sorted lexically, which matches date
            // order only when both have fixed widths. For example, "2023"+"04" gives "202304" and
            // sorts above "202212", whereas an unpadded "4" would give "20234". Within one year
            // and month, higher revisions come first.
            sql.Append(" ORDER BY CONCAT(MUPY.UnitPriceYear, MUPY.UnitPriceMonth) DESC, MUPY.UnitPriceRevision DESC");

            var args = new { @UnitPriceDistrictCode = unitPriceDistrictCode };
            return Connection.Query<UnitPriceYearsDBEntity>(sql.ToString(), args);
        }

        /// <summary>
        /// 建単価改定回数を0から採番する。
        /// </summary>
        /// <param name="unitPriceDistrictCode">建単価地区コード</param>
        /// <param name="unitPriceYear">建単価年</param>
        /// <param name="unitPriceMonth">建単価月</param>
        /// <returns>建単価改定回数</returns>
        public short SelectMaxRevision(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth)
        {
            // The query aggregates without a GROUP BY, so it yields a single row for the district,
            // year and month.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            // When no row matches, the revision column is NULL and the result is 0, the first
            // revision. Otherwise the result is MAX plus one, so existing revisions 0, 1 and 2
            // give 3.
            sql.Append(" IF(MUPY.UnitPriceRevision IS NULL, 0, MAX(MUPY.UnitPriceRevision) + 1) AS UnitPriceRevision");
            sql.Append(" FROM M_UnitPriceYears MUPY");
            sql.Append(" WHERE MUPY.UnitPriceMonth = @UnitPriceMonth");
            sql.Append(" AND MUPY.UnitPriceYear = @UnitPriceYear");
            sql.Append(" AND MUPY.UnitPriceDistrictCode = @UnitPriceDistrictCode");

            var args = new
            { 
                @UnitPriceDistrictCode = unitPriceDistrictCode,
                @UnitPriceYear = unitPriceYear,
                @UnitPriceMonth = unitPriceMonth
            };

            // The single result column is aliased UnitPriceRevision so that it fills that property
            // of an otherwise empty entity; the other properties keep their defaults.
            var dboModels = Connection.Query<UnitPriceYearsDBEntity>(sql.ToString(), args).ToList();

            // Any result other than exactly one row falls back to 0, the same value as the
            // no-match case.
            if (dboModels.Count != 1) return 0;
            return dboModels[0].UnitPriceRevision;

        }

        /// <summary>
        /// 建単価年クラスを追加する
        /// </summary>
        /// <param name="entity">建単価年DBエンティティ</param>
        /// <returns>実行結果</returns>
        public int Insert(UnitPriceYearsDBEntity entity)
        {
            // There is no column list, so the eight values must follow the table's column order
            // exactly. A schema change to M_UnitPriceYears breaks this insert or misplaces values.
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_UnitPriceYears");
            sql.Append(" VALUES(");
            sql.Append(" @UnitPriceDistrictCode,");
            sql.Append(" @UnitPriceYear,");
            sql.Append(" @UnitPriceMonth,");
            sql.Append(" @UnitPriceRevision,");
            sql.Append(" @IsDownloadTarget,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // UpdateUserCode and UpdateTimestamp are stored exactly as the caller set them on the
            // entity; nothing here fills them in.
            var args = new
            {
                @UnitPriceDistrictCode = entity.UnitPriceDistrictCode,
                @UnitPriceYear = entity.UnitPriceYear,
                @UnitPriceMonth = entity.UnitPriceMonth,
                @UnitPriceRevision = entity.UnitPriceRevision,
                @IsDownloadTarget = entity.IsDownloadTarget,
                @Enabled = entity.Enabled,
                @UpdateUserCode = entity.UpdateUserCode,
                @UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(sql.ToString(), args);

        }

        /// <summary>
        /// 建単価年クラスを削除する
        /// </summary>
        /// <param name="unitPriceDistrictCode">建単価地区コード</param>
        /// <param name="unitPriceYear">建単価年</param>
        /// <param name="unitPriceMonth">建単価月</param>
        /// <param name="unitPriceRevision">建単価改定回数</param>
        public int Delete(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision)
        {
            // The full four-part key is matched, so at most the rows of one revision are removed;
            // other revisions of the same district, year and month stay.
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM M_UnitPriceYears");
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

            return Connection.Execute(sql.ToString(), args);
        }

        /// <summary>
        /// 建単価年クラスのDLSTを変更する
        /// </summary>
        /// <param name="unitPriceDistrictCode">建単価地区コード</param>
        /// <param name="unitPriceYear">建単価年</param>
        /// <param name="unitPriceMonth">建単価月</param>
        /// <param name="unitPriceRevision">建単価改定回数</param>
        /// <param name="isDownloadTarget">DLST</param>
        public int ChangeIsDownloadTargetStatus(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision, bool isDownloadTarget)
        {
            // Only IsDownloadTarget is set. UpdateUserCode and UpdateTimestamp keep their previous
            // values after this call.
            StringBuilder sql = new StringBuilder();
            sql.Append("UPDATE M_UnitPriceYears");
            sql.Append(" SET IsDownloadTarget = @IsDownloadTarget");
            sql.Append(" WHERE UnitPriceRevision = @UnitPriceRevision");
            sql.Append(" AND UnitPriceMonth = @UnitPriceMonth");
            sql.Append(" AND UnitPriceYear = @UnitPriceYear");
            sql.Append(" AND UnitPriceDistrictCode = @UnitPriceDistrictCode");

            var args = new
            {
                @UnitPriceDistrictCode = unitPriceDistrictCode,
                @UnitPriceYear = unitPriceYear,
                @UnitPriceMonth = unitPriceMonth,
                @UnitPriceRevision = unitPriceRevision,
                @IsDownloadTarget = isDownloadTarget
            };

            // Returns the row count the driver reports; 0 means the four-part key matched no row.
            return Connection.Execute(sql.ToString(), args);

        }

    }
}
