/*
 * Reads and maintains C_OriginalBasicUnitPricesToAggregates, which maps each aggregation category
 * code to a default setting and a display order. Select returns every row in display order for
 * screens and lists. Insert, Update and Delete change the rows and pass the optional transaction
 * from the second constructor. This lets them commit or roll back together with work done by other
 * access objects on the same connection.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 基本単価情報集計情報テーブルアクセスオブジェクト
    /// </summary>
    public sealed class OriginalBasicUnitPriceToAggregateDao : BaseDao
    {
        /// <summary>
        /// コンストラクター。他の処理とのトランザクション調整が不要であれば使用する。
        /// </summary>
        /// <param name="connection">コネクション</param>
        public OriginalBasicUnitPriceToAggregateDao(SQLiteConnection connection) : base(connection) { }

        /// <summary>
        /// コンストラクター。他の処理とのトランザクション調整が必要であれば使用する。
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public OriginalBasicUnitPriceToAggregateDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        #region SELECT
        /// <summary>
        /// 基本単価情報集計情報テーブルから情報を取得する。
        /// </summary>
        /// <returns>基本単価情報集計情報</returns>
        public IEnumerable<OriginalBasicUnitPriceToAggregateDBEntity> Select()
        {
            // No WHERE clause, so every category is returned; rows with equal DisplayOrder come
            // back in an order SQLite does not guarantee.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" COBUPTA.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" COBUPTA.DefaultSetting AS DefaultSetting,");
            sql.Append(" COBUPTA.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM C_OriginalBasicUnitPricesToAggregates COBUPTA");
            sql.Append(" ORDER BY COBUPTA.DisplayOrder");

            return Connection.Query<OriginalBasicUnitPriceToAggregateDBEntity>(sql.ToString());
        }
        #endregion

        #region INSERT
        /// <summary>
        /// 基本単価情報集計情報テーブルへ基本単価情報集計情報を登録する。
        /// </summary>
        /// <param name="entities">登録する基本単価情報集計情報</param>
        /// <param name="cancellationToken">タスクのキャンセル通知を受け取る</param>
        /// <returns>処理件数</returns>
        public Task<int> Insert(IList<OriginalBasicUnitPriceToAggregateDBEntity> entities, CancellationToken cancellationToken)
        {
            // Without a column list the values fill the table's columns in declared order, so the
            // three placeholders must follow that order. Because entities is a list, Dapper runs
            // the INSERT once per element and the result is the summed count. For example, three
            // entities give 3.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO C_OriginalBasicUnitPricesToAggregates");
            sql.Append(" VALUES(");
            sql.Append(" @BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" @DefaultSetting,");
            sql.Append(" @DisplayOrder)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
        #endregion

        #region UPDATE

        /// <summary>
        /// 基本単価情報集計情報テーブルのデータを更新する。
        /// </summary>
        /// <param name="entity">更新データ</param>
        /// <returns>処理件数</returns>
        public int Update(OriginalBasicUnitPriceToAggregateDBEntity entity)
        {
            // Only DefaultSetting and DisplayOrder change; the category code is the match key and
            // stays unchanged. An unknown code updates nothing and returns 0 rather than
            // inserting.
            var sql = new StringBuilder();
            sql.Append("UPDATE C_OriginalBasicUnitPricesToAggregates");
            sql.Append(" SET DefaultSetting = @DefaultSetting,");
            sql.Append(" DisplayOrder = @DisplayOrder");
            sql.Append(" WHERE BasicUnitPriceAggregateCategoryCode = @BasicUnitPriceAggregateCategoryCode");

            var parameter = new
            {
                BasicUnitPriceAggregateCategoryCode = entity.BasicUnitPriceAggregateCategoryCode,
                DefaultSetting = entity.DefaultSetting,
                DisplayOrder = entity.DisplayOrder
            };

            // Passing Transaction makes the update part of the caller's transaction when one was
            // given to the constructor.
            return Connection.Execute(sql.ToString(), parameter, Transaction);
        }
        #endregion

        #region DELETE

        /// <summary>
        /// 指定した基本単価情報集計情報テーブルから基本単価情報集計情報を削除する。
        /// </summary>
        /// <param name="basicUnitPriceAggregateCategoryCode">基本単価情報集計コード</param>
        /// <returns>処理件数</returns>
        public int Delete(string basicUnitPriceAggregateCategoryCode)
        {
            // Returns 0 when no row has the given code, and 1 when one row is removed because the
            // code identifies a single row.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM C_OriginalBasicUnitPricesToAggregates");
            sql.Append(" WHERE BasicUnitPriceAggregateCategoryCode = @BasicUnitPriceAggregateCategoryCode");

            var parameter = new { BasicUnitPriceAggregateCategoryCode = basicUnitPriceAggregateCategoryCode };

            return Connection.Execute(sql.ToString(), parameter, Transaction);
        }
        #endregion
    }
}
