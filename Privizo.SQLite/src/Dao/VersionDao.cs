/*
 * Looks up and stores the version recorded for a file name in M_Versions. Select returns one
 * record or null. Upsert tries Update first and calls Insert only when no row for that file name
 * exists; both are public, so callers can also call them directly.
 */
using Dapper;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// バージョン管理テーブルDao
    /// </summary>
    public sealed class VersionDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        public VersionDao(SQLiteConnection connection)
            : base(connection)
        {

        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public VersionDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {

        }

        /// <summary>
        /// SELECT
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>取得結果 or Null</returns>
        public VersionDBEntity Select(string fileName)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" FileName,");
            sql.Append(" Version");
            sql.Append(" FROM M_Versions");
            sql.Append(" WHERE FileName = @FileName");

            var param = new { FileName = fileName };
            var result = Connection.Query<VersionDBEntity>(sql.ToString(), param);

            // Only exactly one matching row counts: none or more than one both yield null, so
            // callers must treat null as no usable version.
            return result.Count() == 1 ? result.FirstOrDefault() : null;
        }

        /// <summary>
        /// UPDATE or INSERT
        /// </summary>
        /// <param name="entity">登録対象データ</param>
        public void Upsert(VersionDBEntity entity)
        {
            // Update matches on FileName only, so zero changed rows means the file has no record
            // yet.
            if (Update(entity) == 0)
            {
                Insert(entity);
            }
        }

        /// <summary>
        /// INSERT
        /// </summary>
        /// <param name="entity">登録対象データ</param>
        public int Insert(VersionDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_Versions");
            // Positional VALUES, so the table's columns must be FileName then Version.
            sql.Append(" VALUES");
            sql.Append(" (@FileName,");
            sql.Append(" @Version)");

            return Connection.Execute(sql.ToString(), entity, Transaction);
        }

        /// <summary>
        /// UPDATE
        /// </summary>
        /// <param name="entity">更新対象データ</param>
        public int Update(VersionDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("UPDATE M_Versions");
            sql.Append(" SET");
            sql.Append(" Version = @Version");
            // Only Version changes; the file name is the key and is never rewritten here.
            sql.Append(" WHERE FileName = @FileName");

            // Returns the number of rows changed, which Upsert reads.
            return Connection.Execute(sql.ToString(), entity, Transaction);
        }
    }
}
