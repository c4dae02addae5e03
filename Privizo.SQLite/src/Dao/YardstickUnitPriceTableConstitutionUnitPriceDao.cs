/*
 * Inserts the unit price settings of breakdown rows into
 * M_YardstickUnitPriceTableConstitutionUnitPrices, keyed by yardstick code and constitution
 * sequence. YardstickUnitPriceTableConstitutionExtensionDao reads them back under
 * UnitPrice-prefixed names via a left join.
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
    /// 基準書単価表内訳単価のデータアクセス。
    /// </summary>
    public class YardstickUnitPriceTableConstitutionUnitPriceDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        public YardstickUnitPriceTableConstitutionUnitPriceDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        /// <param name="transaction">SQLiteトランザクションオブジェクト。</param>
        public YardstickUnitPriceTableConstitutionUnitPriceDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 登録用の非同期メソッド。
        /// </summary>
        /// <param name="entities">基準書単価表内訳単価の集合。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        public Task<int> Insert(IList<YardstickUnitPriceTableConstitutionUnitPriceDBEntity> entities, CancellationToken cancellationToken)
        {
            // Positional VALUES in table column order. A breakdown row with no matching row here
            // reads back with null UnitPrice columns, and a key matching no breakdown row is never
            // read by the join.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickUnitPriceTableConstitutionUnitPrices");
            sql.Append(" VALUES(");
            sql.Append(" @YardstickCode,");
            sql.Append(" @ConstitutionSequence,");
            sql.Append(" @InputType,");
            sql.Append(" @Formula,");
            sql.Append(" @RoundFormula)");

            // Hands the list, BaseDao's Transaction and the token to DaoExtension.ExecuteAsync and
            // returns its task.
            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
