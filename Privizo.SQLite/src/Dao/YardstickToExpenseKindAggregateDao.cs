/*
 * Reads and inserts the per-yardstick expense-grouping settings held in
 * C_YardsticksToExpenseKindAggregates. The read returns ExpenseKindAggregateSettingDBEntity rows
 * that carry only the grouping code and its default setting. The insert takes
 * YardstickToExpenseKindAggregateDBEntity rows, which also carry the yardstick code. Reads and
 * writes of the same table therefore use two different entity types.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System.Collections.Generic;
using System.Text;
using Privizo.Types;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Data.SQLite;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 基準書経費区分集計のデータアクセス。
    /// </summary>
    public class YardstickToExpenseKindAggregateDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        public YardstickToExpenseKindAggregateDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        /// <param name="transaction">SQLiteトランザクションオブジェクト。</param>
        public YardstickToExpenseKindAggregateDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 基準書経費区分集計の設定値を取得する。
        /// </summary>
        /// <param name="yardstickCode">基準書コード。</param>
        public IEnumerable<ExpenseKindAggregateSettingDBEntity> SelectList(string yardstickCode)
        {
            // The yardstick code serves only as the filter and is not selected, because the result
            // type holds just the grouping code and default setting. There is no ORDER BY, so row
            // order is not fixed.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" CYTEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            sql.Append(" CYTEKA.DefaultSetting AS DefaultSetting");
            sql.Append(" FROM C_YardsticksToExpenseKindAggregates CYTEKA");
            sql.Append(" WHERE CYTEKA.YardstickCode = @YardstickCode");

            var param = new
            {
                YardstickCode = yardstickCode
            };

            return Connection.Query<ExpenseKindAggregateSettingDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// 登録用の非同期メソッド。
        /// </summary>
        /// <param name="entities">基準書経費区分集計の集合。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>処理件数。</returns>
        public Task<int> Insert(IList<YardstickToExpenseKindAggregateDBEntity> entities, CancellationToken cancellationToken)
        {
            // Positional VALUES: the three parameters must follow the table's column order, with
            // the yardstick code first. Each one is bound by name from the entity's properties.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO C_YardsticksToExpenseKindAggregates");
            sql.Append(" VALUES(");
            sql.Append(" @YardstickCode,");
            sql.Append(" @ExpenseKindAggregateCode,");
            sql.Append(" @DefaultSetting)");

            // The list, BaseDao's Transaction and the token go to DaoExtension.ExecuteAsync. Its
            // task yields the processed count.
            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
