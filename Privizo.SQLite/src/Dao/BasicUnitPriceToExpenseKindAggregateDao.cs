/*
 * Reads and bulk-inserts the links between unit-price codes and expense-kind aggregate codes.
 * Reading and writing use different entity types. SelectList returns only the aggregate code and
 * default setting for one unit-price code, while Insert takes entities that also carry the
 * unit-price code the link row needs.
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
    /// 単価表と経費区分集計のジョイン条件データアクセスインタフェースクラス。
    /// </summary>
    public class BasicUnitPriceToExpenseKindAggregateDao : BaseDao
    {
        /// <summary>
        /// <see cref="BasicUnitPriceToExpenseKindAggregateDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLiteコネクション。</param>
        public BasicUnitPriceToExpenseKindAggregateDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// <see cref="BasicUnitPriceToExpenseKindAggregateDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLiteコネクション。</param>
        /// <param name="transaction">SQLiteトランザクション。</param>
        public BasicUnitPriceToExpenseKindAggregateDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        /// <summary>
        /// 単価表と経費区分集計のジョイン条件テーブルからデータリストを抽出します。
        /// </summary>
        /// <param name="basicUnitPriceCode">単価コード。</param>
        /// <returns>エンティティリスト。</returns>
        public IEnumerable<ExpenseKindAggregateSettingDBEntity> SelectList(string basicUnitPriceCode)
        {
            // BasicUnitPriceCode is not selected because the filter fixes it; the returned setting
            // entity gets only the two aliased columns.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" CBUPTEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            sql.Append(" CBUPTEKA.DefaultSetting AS DefaultSetting");
            sql.Append(" FROM C_BasicUnitPricesToExpenseKindAggregates CBUPTEKA");
            // No ORDER BY is given, so rows come back in no guaranteed order; an unknown code
            // gives an empty list.
            sql.Append(" WHERE CBUPTEKA.BasicUnitPriceCode = @BasicUnitPriceCode");

            var param = new
            {
                BasicUnitPriceCode = basicUnitPriceCode
            };

            return this.Connection.Query<ExpenseKindAggregateSettingDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// 単価表と経費区分集計のジョイン条件テーブルにデータをインサートします。
        /// </summary>
        /// <param name="entities">単価表と経費区分集計のジョイン条件テーブルのエンティティリスト。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>1を返します。</returns>
        public Task<int> Insert(IList<BasicUnitPriceToExpenseKindAggregateDBEntity> entities, CancellationToken cancellationToken)
        {
            // With no column list, the three values bind by position: unit-price code, aggregate
            // code, default setting, matching the table's column order.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO C_BasicUnitPricesToExpenseKindAggregates");
            sql.Append(" VALUES(");
            sql.Append(" @BasicUnitPriceCode,");
            sql.Append(" @ExpenseKindAggregateCode,");
            sql.Append(" @DefaultSetting)");

            // Dapper executes once per entity inside the constructor's transaction and returns the
            // total rows inserted, for example 4 for four entities.
            return this.Connection.ExecuteAsync(sql.ToString(), entities, this.Transaction, cancellationToken);
        }
    }
}
