/*
 * Reads, adds and removes rows of M_MachineLossCategories for one year, month and revision. Select
 * returns only enabled rows sorted by DisplayOrder. Insert appends a category at the next display
 * position, computed in SQL, and Delete clears the whole period. Unlike the load classes, this
 * class is built with a connection only, and its statements pass no transaction argument.
 */
using Privizo.MariaDB;
using Privizo.MariaDB.Dao.Bases;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Transactions;
using Dapper;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 機械稼働区分 マスタクラスのデータアクセスレイヤークラスです。
    /// </summary>
    public class MachineLossCategoryDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">MariaDBコネクション</param>
        public MachineLossCategoryDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// SELECT
        /// </summary>
        /// <returns>機械稼働区分 マスタクラスのリスト</returns>
        public List<MachineLossCategoryDBEntity> Select(string machineLossYear, string machineLossMonth, Int16 machineLossRevision)
        {
            //変数宣言
            List<MachineLossCategoryDBEntity> entities = null;       //戻り値

            //SQL作成
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" MBUPC.MachineLossYear AS MachineLossYear,");
            builder.Append(" MBUPC.MachineLossMonth AS MachineLossMonth,");
            builder.Append(" MBUPC.MachineLossRevision AS MachineLossRevision,");
            builder.Append(" MBUPC.MachineLossCategoryCode AS MachineLossCategoryCode,");
            builder.Append(" MBUPC.MachineLossCategoryName AS MachineLossCategoryName,");
            builder.Append(" MBUPC.DisplayOrder AS DisplayOrder,");
            builder.Append(" MBUPC.Enabled AS Enabled,");
            builder.Append(" MBUPC.UpdateUserCode AS UpdateUserCode,");
            builder.Append(" MBUPC.UpdateTimestamp AS UpdateTimestamp");
            builder.Append(" FROM M_MachineLossCategories MBUPC");
            // Disabled rows are left out here, though Insert's display-order calculation and
            // Delete still include them.
            builder.Append(" WHERE MBUPC.Enabled = True");
            builder.Append(" AND MBUPC.MachineLossRevision = @MachineLossRevision");
            builder.Append(" AND MBUPC.MachineLossMonth = @MachineLossMonth");
            builder.Append(" AND MBUPC.MachineLossYear = @MachineLossYear");
            builder.Append(" ORDER BY MBUPC.DisplayOrder");

            //パラメータ作成
            var parameters = new {
                  MachineLossYear = machineLossYear
                 ,MachineLossMonth = machineLossMonth
                 ,MachineLossRevision = machineLossRevision
            };

            //処理実行
            entities = this.Connection.Query<MachineLossCategoryDBEntity>(builder.ToString(), parameters, buffered: true).ToList<MachineLossCategoryDBEntity>();

            // buffered: true reads all rows before returning, and ToList gives an empty list
            // rather than null when nothing matches.
            return entities;
        }

        /// <summary>
        ///  INSERT
        /// </summary>
        /// <returns>挿入結果</returns>
        public int Insert(MachineLossCategoryDBEntity entity)
        {
            //SQL作成
            var builder = new StringBuilder();
            builder.Append("INSERT INTO M_MachineLossCategories");
            // VALUES with no column list is positional, so these values and the subquery must
            // follow the table's column order.
            builder.Append(" VALUES(");
            builder.Append(" @MachineLossYear,");
            builder.Append(" @MachineLossMonth,");
            builder.Append(" @MachineLossRevision,");
            builder.Append(" @MachineLossCategoryCode,");
            builder.Append(" @MachineLossCategoryName,");
            builder.Append(" (SELECT");
            // DisplayOrder is one past the highest already used in the same year, month and
            // revision, disabled rows included. MAX over no rows is NULL, so COALESCE gives 1;
            // existing orders 1, 2 and 5 give 6.
            builder.Append(" COALESCE(MAX(MBUPC.DisplayOrder) + 1, 1) AS DisplayOrder");
            builder.Append(" FROM M_MachineLossCategories MBUPC");
            builder.Append(" WHERE MBUPC.MachineLossRevision = @MachineLossRevision");
            builder.Append(" AND MBUPC.MachineLossMonth = @MachineLossMonth");
            builder.Append(" AND MBUPC.MachineLossYear = @MachineLossYear),");
            builder.Append(" @Enabled,");
            builder.Append(" @UpdateUserCode,");
            builder.Append(" @UpdateTimestamp)");

            //パラメータ作成
            var parameters = new {
                 MachineLossYear = entity.MachineLossYear
                ,MachineLossMonth = entity.MachineLossMonth
                ,MachineLossRevision = entity.MachineLossRevision
                ,MachineLossCategoryCode = entity.MachineLossCategoryCode
                ,MachineLossCategoryName = entity.MachineLossCategoryName
                ,Enabled = entity.Enabled
                ,UpdateUserCode = entity.UpdateUserCode
                ,UpdateTimestamp = entity.UpdateTimestamp
            };

            //処理実行
            return Connection.Execute(builder.ToString(), parameters);
        }

        /// <summary>
        ///  DELETE
        /// </summary>
        /// <returns>削除結果</returns>
        public int Delete(string machineLossYear, string machineLossMonth, Int16 machineLossRevision)
        {
            //SQL作成
            var builder = new StringBuilder();
            // Removes every category of the period, enabled or not, whatever its code; the
            // returned count is 0 when none match.
            builder.Append("DELETE FROM M_MachineLossCategories");
            builder.Append(" WHERE MachineLossRevision = @MachineLossRevision");
            builder.Append(" AND MachineLossMonth = @MachineLossMonth");
            builder.Append(" AND MachineLossYear = @MachineLossYear");

            //パラメータ作成
            var parameters = new {
                MachineLossYear = machineLossYear,
                MachineLossMonth = machineLossMonth,
                MachineLossRevision = machineLossRevision
            };

            //処理実行
            return Connection.Execute(builder.ToString(), parameters);
        }
    }
}
