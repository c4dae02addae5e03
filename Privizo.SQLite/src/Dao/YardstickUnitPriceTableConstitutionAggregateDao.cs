/*
 * Reads and inserts rows of M_YardstickUnitPriceTableConstitutionAggregates, each tying a
 * yardstick code and an aggregate sequence number to a constitution sequence number. The
 * ConstitutionSequence column has the same name as the breakdown key written by
 * YardstickUnitPriceTableConstitutionDao. Reads go directly through Dapper on BaseDao's
 * connection, and inserts go through DaoExtension.ExecuteAsync with BaseDao's Transaction.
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
    /// 基準書内訳集計のデータアクセス。
    /// </summary>
    public class YardstickUnitPriceTableConstitutionAggregateDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        public YardstickUnitPriceTableConstitutionAggregateDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        /// <param name="transaction">SQLiteトランザクションオブジェクト。</param>
        public YardstickUnitPriceTableConstitutionAggregateDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 基準書内訳集計を取得する。
        /// </summary>
        /// <param name="yardstickCode">基準書コード。</param>
        public IEnumerable<YardstickUnitPriceTableConstitutionAggregateDBEntity> SelectList(string yardstickCode)
        {
            // Returns every aggregate row of the given code with no ORDER BY, so a caller that
            // needs sequence order must sort the result itself. An unknown code gives an empty
            // sequence.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MYUPTCA.YardstickCode AS YardstickCode,");
            sql.Append(" MYUPTCA.ConstitutionAggregateSequence AS ConstitutionAggregateSequence,");
            sql.Append(" MYUPTCA.ConstitutionSequence AS ConstitutionSequence");
            sql.Append(" FROM M_YardstickUnitPriceTableConstitutionAggregates MYUPTCA");
            sql.Append(" WHERE MYUPTCA.YardstickCode = @YardstickCode");

            var param = new
            {
                YardstickCode = yardstickCode
            };

            return Connection.Query<YardstickUnitPriceTableConstitutionAggregateDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// 登録用の非同期メソッド。
        /// </summary>
        /// <param name="entities">基準書内訳集計の集合。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        public Task<int> Insert(IList<YardstickUnitPriceTableConstitutionAggregateDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            // Positional VALUES: the yardstick code, aggregate sequence and constitution sequence
            // must appear in the table's column order, each bound by property name.
            sql.Append("INSERT INTO M_YardstickUnitPriceTableConstitutionAggregates");
            sql.Append(" VALUES(");
            sql.Append(" @YardstickCode,");
            sql.Append(" @ConstitutionAggregateSequence,");
            sql.Append(" @ConstitutionSequence)");

            // Transaction is null when the DAO was built with only a connection. The task's value
            // is the count produced by DaoExtension.ExecuteAsync.
            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
