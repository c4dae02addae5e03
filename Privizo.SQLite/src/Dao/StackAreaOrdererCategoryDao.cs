/*
 * Keeps the orderer category table for aggregation areas up to date, one row per
 * StackAreaOrdererCategoryCode with a name and a display order. Upsert tries Update first and only
 * inserts when no row has the code. Both statements run synchronously through Dapper's Execute
 * with the inherited Transaction.
 */
using System.Data.SQLite;
using System.Text;
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    ///     集計区分の発注者区分マスタデータアクセスオブジェクト
    /// </summary>
    public sealed class StackAreaOrdererCategoryDao : BaseDao
    {
        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public StackAreaOrdererCategoryDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public StackAreaOrdererCategoryDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(
            connection, transaction)
        {
        }

        /// <summary>
        ///     更新および登録
        /// </summary>
        /// <param name="entity">エンティティ</param>
        public void Upsert(StackAreaOrdererCategoryDBEntity entity)
        {
            // Zero affected rows is the only signal of a missing code. When the code exists, the
            // update already applied the new name and DisplayOrder, and no insert follows.
            if (Update(entity) == 0)
            {
                Insert(entity);
            }
        }

        /// <summary>
        ///     登録
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>SQLから返却された値</returns>
        public int Insert(StackAreaOrdererCategoryDBEntity entity)
        {
            var builder = new StringBuilder();
            builder.Append("INSERT INTO M_StackAreaOrdererCategories");
            // Without a column list the values fill columns in table order, so the table must hold
            // exactly code, name and display order in that sequence.
            builder.Append(" VALUES");
            builder.Append(" (");
            builder.Append(" @StackAreaOrdererCategoryCode,");
            builder.Append(" @StackAreaOrdererCategoryName,");
            builder.Append(" @DisplayOrder");
            builder.Append(" )");

            return Connection.Execute(builder.ToString(), entity, Transaction);
        }

        /// <summary>
        ///     更新
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>SQLから返却された値</returns>
        public int Update(StackAreaOrdererCategoryDBEntity entity)
        {
            var builder = new StringBuilder();
            builder.Append("UPDATE M_StackAreaOrdererCategories");
            builder.Append(" SET");
            // The code is set to the same value the WHERE clause matches, so it never changes.
            // Only the name and DisplayOrder actually move.
            builder.Append(" StackAreaOrdererCategoryCode = @StackAreaOrdererCategoryCode,");
            builder.Append(" StackAreaOrdererCategoryName = @StackAreaOrdererCategoryName,");
            builder.Append(" DisplayOrder = @DisplayOrder");
            builder.Append(" WHERE StackAreaOrdererCategoryCode = @StackAreaOrdererCategoryCode");

            // Upsert uses the affected-row count returned here to decide whether an insert is
            // needed.
            return Connection.Execute(builder.ToString(), entity, Transaction);
        }
    }
}
