/*
 * Records a year, month and revision triple in M_YardstickYears. Upsert runs Update first and
 * inserts only when no row was affected. Insert and Update both execute on BaseDao's connection
 * with its Transaction. When a transaction was supplied, both statements of an upsert run inside
 * it.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System.Text;
using Privizo.Types;
using System.Linq;
using System.Data.SQLite;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 基準書年度のデータアクセス。
    /// </summary>
    public sealed class YardstickYearsDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        public YardstickYearsDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        /// <param name="transaction">SQLiteトランザクションオブジェクト。</param>
        public YardstickYearsDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// UPSERT。
        /// </summary>
        /// <param name="entity">値。</param>
        public void Upsert(YardstickYearsDBEntity entity)
        {
            // Update's affected count decides the path. One or more rows means the triple already
            // exists and nothing is inserted. Zero means it is absent, and Insert adds it. Running
            // Insert first would add the triple again even when it exists.
            if (this.Update(entity) == 0)
            {
                this.Insert(entity);
            }
        }

        /// <summary>
        /// 登録を行う。
        /// </summary>
        /// <param name="entity">値。</param>
        /// <returns>処理数。</returns>
        public int Insert(YardstickYearsDBEntity entity)
        {
            var query = new StringBuilder();
            query.Append("INSERT INTO M_YardstickYears");
            // VALUES without a column list fills year, month and revision by position, bound from
            // the entity's properties of the same names.
            query.Append(" VALUES");
            query.Append(" (@YardstickYear,");
            query.Append(" @YardstickMonth,");
            query.Append(" @YardstickRevision)");

            // Transaction is passed by name and is null for a DAO built with only a connection.
            // The return value is the affected row count.
            return Connection.Execute(query.ToString(), entity, transaction: Transaction);
        }

        /// <summary>
        /// 更新を行う。
        /// </summary>
        /// <param name="entity">値。</param>
        /// <returns>処理数。</returns>
        public int Update(YardstickYearsDBEntity entity)
        {
            var query = new StringBuilder();
            query.Append("UPDATE M_YardstickYears");
            // SET writes the same three values that the WHERE clause matches on, so no data
            // changes. The affected count only reports how many rows hold that exact triple.
            query.Append(" SET YardstickYear = @YardstickYear,");
            query.Append(" YardstickMonth = @YardstickMonth,");
            query.Append(" YardstickRevision = @YardstickRevision");
            query.Append(" WHERE YardstickYear = @YardstickYear");
            query.Append(" AND YardstickMonth = @YardstickMonth");
            query.Append(" AND YardstickRevision = @YardstickRevision");

            return Connection.Execute(query.ToString(), entity, transaction: Transaction);
        }
    }
}
