/*
 * Keeps the M_YardstickOrdererCategories list of code, name and display order current. It updates
 * the row whose code matches the entity, and inserts the entity when no row matches. Upsert calls
 * Update first and calls Insert only when Update changed nothing. Both statements run
 * synchronously on the inherited Connection with the Transaction from the second constructor, if
 * one was given.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System.Data.SQLite;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 物差情報-発注者分類情報DAO
    /// </summary>
    public sealed class YardstickOrdererCategoryDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ（コネクション生成）
        /// </summary>
        /// <param name="connection">データベース接続</param>
        public YardstickOrdererCategoryDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        ///  コンストラクタ(コネクションとトランザクション取得)
        /// </summary>
        /// <param name="connection">データベース接続</param>
        /// <param name="transaction">データベースのトランザクション</param>
        public YardstickOrdererCategoryDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 物差情報-発注者分類情報を登録OR更新を行います
        /// </summary>
        /// <param name="entity">物差情報-発注者分類情報</param>
        public void Upsert(YardstickOrdererCategoryDBEntity entity)
        {
            // Update returns the number of rows changed, and 0 means no row has this code yet. For
            // example, if the code exists the result is 1 and the insert is skipped; if it is
            // absent the result is 0 and a new row is inserted. Insert's own count is discarded.
            if (Update(entity) == 0)
            {
                Insert(entity);
            }
        }

        /// <summary>
        /// 物差情報-発注者分類情報を登録します
        /// </summary>
        /// <param name="entity">物差情報-発注者分類情報</param>
        /// <returns>作業件数</returns>
        public int Insert(YardstickOrdererCategoryDBEntity entity)
        {
            StringBuilder query = new StringBuilder();
            query.Append($"INSERT INTO M_YardstickOrdererCategories");
            query.Append($" VALUES");
            query.Append($" (@YardstickOrdererCategoryCode,");
            query.Append($" @YardstickOrdererCategoryName,");
            query.Append($" @DisplayOrder)");

            // Dapper binds the three placeholders from the entity properties of the same names.
            // Because no column list is given, the values must follow the table's column order.
            return Connection.Execute(query.ToString(), entity, Transaction);
        }

        /// <summary>
        /// 物差情報-発注者分類情報を更新を行います
        /// </summary>
        /// <param name="entity">物差情報-発注者分類情報</param>
        /// <returns>作業件数</returns>
        public int Update(YardstickOrdererCategoryDBEntity entity)
        {
            StringBuilder query = new StringBuilder();
            query.Append($"UPDATE M_YardstickOrdererCategories");
            // The key column is set to the value it is matched on, so this SET never moves a row
            // to another code.
            query.Append($" SET YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode,");
            query.Append($" YardstickOrdererCategoryName = @YardstickOrdererCategoryName,");
            query.Append($" DisplayOrder = @DisplayOrder");
            // The WHERE clause matches every row with this code, so if several rows shared it, all
            // would be updated and Upsert would skip the insert.
            query.Append($" WHERE YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");

            return Connection.Execute(query.ToString(), entity, Transaction);
        }
    }
}
