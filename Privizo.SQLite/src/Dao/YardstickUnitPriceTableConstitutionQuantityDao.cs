/*
 * Inserts the quantity settings of breakdown rows into
 * M_YardstickUnitPriceTableConstitutionQuantities, keyed by yardstick code and constitution
 * sequence. YardstickUnitPriceTableConstitutionExtensionDao reads them back as QuantityInputType,
 * QuantityFormula and QuantityRoundFormula.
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
    /// 基準書単価表内訳数量のデータアクセス。
    /// </summary>
    public class YardstickUnitPriceTableConstitutionQuantityDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        public YardstickUnitPriceTableConstitutionQuantityDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        /// <param name="transaction">SQLiteトランザクションオブジェクト。</param>
        public YardstickUnitPriceTableConstitutionQuantityDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 登録用の非同期メソッド。
        /// </summary>
        /// <param name="entities">基準書単価表内訳数量の集合。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        public Task<int> Insert(IList<YardstickUnitPriceTableConstitutionQuantityDBEntity> entities, CancellationToken cancellationToken)
        {
            // Positional VALUES in table column order. When the key pair matches no breakdown row,
            // the extension DAO's left join never reaches this setting. When a breakdown row has
            // no quantity row, its Quantity columns read as null.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickUnitPriceTableConstitutionQuantities");
            sql.Append(" VALUES(");
            sql.Append(" @YardstickCode,");
            sql.Append(" @ConstitutionSequence,");
            sql.Append(" @InputType,");
            sql.Append(" @Formula,");
            sql.Append(" @RoundFormula)");

            // The entity list, BaseDao's Transaction (null for a connection-only DAO) and the
            // token go to DaoExtension.ExecuteAsync.
            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
