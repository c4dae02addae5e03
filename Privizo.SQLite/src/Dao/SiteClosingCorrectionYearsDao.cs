/*
 * Maintains the site-closing correction target period table, whose rows are made of year, month
 * and revision. Upsert calls Update and falls back to Insert, so a period triple is stored at most
 * once per Upsert call. Both statements run synchronously through Dapper with the inherited
 * Transaction.
 */
#region

using System.Data.SQLite;
using System.Text;
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

#endregion

namespace Privizo.SQLite.Dao
{
    /// <summary>
    ///     現場閉じ是正対象年期マスタデータアクセスオブジェクト
    /// </summary>
    public sealed class SiteClosingCorrectionYearsDao : BaseDao
    {
        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public SiteClosingCorrectionYearsDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public SiteClosingCorrectionYearsDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(
            connection, transaction)
        {
        }

        /// <summary>
        ///     更新および登録
        /// </summary>
        /// <param name="entity">エンティティ</param>
        public void Upsert(SiteClosingCorrectionYearsDBEntity entity)
        {
            // Update can only match a row that already holds the same year, month and revision, so
            // this branch inserts whenever that exact triple is absent. For example, a table
            // holding revision 1 of some year and month gains a second row when revision 2 is
            // upserted; the first row is not replaced.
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
        public int Insert(SiteClosingCorrectionYearsDBEntity entity)
        {
            var builder = new StringBuilder();
            // All three columns are the period's identity. Inserting a triple that already exists
            // adds a duplicate unless a table constraint rejects it.
            builder.Append("INSERT INTO M_SiteClosingCorrectionYears(");
            builder.Append(" SiteClosingCorrectionYear,");
            builder.Append(" SiteClosingCorrectionMonth,");
            builder.Append(" SiteClosingCorrectionRevision)");
            builder.Append(" VALUES (");
            builder.Append(" @SiteClosingCorrectionYear,");
            builder.Append(" @SiteClosingCorrectionMonth,");
            builder.Append(" @SiteClosingCorrectionRevision)");

            return Connection.Execute(builder.ToString(), entity, Transaction);
        }

        /// <summary>
        ///     更新
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>SQLから返却された値</returns>
        public int Update(SiteClosingCorrectionYearsDBEntity entity)
        {
            var builder = new StringBuilder();
            builder.Append("UPDATE M_SiteClosingCorrectionYears");
            builder.Append(" SET SiteClosingCorrectionYear = @SiteClosingCorrectionYear,");
            builder.Append(" SiteClosingCorrectionMonth = @SiteClosingCorrectionMonth,");
            builder.Append(" SiteClosingCorrectionRevision = @SiteClosingCorrectionRevision");
            // The SET assigns each column the very value the WHERE clause matches on, so matched
            // rows keep their contents. The count returned is simply how many rows already hold
            // the triple.
            builder.Append(" WHERE SiteClosingCorrectionYear = @SiteClosingCorrectionYear");
            builder.Append(" AND SiteClosingCorrectionMonth = @SiteClosingCorrectionMonth");
            builder.Append(" AND SiteClosingCorrectionRevision = @SiteClosingCorrectionRevision");

            // A count of zero tells Upsert the triple is new. Any count above zero, including
            // duplicates, suppresses the insert.
            return Connection.Execute(builder.ToString(), entity, Transaction);
        }
    }
}
