/*
 * Inserts the price settings of breakdown rows into M_YardstickUnitPriceTableConstitutionPrices,
 * keyed by yardstick code and constitution sequence.
 * YardstickUnitPriceTableConstitutionExtensionDao reads them back under Price-prefixed column
 * names through a left join.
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
    /// 基準書単価表内訳金額のデータアクセス。
    /// </summary>
    public class YardstickUnitPriceTableConstitutionPriceDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        public YardstickUnitPriceTableConstitutionPriceDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        /// <param name="transaction">SQLiteトランザクションオブジェクト。</param>
        public YardstickUnitPriceTableConstitutionPriceDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 登録用の非同期メソッド。
        /// </summary>
        /// <param name="entities">基準書単価表内訳金額の集合。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        public Task<int> Insert(IList<YardstickUnitPriceTableConstitutionPriceDBEntity> entities, CancellationToken cancellationToken)
        {
            // The key pair must equal a breakdown row's yardstick code and constitution sequence
            // for the extension DAO's join to find this setting. Otherwise its Price columns read
            // as null. Values fill the columns by position.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickUnitPriceTableConstitutionPrices");
            sql.Append(" VALUES(");
            sql.Append(" @YardstickCode,");
            sql.Append(" @ConstitutionSequence,");
            sql.Append(" @InputType,");
            sql.Append(" @Formula,");
            sql.Append(" @RoundFormula)");

            // Runs through DaoExtension.ExecuteAsync with BaseDao's Transaction, which is null for
            // a DAO built with only a connection.
            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
