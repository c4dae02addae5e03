/*
 * Reads and writes rows of M_PriceTableStandardCategories, keyed by a standard category code. One
 * Select overload returns every row and the other looks up a single code, giving null unless
 * exactly one row matches. Upsert tries Update first and falls back to Insert only when no row was
 * affected, with both writes going through the transaction held by BaseDao. Insert fills the table
 * by column position, not by name.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 予定価格表標準区分のデータアクセスクラスです。
    /// </summary>
    public sealed class PriceTableStandardCategoryDao : BaseDao
    {
        /// <summary>
        /// データアクセスクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">接続</param>
        public PriceTableStandardCategoryDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// データアクセスクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">接続</param>
        /// <param name="transaction">トランザクション</param>
        public PriceTableStandardCategoryDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 予定価格表標準区分の一覧情報を取得します。
        /// </summary>
        /// <returns>予定価格表標準区分コレクション</returns>
        public IEnumerable<PriceTableStandardCategoryDBEntity> Select()
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MPTSC.PriceTableStandardCategoryCode AS PriceTableStandardCategoryCode,");
            query.Append(" MPTSC.PriceTableStandardCategoryName AS PriceTableStandardCategoryName,");
            query.Append(" MPTSC.DisplayOrder AS DisplayOrder");
            // There is no WHERE or ORDER BY, so every row comes back in whatever order SQLite
            // yields; DisplayOrder is returned for callers that need to sort.
            query.Append(" FROM M_PriceTableStandardCategories MPTSC");

            // A null parameter object is passed because the statement has no placeholders.
            return Connection.Query<PriceTableStandardCategoryDBEntity>(query.ToString(), null);
        }

        /// <summary>
        /// 予定価格表標準区分情報を取得します。
        /// </summary>
        /// <param name="priceTableStandardCategoryCode">予定価格表標準区分コード</param>
        /// <returns>予定価格表標準区分</returns>
        public PriceTableStandardCategoryDBEntity Select(string priceTableStandardCategoryCode)
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MPTSC.PriceTableStandardCategoryCode AS PriceTableStandardCategoryCode,");
            query.Append(" MPTSC.PriceTableStandardCategoryName AS PriceTableStandardCategoryName,");
            query.Append(" MPTSC.DisplayOrder AS DisplayOrder");
            query.Append(" FROM M_PriceTableStandardCategories MPTSC");
            query.Append(" WHERE MPTSC.PriceTableStandardCategoryCode = @PriceTableStandardCategoryCode");

            var param = new
            {
                PriceTableStandardCategoryCode = priceTableStandardCategoryCode
            };

            // Dapper buffers the result into a list by default, so counting and then taking the
            // first row walks the same rows once fetched; zero or several matches both give null.
            var result = Connection.Query<PriceTableStandardCategoryDBEntity>(query.ToString(), param);
            if (result.Count() != 1)
            {
                return null;
            }

            return result.FirstOrDefault();
        }

        /// <summary>
        /// 予定価格表標準区分情報を新規登録または更新を行います。
        /// </summary>
        /// <param name="entity">予定価格表標準区分情報</param>
        public void Upsert(PriceTableStandardCategoryDBEntity entity)
        {
            // 更新件数が0件のときは登録を行う
            if (Update(entity) == 0)
            {
                // Runs only when Update matched no row with this code; the insert count is not
                // returned.
                Insert(entity);
            }
        }

        /// <summary>
        /// 予定価格表標準区分情報を登録します。
        /// </summary>
        /// <param name="entity">予定価格表標準区分情報</param>
        /// <returns>登録件数</returns>
        public int Insert(PriceTableStandardCategoryDBEntity entity)
        {
            var query = new StringBuilder();
            // Without a column list the values map by position, so the table must have exactly
            // these three columns in this order: code, name, display order.
            query.Append("INSERT INTO M_PriceTableStandardCategories");
            query.Append(" VALUES");
            query.Append(" (@PriceTableStandardCategoryCode,");
            query.Append(" @PriceTableStandardCategoryName,");
            query.Append(" @DisplayOrder)");

            return Connection.Execute(query.ToString(), entity, Transaction);
        }

        /// <summary>
        /// 予定価格表標準区分情報を更新します。
        /// </summary>
        /// <param name="entity">予定価格表標準区分情報</param>
        /// <returns>更新件数</returns>
        public int Update(PriceTableStandardCategoryDBEntity entity)
        {
            var query = new StringBuilder();
            query.Append("UPDATE M_PriceTableStandardCategories");
            query.Append(" SET PriceTableStandardCategoryCode = @PriceTableStandardCategoryCode,");
            query.Append(" PriceTableStandardCategoryName = @PriceTableStandardCategoryName,");
            query.Append(" DisplayOrder = @DisplayOrder");
            // Because the code is both set and used as the filter, a matched row keeps its code
            // and only its name and display order are replaced; the returned count drives Upsert.
            query.Append(" WHERE PriceTableStandardCategoryCode = @PriceTableStandardCategoryCode");

            return Connection.Execute(query.ToString(), entity, Transaction);
        }
    }
}
