/*
 * Keeps the M_Versions table, which pairs a file name with a version, an enabled flag and the last
 * updater and timestamp. FileName acts as the row key: Select returns all rows sorted by it and
 * Update locates rows by it. Insert adds a row and Delete empties the whole table. Each statement
 * runs through Dapper on the base class's Connection.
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
    public sealed class VersionDao : BaseDao
    {
        public VersionDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// データベースからリソースバージョンを取得する。
        /// </summary>
        public List<VersionDBEntity> Select()
        {
            // Sorting by FileName gives callers a stable, name-ordered list; ToList materialises
            // it so it can be indexed and enumerated repeatedly.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" FileName,");
            sql.Append(" Version,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_Versions");
            sql.Append(" ORDER BY FileName");

            return Connection.Query<VersionDBEntity>(sql.ToString()).ToList();

        }

        /// <summary>
        /// 取得したリソースバージョンのDBを登録する
        /// </summary>
        /// <param name="entity">Versionクラス</param>
        /// <returns>SQL実行結果</returns>
        public int Insert(VersionDBEntity entity)
        {

            // With no column list, the five values must match the number and order of M_Versions
            // columns exactly.
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_Versions");
            sql.Append(" VALUES");
            sql.Append("(@FileName,");
            sql.Append(" @Version,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            var args = new
            {
                @FileName = entity.FileName,
                @Version = entity.Version,
                @Enabled = entity.Enabled,
                @UpdateUserCode = entity.UpdateUserCode,
                @UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(sql.ToString(), args);

        }

        /// <summary>
        /// リソースバージョンのDBを更新する
        /// </summary>
        /// <param name="entity">Versionクラス</param>
        /// <returns>SQL実行結果</returns>
        public int Update(VersionDBEntity entity)
        {
            // FileName is both set and matched, and both use the same parameter, so Update cannot
            // rename a file. An entity whose FileName is not stored updates nothing and returns 0.
            StringBuilder sql = new StringBuilder();
            sql.Append("UPDATE M_Versions");
            sql.Append(" SET FileName = @FileName,");
            sql.Append(" Version = @Version,");
            sql.Append(" Enabled = @Enabled,");
            sql.Append(" UpdateUserCode = @UpdateUserCode,");
            sql.Append(" UpdateTimestamp = @UpdateTimestamp");
            sql.Append(" WHERE FileName = @FileName");

            var args = new
            {
                @FileName = entity.FileName,
                @Version = entity.Version,
                @Enabled = entity.Enabled,
                @UpdateUserCode = entity.UpdateUserCode,
                @UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(sql.ToString(), args);

        }

        /// <summary>
        /// DBを削除する
        /// </summary>
        /// <returns>SQL実行結果</returns>
        public int Delete()
        {

            // There is no WHERE clause, so every row of M_Versions is removed; the return value is
            // the number of rows that were there.
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM M_Versions");

            return Connection.Execute(sql.ToString());
        }
    }
}
