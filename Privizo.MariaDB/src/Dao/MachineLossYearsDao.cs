/*
 * Lists, numbers, inserts and removes the year/month/revision rows of M_MachineLossYears. Select
 * returns enabled rows, newest period first and highest revision first. SelectMaxRevision yields
 * the next free revision for a year and month, which a caller can place in the entity given to
 * Insert. Delete removes one exact year, month and revision. Unlike the other machine-loss tables,
 * this one has no category code, so each row stands for a whole period revision.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 機械損失年度Dao
    /// </summary>
    public class MachineLossYearsDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続オブジェクト</param>
        public MachineLossYearsDao(MySqlConnection connection) : base(connection)
        {
        }

        #endregion

        #region パブリック属性

        #region INTERNAL属性

        /// <summary>
        /// SELECT機械損失年度
        /// </summary>
        /// <returns>機械損失年度情報Entityリスト</returns>
        public List<MachineLossYearsDBEntity> Select()
        {
            // Columns are aliased to MachineLossYearsDBEntity property names so that Dapper maps
            // them by name.
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MMLY.MachineLossYear AS MachineLossYear,");
            sb.Append(" MMLY.MachineLossMonth AS MachineLossMonth,");
            sb.Append(" MMLY.MachineLossRevision AS MachineLossRevision,");
            sb.Append(" MMLY.Enabled AS Enabled,");
            sb.Append(" MMLY.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MMLY.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_MachineLossYears MMLY");
            sb.Append(" WHERE MMLY.Enabled = True");
            // Year and month are joined into one string and sorted as text, so "2023" with "04"
            // becomes "202304" and sorts above "202303". The order is chronological when all
            // months have the same width. Revision DESC then puts revision 2 ahead of 1 and 0
            // within a period.
            sb.Append(" ORDER BY CONCAT(MMLY.MachineLossYear, MMLY.MachineLossMonth) DESC, MMLY.MachineLossRevision DESC");

            // This query has no parameters and returns every enabled row as a List.
            return this.Connection.Query<MachineLossYearsDBEntity>(sb.ToString()).ToList();
        }


        /// <summary>
        /// SELECT機械損失年度(最大改訂番号＋１)
        /// </summary>
        /// <param name="machineLossYear">機械損失集計年</param>
        /// <param name="machineLossMonth">機械損失集計月</param>
        /// <returns>最大改訂番号＋１(該当なし：0)</returns>
        public short SelectMaxRevision(string machineLossYear, string machineLossMonth)
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            // This aggregate has no GROUP BY, so it gives one row. With no matching rows the
            // column is NULL and the result is 0. With revisions 0 and 1 present, MAX is 1 and the
            // result is 2. Disabled rows count too, because there is no Enabled condition.
            sb.Append(" IF(MMLY.MachineLossRevision IS NULL, 0, MAX(MMLY.MachineLossRevision) + 1) AS MachineLossRevision");
            sb.Append(" FROM M_MachineLossYears MMLY");
            sb.Append(" WHERE MMLY.MachineLossMonth = @MachineLossMonth");
            sb.Append(" AND MMLY.MachineLossYear = @MachineLossYear");

            var parameters = new
                             {
                                 MachineLossYear = machineLossYear,
                                 MachineLossMonth = machineLossMonth,
                             };
            // The single result column is mapped onto the MachineLossRevision property of an
            // otherwise empty entity.
            var machineLossYearsDBEntities = this.Connection.Query<MachineLossYearsDBEntity>(sb.ToString(), parameters).ToList();
            // Any row count other than one is answered with 0, the same value used for a period
            // that has no revisions.
            if (machineLossYearsDBEntities.Count != 1)
            {
                return 0;
            }

            // The value comes from the entity's short MachineLossRevision property.
            return machineLossYearsDBEntities[0].MachineLossRevision;
        }
        #endregion

        #region EXTERNAL属性

        /// <summary>
        /// INSERT機械損失年度情報
        /// </summary>
        /// <param name="entity">機械損失年度情報Entity</param>
        /// <returns>影響を受けた行数(0以上：正常, -1：エラー)</returns>
        public int Insert(MachineLossYearsDBEntity entity)
        {
            // The INSERT has no column list, so the six placeholders fill the columns of
            // M_MachineLossYears by position and must follow the table's column order.
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_MachineLossYears");
            sb.Append(" VALUES(");
            sb.Append(" @MachineLossYear,");
            sb.Append(" @MachineLossMonth,");
            sb.Append(" @MachineLossRevision,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");
            // Each member copies the entity property of the same name and is bound to the matching
            // placeholder.
            var parameters = new
                             {
                                MachineLossYear = entity.MachineLossYear,
                                MachineLossMonth = entity.MachineLossMonth,
                                MachineLossRevision = entity.MachineLossRevision,
                                Enabled = entity.Enabled,
                                UpdateUserCode = entity.UpdateUserCode,
                                UpdateTimestamp = entity.UpdateTimestamp,
                             };

            return this.Connection.Execute(sb.ToString(), parameters);
        }
        #endregion

        #region DELETE機械損失年度

        /// <summary>
        /// DELETE機械損失年度情報
        /// </summary>
        /// <param name="machineLossYear">機械損失集計年</param>
        /// <param name="machineLossMonth">機械損失集計月</param>
        /// <param name="machineLossRevision">機械損失改訂番号</param>
        /// <returns>影響を受けた行数(0以上：正常, -1：エラー)</returns>
        public int Delete(string machineLossYear, string machineLossMonth, short machineLossRevision)
        {
            var sb = new StringBuilder();
            // All three key parts are in the condition, so only one revision of a period is
            // removed. Other revisions of the same year and month stay. Enabled is not checked.
            sb.Append("DELETE FROM M_MachineLossYears");
            sb.Append(" WHERE MachineLossRevision = @MachineLossRevision");
            sb.Append(" AND MachineLossMonth = @MachineLossMonth");
            sb.Append(" AND MachineLossYear = @MachineLossYear");

            var parameters = new
            {
                MachineLossYear = machineLossYear,
                MachineLossMonth = machineLossMonth,
                MachineLossRevision = machineLossRevision,
            };
            return this.Connection.Execute(sb.ToString(), parameters);
        }
        #endregion

        #endregion
    }
}
