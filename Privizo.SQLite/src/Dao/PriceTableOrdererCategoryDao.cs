/*
 * Reads and writes rows of M_PriceTableOrdererCategories, keyed by a category code, through the
 * connection and optional transaction kept by BaseDao. Select looks one code up and gives null
 * unless exactly one row matches. Upsert runs Update first and calls Insert only when Update
 * reports zero affected rows, so both writes use the transaction passed at construction.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 予定価格表作成区分のデータアクセスクラスです。
    /// </summary>
    public sealed class PriceTableOrdererCategoryDao : BaseDao
    {
        /// <summary>
        /// データアクセスクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">接続</param>
        public PriceTableOrdererCategoryDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// データアクセスクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">接続</param>
        /// <param name="transaction">トランザクション</param>
        public PriceTableOrdererCategoryDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 予定価格表作成区分情報を取得します。
        /// </summary>
        /// <param name="priceTableOrdererCategoryCode">予定価格表作成区分コード</param>
        /// <returns>予定価格表作成区分</returns>
        public PriceTableOrdererCategoryDBEntity Select(string priceTableOrdererCategoryCode)
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MPTOC.PriceTableOrdererCategoryCode AS PriceTableOrdererCategoryCode,");
            query.Append(" MPTOC.PriceTableOrdererCategoryName AS PriceTableOrdererCategoryName,");
            query.Append(" MPTOC.DisplayOrder AS DisplayOrder");
            query.Append(" FROM M_PriceTableOrdererCategories MPTOC");
            query.Append(" WHERE MPTOC.PriceTableOrdererCategoryCode = @PriceTableOrdererCategoryCode");

            // Dapper binds the anonymous object's property to @PriceTableOrdererCategoryCode by
            // name, so the property name must match the parameter exactly.
            var param = new
            {
                PriceTableOrdererCategoryCode = priceTableOrdererCategoryCode
            };

            var result = Connection.Query<PriceTableOrdererCategoryDBEntity>(query.ToString(), param);
            // Dapper's Query buffers the rows into a list by default, so Count() and
            // FirstOrDefault() read the same rows without running the SQL twice; both zero and
            // several matches give null.
            if (result.Count() != 1)
            {
                return null;
            }

            return result.FirstOrDefault();
        }

        /// <summary>
        /// 予定価格表作成区分情報を新規登録または更新を行います。
        /// </summary>
        /// <param name="entity">予定価格表作成区分情報</param>
        public void Upsert(PriceTableOrdererCategoryDBEntity entity)
        {
            // 更新件数が0件のときは登録を行う
            if (Update(entity) == 0)
            {
                // Reached only when Update matched no row with this code; the insert count is
                // dropped.
                Insert(entity);
            }
        }

        /// <summary>
        /// 予定価格表作成区分情報を登録します。
        /// </summary>
        /// <param name="entity">予定価格表作成区分情報</param>
        /// <returns>登録件数</returns>
        public int Insert(PriceTableOrdererCategoryDBEntity entity)
        {
            var query = new StringBuilder();
            // No column list is given, so the three parameters fill the table's columns in their
            // declared order: code, name, display order.
            query.Append("INSERT INTO M_PriceTableOrdererCategories");
            query.Append(" VALUES");
            query.Append(" (@PriceTableOrdererCategoryCode,");
            query.Append(" @PriceTableOrdererCategoryName,");
            query.Append(" @DisplayOrder)");

            return Connection.Execute(query.ToString(), entity, Transaction);
        }

        /// <summary>
        /// 予定価格表作成区分情報を更新します。
        /// </summary>
        /// <param name="entity">予定価格表作成区分情報</param>
        /// <returns>更新件数</returns>
        public int Update(PriceTableOrdererCategoryDBEntity entity)
        {
            var query = new StringBuilder();
            query.Append("UPDATE M_PriceTableOrdererCategories");
            query.Append(" SET PriceTableOrdererCategoryCode = @PriceTableOrdererCategoryCode,");
            query.Append(" PriceTableOrdererCategoryName = @PriceTableOrdererCategoryName,");
            query.Append(" DisplayOrder = @DisplayOrder");
            // The code is both set and used as the filter, so only the name and display order can
            // change; the affected-row count is what Upsert tests for zero.
            query.Append(" WHERE PriceTableOrdererCategoryCode = @PriceTableOrdererCategoryCode");

            return Connection.Execute(query.ToString(), entity, Transaction);
        }
    }
}
