/*
 * Maintains the aggregation area target period table, whose rows are year, month and revision.
 * Upsert runs Update and inserts only when Update touched nothing. Both statements run
 * synchronously through Dapper with the inherited Transaction.
 */
using System.Data.SQLite;
using System.Text;
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    ///     集計区分対象年期マスタデータアクセスオブジェクト
    /// </summary>
    public sealed class StackAreaYearsDao : BaseDao
    {
        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public StackAreaYearsDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public StackAreaYearsDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection,
            transaction)
        {
        }

        /// <summary>
        ///     更新および登録
        /// </summary>
        /// <param name="entity">エンティティ</param>
        public void Upsert(StackAreaYearsDBEntity entity)
        {
            // Update matches only the exact year, month and revision given. A new revision of an
            // existing year and month therefore reaches Insert and is stored as a separate row; it
            // does not overwrite the old one.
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
        public int Insert(StackAreaYearsDBEntity entity)
        {
            var builder = new StringBuilder();
            builder.Append("INSERT INTO M_StackAreaYears");
            // This relies on the table's column order being year, month, revision, because no
            // column names are listed.
            builder.Append(" VALUES");
            builder.Append(" (");
            builder.Append(" @StackAreaYear,");
            builder.Append(" @StackAreaMonth,");
            builder.Append(" @StackAreaRevision");
            builder.Append(" )");

            return Connection.Execute(builder.ToString(), entity, Transaction);
        }

        /// <summary>
        ///     更新
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>SQLから返却された値</returns>
        public int Update(StackAreaYearsDBEntity entity)
        {
            var builder = new StringBuilder();
            builder.Append("UPDATE M_StackAreaYears");
            // Every assigned column is also a WHERE condition, so a matched row ends up holding
            // the values it already had.
            builder.Append(" SET");
            builder.Append(" StackAreaYear = @StackAreaYear,");
            builder.Append(" StackAreaMonth = @StackAreaMonth,");
            builder.Append(" StackAreaRevision = @StackAreaRevision");
            builder.Append(" WHERE StackAreaYear = @StackAreaYear");
            builder.Append(" AND StackAreaMonth = @StackAreaMonth");
            builder.Append(" AND StackAreaRevision = @StackAreaRevision");

            // The result counts rows already holding the triple: zero leads Upsert to insert, and
            // any other count skips the insert.
            return Connection.Execute(builder.ToString(), entity, Transaction);
        }
    }
}
