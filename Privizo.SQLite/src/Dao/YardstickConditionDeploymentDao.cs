/*
 * Reads and bulk-inserts the unit prices adopted per condition, stored in
 * M_YardstickConditionDeployments. Each row ties a yardstick code to a target price table and its
 * type, a target condition and condition item, a text input value, and the adopted price's code,
 * name, standard name, unit, quantity and unit price. Select returns every row for one yardstick
 * code; Insert writes a list under the constructor's transaction.
 */
using Dapper;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 物件概要書面表条件別採用単価テーブルDao
    /// </summary>
    public class YardstickConditionDeploymentDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        public YardstickConditionDeploymentDao(SQLiteConnection connection)
            : base(connection)
        {

        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public YardstickConditionDeploymentDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {

        }

        /// <summary>
        /// SELECT
        /// </summary>
        /// <param name="yardstickCode">物件概要書面表コード</param>
        /// <returns>検索結果</returns>
        public IEnumerable<YardstickConditionDeploymentDBEntity> Select(string yardstickCode)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" YCD.YardstickCode,");
            sql.Append(" YCD.TargetPriceTableCode,");
            sql.Append(" YCD.TargetPriceTableType,");
            sql.Append(" YCD.TargetConditionCode,");
            sql.Append(" YCD.TargetConditionItemCode,");
            sql.Append(" YCD.TextInputValue,");
            sql.Append(" YCD.BasicUnitPriceCode,");
            sql.Append(" YCD.Name,");
            sql.Append(" YCD.StandardName,");
            sql.Append(" YCD.Unit,");
            sql.Append(" YCD.Quantity,");
            sql.Append(" YCD.UnitPrice");
            // The YCD alias only shortens the column references; there is one table and no join.
            sql.Append(" FROM M_YardstickConditionDeployments YCD");
            // No ORDER BY, so rows come in whatever order SQLite yields; an unknown yardstick code
            // gives an empty sequence.
            sql.Append(" WHERE YCD.YardstickCode = @YardstickCode");
            var param = new
            {
                YardstickCode = yardstickCode
            };

            return Connection.Query<YardstickConditionDeploymentDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// INSERT(一括)
        /// </summary>
        /// <param name="entities">登録対象データリスト</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <returns>登録件数</returns>
        public Task<int> Insert(IList<YardstickConditionDeploymentDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickConditionDeployments");
            // Positional VALUES with twelve parameters, so the table's column order must match
            // this list, ending with Unit, Quantity, UnitPrice.
            sql.Append(" VALUES (");
            sql.Append(" @YardstickCode,");
            sql.Append(" @TargetPriceTableCode,");
            sql.Append(" @TargetPriceTableType,");
            sql.Append(" @TargetConditionCode,");
            sql.Append(" @TargetConditionItemCode,");
            sql.Append(" @TextInputValue,");
            sql.Append(" @BasicUnitPriceCode,");
            sql.Append(" @Name,");
            sql.Append(" @StandardName,");
            sql.Append(" @Unit,");
            sql.Append(" @Quantity,");
            sql.Append(" @UnitPrice)");

            // Parameters come from each entity's like-named properties; the transaction and
            // cancellation token travel in the same call, and the Task carries the inserted count.
            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
