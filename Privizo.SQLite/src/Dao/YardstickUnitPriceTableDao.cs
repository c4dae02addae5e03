/*
 * Reads the single header row of a yardstick's unit price table and inserts such rows into
 * M_YardstickUnitPriceTables. Select materializes the matches and returns a row only when exactly
 * one matches the code. Callers therefore get null both for an unknown code and for a code stored
 * more than once. Insert sends its list through DaoExtension.ExecuteAsync with BaseDao's
 * Transaction.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System.Collections.Generic;
using System.Text;
using Privizo.Types;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using System.Threading;
using System.Data.SQLite;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 基準書単価表のデータアクセス。
    /// </summary>
    public class YardstickUnitPriceTableDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        public YardstickUnitPriceTableDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        /// <param name="transaction">SQLiteトランザクションオブジェクト。</param>
        public YardstickUnitPriceTableDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 基準書単価表を取得する。
        /// </summary>
        /// <param name="yardstickCode">基準書コード。</param>
        public YardstickUnitPriceTableDBEntity Select(string yardstickCode)
        {
            // Columns are aliased to YardstickUnitPriceTableDBEntity property names so Dapper maps
            // them by name.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MYUPT.YardstickCode AS YardstickCode,");
            sql.Append(" MYUPT.UnitPriceTableName AS UnitPriceTableName,");
            sql.Append(" MYUPT.QuantitySurveyFormula AS QuantitySurveyFormula,");
            sql.Append(" MYUPT.Unit AS Unit");
            sql.Append(" FROM M_YardstickUnitPriceTables MYUPT");
            sql.Append(" WHERE MYUPT.YardstickCode = @YardstickCode");

            var param = new
            {
                YardstickCode = yardstickCode
            };

            // ToList materializes the rows so they can be counted and then indexed.
            var entities = Connection.Query<YardstickUnitPriceTableDBEntity>(sql.ToString(), param).ToList();

            // Zero rows returns null, and so do two or more. For example, a code inserted twice
            // gives a count of 2 and null, not the first row.
            if (entities.Count() != 1)
            {
                return null;
            }

            return entities[0];
        }

        /// <summary>
        /// 登録用の非同期メソッド。
        /// </summary>
        /// <param name="entities">基準書単価表の集合。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        public Task<int> Insert(IList<YardstickUnitPriceTableDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            // Positional VALUES: the code, table name, quantity survey formula and unit must
            // follow the table's column order, each bound by property name.
            sql.Append("INSERT INTO M_YardstickUnitPriceTables");
            sql.Append(" VALUES(");
            sql.Append(" @YardstickCode,");
            sql.Append(" @UnitPriceTableName,");
            sql.Append(" @QuantitySurveyFormula,");
            sql.Append(" @Unit)");

            // Transaction is null when the DAO was built with only a connection. The task yields
            // the count from DaoExtension.ExecuteAsync.
            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
