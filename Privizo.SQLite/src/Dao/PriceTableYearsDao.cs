/*
 * Writes year, month and revision rows into M_PriceTableYears through the connection and optional
 * transaction from BaseDao. Upsert runs Update and then Insert only if Update affected nothing, so
 * a triple is stored at most once through this path. Insert relies on the table's column order.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System.Data.SQLite;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 予定価格表年月のデータアクセスクラスです。
    /// </summary>
    public sealed class PriceTableYearsDao : BaseDao
    {
        /// <summary>
        /// データアクセスクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">接続</param>
        public PriceTableYearsDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// データアクセスクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">接続</param>
        /// <param name="transaction">トランザクション</param>
        public PriceTableYearsDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 予定価格表年月情報を新規登録または更新を行います。
        /// </summary>
        /// <param name="entity">予定価格表年月情報</param>
        public void Upsert(PriceTableYearsDBEntity entity)
        {
            // 更新件数が0件のときは登録を行う
            if (Update(entity) == 0)
            {
                // Runs only when no row holds this exact year, month and revision.
                Insert(entity);
            }
        }

        /// <summary>
        /// 予定価格表年月情報を登録します。
        /// </summary>
        /// <param name="entity">予定価格表年月情報</param>
        /// <returns>登録件数</returns>
        public int Insert(PriceTableYearsDBEntity entity)
        {
            var query = new StringBuilder();
            query.Append("INSERT INTO M_PriceTableYears");
            // Values map by position, so the table's columns must be year, month, revision in that
            // order.
            query.Append(" VALUES");
            query.Append(" (@PriceTableYear,");
            query.Append(" @PriceTableMonth,");
            query.Append(" @PriceTableRevision)");

            return Connection.Execute(query.ToString(), entity, Transaction);
        }

        /// <summary>
        /// 予定価格表年月情報を更新します。
        /// </summary>
        /// <param name="entity">予定価格表年月情報</param>
        /// <returns>更新件数</returns>
        public int Update(PriceTableYearsDBEntity entity)
        {
            var query = new StringBuilder();
            query.Append("UPDATE M_PriceTableYears");
            query.Append(" SET PriceTableYear = @PriceTableYear,");
            query.Append(" PriceTableMonth = @PriceTableMonth,");
            query.Append(" PriceTableRevision = @PriceTableRevision");
            // Every SET column is also in the WHERE clause, so a matched row keeps its values; the
            // affected count only tells Upsert whether this triple is already stored, for example
            // 1 for a stored year, month and revision and 0 for a new one.
            query.Append(" WHERE PriceTableYear = @PriceTableYear");
            query.Append(" AND PriceTableMonth = @PriceTableMonth");
            query.Append(" AND PriceTableRevision = @PriceTableRevision");

            return Connection.Execute(query.ToString(), entity, Transaction);
        }
    }
}
