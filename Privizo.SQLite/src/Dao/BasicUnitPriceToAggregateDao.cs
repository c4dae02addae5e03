/*
 * Reads all rows of C_BasicUnitPricesToAggregates in display order and bulk-inserts new rows into
 * it. Unlike the other link tables here, this one carries no unit-price code, so Select takes no
 * filter and returns the whole table.
 */
namespace Privizo.SQLite.Dao
{
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Dapper;
    using Privizo.SQLite.DBEntities;
    using Privizo.SQLite.Dao.Bases;

    /// <summary>
    /// 単価表と集計区分のジョイン条件データアクセスインタフェースクラス。
    /// </summary>
    public sealed class BasicUnitPriceToAggregateDao : BaseDao
    {
        /// <summary>
        /// <see cref="BasicUnitPriceToAggregateDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLiteコネクション。</param>
        public BasicUnitPriceToAggregateDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// <see cref="BasicUnitPriceToAggregateDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLiteコネクション。</param>
        /// <param name="transaction">SQLiteトランザクション。</param>
        public BasicUnitPriceToAggregateDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        /// <summary>
        /// 単価表と集計区分のジョイン条件テーブルからデータリストを抽出します。
        /// </summary>
        /// <returns>エンティティリスト。</returns>
        public IEnumerable<BasicUnitPriceToAggregateDBEntity> Select()
        {
            // Only the three aliased columns are mapped; other entity properties keep their
            // defaults. Rows are sorted by DisplayOrder, and rows sharing a DisplayOrder come back
            // in no fixed order.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" CBUPTA.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" CBUPTA.DefaultSetting AS DefaultSetting,");
            sql.Append(" CBUPTA.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM C_BasicUnitPricesToAggregates CBUPTA");
            sql.Append(" ORDER BY CBUPTA.DisplayOrder");

            return this.Connection.Query<BasicUnitPriceToAggregateDBEntity>(sql.ToString());
        }

        /// <summary>
        /// 単価表と集計区分のジョイン条件テーブルにデータをインサートします。
        /// </summary>
        /// <param name="entities">単価表と集計区分のジョイン条件テーブルのエンティティリスト。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>1を返します。</returns>
        public Task<int> Insert(IList<BasicUnitPriceToAggregateDBEntity> entities, CancellationToken cancellationToken)
        {
            // Values bind by position with no column list, so the table must have exactly these
            // three columns in this order: category code, default setting, display order.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO C_BasicUnitPricesToAggregates");
            sql.Append(" VALUES(");
            sql.Append(" @BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" @DefaultSetting,");
            sql.Append(" @DisplayOrder)");

            // The statement runs once per entity under the transaction from the two-argument
            // constructor. The result is the total of inserted rows, so two entities give 2, and
            // an empty list gives 0.
            return this.Connection.ExecuteAsync(sql.ToString(), entities, this.Transaction, cancellationToken);
        }
    }
}
