/*
 * Records a price-year revision, given as year, month and revision number, in
 * M_BasicUnitPriceYears. The only public entry, Upsert, tries an update keyed on all three values
 * and inserts only when no row matched. Calling it twice with the same values therefore leaves a
 * single row.
 */
namespace Privizo.SQLite.Dao
{
    using System.Data.SQLite;
    using System.Text;
    using Dapper;
    using Privizo.SQLite.DBEntities;
    using Privizo.SQLite.Dao.Bases;

    /// <summary>
    /// 単価表年別情報テーブルデータアクセスクラス。
    /// </summary>
    public sealed class BasicUnitPriceYearsDao : BaseDao
    {
        /// <summary>
        /// <see cref="BasicUnitPriceYearsDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLiteコネクション。</param>
        public BasicUnitPriceYearsDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// <see cref="BasicUnitPriceYearsDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLiteコネクション。</param>
        /// <param name="transaction">SQLiteトランザクション。</param>
        public BasicUnitPriceYearsDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        /// <summary>
        /// 単価表年別情報テーブルのアップサート処理を実行します。
        /// </summary>
        /// <param name="entity">エンティティ。</param>
        public void Upsert(BasicUnitPriceYearsDBEntity entity)
        {
            // Update returns the affected row count, so 0 means no matching row exists yet and an
            // insert follows. Both steps run on the constructor's transaction.
            if (this.Update(entity) == 0)
            {
                this.Insert(entity);
            }
        }

        /// <summary>
        /// 単価表年別情報テーブルにデータをインサートします。
        /// </summary>
        /// <param name="entity">単価表年別情報テーブルのエンティティ。</param>
        /// <returns>影響を受けたデータ行数。</returns>
        private int Insert(BasicUnitPriceYearsDBEntity entity)
        {
            // Values bind by position, so the table's columns must be year, month and revision in
            // that order.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_BasicUnitPriceYears");
            sql.Append(" VALUES");
            sql.Append(" (@BasicUnitPriceYear,");
            sql.Append(" @BasicUnitPriceMonth,");
            sql.Append(" @BasicUnitPriceRevision)");

            return this.Connection.Execute(sql.ToString(), entity, this.Transaction);
        }

        /// <summary>
        /// 単価表年別情報テーブルのデータをアップデートします。
        /// </summary>
        /// <param name="entity">単価表年別情報テーブルのエンティティ。</param>
        /// <returns>影響を受けたデータ行数。</returns>
        private int Update(BasicUnitPriceYearsDBEntity entity)
        {
            var sql = new StringBuilder();
            // The WHERE clause matches all three columns that SET assigns, so a matched row keeps
            // the same values. The only effect that matters is the returned count, which tells
            // Upsert whether the row exists.
            sql.Append("UPDATE M_BasicUnitPriceYears");
            sql.Append(" SET BasicUnitPriceYear = @BasicUnitPriceYear,");
            sql.Append(" BasicUnitPriceMonth = @BasicUnitPriceMonth,");
            sql.Append(" BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sql.Append(" WHERE BasicUnitPriceYear = @BasicUnitPriceYear");
            sql.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sql.Append(" AND BasicUnitPriceRevision = @BasicUnitPriceRevision");

            return this.Connection.Execute(sql.ToString(), entity, this.Transaction);
        }
    }
}
