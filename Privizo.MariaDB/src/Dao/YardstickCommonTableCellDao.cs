/*
 * Reads, adds and removes rows of M_YardstickCommonTableCells, each holding one cell of a common
 * table under a yardstick year, month, revision, orderer category code and standard category code.
 * A cell is described by its table code, cell, type and value, plus an enabled flag and the last
 * updater and timestamp. Select returns the cells of every common table under the five-part key.
 * Delete also takes a common table code and so removes one table's cells at a time. Statements run
 * through Dapper on the base class's Connection with named parameters.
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
    public class YardstickCommonTableCellDao : BaseDao
    {
        public YardstickCommonTableCellDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 基準目盛毎の共通テーブルのセルを取得する
        /// </summary>
        /// <param name="yardstickYear">基準目盛年</param>
        /// <param name="yardstickMonth">基準目盛月</param>
        /// <param name="yardstickRevision">基準目盛改定回数</param>
        /// <param name="yardstickOrdererCategoryCode">基準目盛発注者コード</param>
        /// <param name="yardstickStandardCategoryCode">基準目盛工種等コード</param>
        /// <returns>基準目盛毎の共通テーブルのセルクラスリスト</returns>
        public List<YardstickCommonTableCellDBEntity> Select(
            string yardstickYear,
            string yardstickMonth,
            short yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode)
        {
            // The five yardstick values form the filter; CommonTableCode is not constrained, so
            // cells of all common tables under that key come back together, in no set order.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" YardstickYear,");
            sql.Append(" YardstickMonth,");
            sql.Append(" YardstickRevision,");
            sql.Append(" YardstickOrdererCategoryCode,");
            sql.Append(" YardstickStandardCategoryCode,");
            sql.Append(" CommonTableCode,");
            sql.Append(" CommonTableCell,");
            sql.Append(" CommonTableCellType,");
            sql.Append(" CommonTableCellValue,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_YardstickCommonTableCells");
            sql.Append(" WHERE YardstickYear = @YardstickYear");
            sql.Append(" AND YardstickMonth = @YardstickMonth");
            sql.Append(" AND YardstickRevision = @YardstickRevision");
            sql.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");

            var args = new
            {
                @YardstickYear = yardstickYear,
                @YardstickMonth = yardstickMonth,
                @YardstickRevision = yardstickRevision,
                @YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                @YardstickStandardCategoryCode = yardstickStandardCategoryCode
            };


            // Returns an empty list, not null, when nothing matches; ToList gives callers an
            // indexable, fully read collection.
            return Connection.Query<YardstickCommonTableCellDBEntity>(sql.ToString(), args).ToList();

        }

        /// <summary>
        /// 基準目盛毎の共通テーブルのセルを登録する
        /// </summary>
        public int Insert(YardstickCommonTableCellDBEntity entity)
        {
            // No column list is given, so the twelve values must match the table's column count
            // and order exactly.
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickCommonTableCells");
            sql.Append(" VALUES ");
            sql.Append("(@YardstickYear,");
            sql.Append(" @YardstickMonth,");
            sql.Append(" @YardstickRevision,");
            sql.Append(" @YardstickOrdererCategoryCode,");
            sql.Append(" @YardstickStandardCategoryCode,");
            sql.Append(" @CommonTableCode,");
            sql.Append(" @CommonTableCell,");
            sql.Append(" @CommonTableCellType,");
            sql.Append(" @CommonTableCellValue,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // Every field is passed through unchanged, including UpdateUserCode and
            // UpdateTimestamp, which the caller must set.
            var args = new
            {
                @YardstickYear = entity.YardstickYear,
                @YardstickMonth = entity.YardstickMonth,
                @YardstickRevision = entity.YardstickRevision,
                @YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                @YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                @CommonTableCode = entity.CommonTableCode,
                @CommonTableCell = entity.CommonTableCell,
                @CommonTableCellType = entity.CommonTableCellType,
                @CommonTableCellValue = entity.CommonTableCellValue,
                @Enabled = entity.Enabled,
                @UpdateUserCode = entity.UpdateUserCode,
                @UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(sql.ToString(), args);

        }

        /// <summary>
        /// 基準目盛毎の共通テーブルのセルを削除する
        /// </summary>
        public int Delete(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode, string commonTableCode)
        {
            // Delete adds CommonTableCode to the five-part key used by Select. For example,
            // clearing everything that one Select returned takes one Delete per distinct
            // CommonTableCode in that result.
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM M_YardstickCommonTableCells");
            sql.Append(" WHERE YardstickYear = @YardstickYear");
            sql.Append(" AND YardstickMonth = @YardstickMonth");
            sql.Append(" AND YardstickRevision = @YardstickRevision");
            sql.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sql.Append(" AND CommonTableCode = @CommonTableCode");

            var args = new
            {
                @YardstickYear = yardstickYear,
                @YardstickMonth = yardstickMonth,
                @YardstickRevision = yardstickRevision,
                @YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                @YardstickStandardCategoryCode = yardstickStandardCategoryCode,
                @CommonTableCode = commonTableCode
            };

            // Returns how many cells were removed; 0 means no cell matched all six values.
            return Connection.Execute(sql.ToString(), args);

        }

    }
}
