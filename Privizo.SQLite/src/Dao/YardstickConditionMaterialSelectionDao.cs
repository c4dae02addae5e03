/*
 * Reads and bulk-inserts rows of M_YardstickConditionMaterialSelections. Each row attaches a basic
 * unit price code, a recommend formula, remarks and a display order to a yardstick's condition
 * item. SelectAll returns the rows of one yardstick. Insert writes a list through the Transaction
 * from the second constructor, so it can share a commit with the yardstick's other tables.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 物差情報-条件情報-資材選定情報DAO
    /// </summary>
    public class YardstickConditionMaterialSelectionDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ（コネクション生成）
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        public YardstickConditionMaterialSelectionDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ(コネクションとトランザクション取得)
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        /// <param name="transaction">DBトランザクション</param>
        public YardstickConditionMaterialSelectionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 物差情報-条件情報.物差Code選択コードを基に物差情報-条件情報-資材選定情報DBを取得します
        /// </summary>
        /// <param name="yardstickCode">物差情報.物差Code</param>
        /// <returns> 「物差情報-条件情報.物差Code」項目</returns>
        public IEnumerable<YardstickConditionMaterialSelectionDBEntity> SelectAll(string yardstickCode)
        {
            // Despite its name, SelectAll does not return the whole table: the WHERE clause below
            // limits it to one yardstick code.
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" YardstickCode,");
            query.Append(" ConditionCode,");
            query.Append(" ConditionItemCode,");
            query.Append(" BasicUnitPriceCode,");
            query.Append(" RecommendFormula,");
            query.Append(" Remarks,");
            // DisplayOrder is read but not used for sorting, because the query has no ORDER BY.
            // Any caller that needs display order must sort the result itself.
            query.Append(" DisplayOrder");
            query.Append(" FROM M_YardstickConditionMaterialSelections");
            query.Append(" WHERE YardstickCode = @YardstickCode");

            var param = new
            {
                YardstickCode = yardstickCode
            };

            // An unknown code, or a null one, gives an empty sequence. Columns map by name onto
            // the entity's properties.
            return Connection.Query<YardstickConditionMaterialSelectionDBEntity>(query.ToString(), param);
        }

        /// <summary>
        /// 物差情報-条件情報-資材選定情報DBを登録します
        /// </summary>
        /// <param name="entities">物差情報-条件情報-資材選定情報DBList</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>処理行数</returns>
        public Task<int> Insert(IList<YardstickConditionMaterialSelectionDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder query = new StringBuilder();
            query.Append("INSERT INTO M_YardstickConditionMaterialSelections");
            // No column list is given, so the seven placeholders must line up with the table's
            // columns in their declared order.
            query.Append(" VALUES(");
            query.Append(" @YardstickCode,");
            query.Append(" @ConditionCode,");
            query.Append(" @ConditionItemCode,");
            query.Append(" @BasicUnitPriceCode,");
            query.Append(" @RecommendFormula,");
            query.Append(" @Remarks,");
            query.Append(" @DisplayOrder)");

            // One INSERT runs per entity, and the task yields the total rows inserted: for example
            // 4 for a four-item list, and 0 for an empty list.
            return Connection.ExecuteAsync(query.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
