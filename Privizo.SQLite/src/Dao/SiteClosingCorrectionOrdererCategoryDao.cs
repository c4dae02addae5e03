/*
 * Looks up, inserts and updates rows of the site-closing correction orderer category table, keyed
 * by SiteClosingCorrectionOrdererCategoryCode. Select fetches one row by that code, and Upsert
 * chains Update and Insert so that a code ends up with exactly the values passed in. Writes run
 * synchronously through Dapper's Execute with the inherited Transaction, and the result is the
 * affected-row count.
 */
#region

using System.Data.SQLite;
using System.Linq;
using System.Text;
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

#endregion

namespace Privizo.SQLite.Dao
{
    /// <summary>
    ///     現場閉じ是正発注者区分マスタデータアクセスオブジェクト
    /// </summary>
    public sealed class SiteClosingCorrectionOrdererCategoryDao : BaseDao
    {
        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public SiteClosingCorrectionOrdererCategoryDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public SiteClosingCorrectionOrdererCategoryDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(
            connection, transaction)
        {
        }

        /// <summary>
        ///     主キー条件検索
        /// </summary>
        /// <param name="siteClosingCorrectionOrdererCategoryCode">現場閉じ是正発注者区分コード</param>
        /// <returns>エンティティ</returns>
        public SiteClosingCorrectionOrdererCategoryDBEntity Select(
            string siteClosingCorrectionOrdererCategoryCode)
        {
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" SiteClosingCorrectionOrdererCategoryCode,");
            builder.Append(" SiteClosingCorrectionOrdererCategoryName,");
            builder.Append(" EstimateAreaEnabled");
            builder.Append(" FROM M_SiteClosingCorrectionOrdererCategories");
            // The code is bound as a parameter, not written into the SQL text, so any characters
            // in it are compared as data.
            builder.Append(" WHERE SiteClosingCorrectionOrdererCategoryCode = @SiteClosingCorrectionOrdererCategoryCode");

            // The anonymous object's property name must equal the @ name in the WHERE clause,
            // because that match is how Dapper binds the value.
            var query = new
            {
                SiteClosingCorrectionOrdererCategoryCode = siteClosingCorrectionOrdererCategoryCode
            };

            // FirstOrDefault returns null when no row has the code. If several rows share the
            // code, the first one SQLite returns is used and the others are ignored.
            return Connection.Query<SiteClosingCorrectionOrdererCategoryDBEntity>(builder.ToString(), query)
                .FirstOrDefault();
        }

        /// <summary>
        ///     更新および登録
        /// </summary>
        /// <param name="entity">エンティティ</param>
        public void Upsert(SiteClosingCorrectionOrdererCategoryDBEntity entity)
        {
            // Update's result is the number of rows matched by code. Zero means the code is absent
            // and a new row is needed, while one or more means the existing rows already received
            // the new name and EstimateAreaEnabled.
            if (Update(entity) == 0)
            {
                // The insert is a separate statement after the update. With a Transaction both run
                // inside it; otherwise each one stands alone.
                Insert(entity);
            }
        }

        /// <summary>
        ///     登録
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>SQLから返却された値</returns>
        public int Insert(SiteClosingCorrectionOrdererCategoryDBEntity entity)
        {
            // All three columns are written from the entity, so on a new code the row matches the
            // entity exactly.
            var builder = new StringBuilder();
            builder.Append("INSERT INTO M_SiteClosingCorrectionOrdererCategories(");
            builder.Append(" SiteClosingCorrectionOrdererCategoryCode,");
            builder.Append(" SiteClosingCorrectionOrdererCategoryName,");
            builder.Append(" EstimateAreaEnabled)");
            builder.Append(" VALUES (");
            builder.Append(" @SiteClosingCorrectionOrdererCategoryCode,");
            builder.Append(" @SiteClosingCorrectionOrdererCategoryName,");
            builder.Append(" @EstimateAreaEnabled)");

            return Connection.Execute(builder.ToString(), entity, Transaction);
        }

        /// <summary>
        ///     更新
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>SQLから返却された値</returns>
        public int Update(SiteClosingCorrectionOrdererCategoryDBEntity entity)
        {
            var builder = new StringBuilder();
            builder.Append("UPDATE M_SiteClosingCorrectionOrdererCategories");
            builder.Append(" SET SiteClosingCorrectionOrdererCategoryName = @SiteClosingCorrectionOrdererCategoryName,");
            builder.Append(" EstimateAreaEnabled = @EstimateAreaEnabled");
            // The code is used only to find the row and is never changed. Renaming a category by
            // this path is impossible: a new code goes through Upsert as an insert.
            builder.Append(" WHERE SiteClosingCorrectionOrdererCategoryCode = @SiteClosingCorrectionOrdererCategoryCode");

            // The return value is the affected-row count, which Upsert relies on to choose between
            // keeping the update and inserting.
            return Connection.Execute(builder.ToString(), entity, Transaction);
        }
    }
}
