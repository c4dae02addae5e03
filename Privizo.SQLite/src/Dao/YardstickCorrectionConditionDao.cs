/*
 * Reads and bulk-inserts rows of M_YardstickCorrectionConditions, which hold a yardstick's
 * correction rules. Each rule has a sequence number, the constitution sequence it targets, and
 * formulas for the target basic unit price code, the correction code and the correction value.
 * Select returns every rule for one yardstick code. Insert writes a list inside the Transaction
 * from the second constructor.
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
    /// 物差情報-補正条件情報DAO
    /// </summary>
    public class YardstickCorrectionConditionDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ（コネクション生成）
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        public YardstickCorrectionConditionDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ(コネクションとトランザクション取得)
        /// </summary>
        /// <param name="connection">DBコネクション</param>
        /// <param name="transaction">DBトランザクション</param>
        public YardstickCorrectionConditionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 選択コードを基に物差情報-補正条件情報DBを取得します
        /// </summary>
        /// <param name="yardstickCode">物差情報.物差Code</param>
        /// <returns>物差情報-補正条件情報</returns>
        public IEnumerable<YardstickCorrectionConditionDBEntity> Select(string yardstickCode)
        {
            // The SELECT lists the six columns by name, so Dapper fills only these properties of
            // the entity.
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" YardstickCode,");
            query.Append(" CorrectionConditionSequence,");
            query.Append(" CorrectionTargetConstitutionSequence,");
            query.Append(" CorrectionTargetBasicUnitPriceCodeFormula,");
            query.Append(" CorrectionCodeFormula,");
            query.Append(" CorrectionValueFormula");
            query.Append(" FROM M_YardstickCorrectionConditions");
            // Exact match on the yardstick code. A null code binds as NULL and matches nothing.
            query.Append(" WHERE YardstickCode = @YardstickCode");

            var param = new
            {
                YardstickCode = yardstickCode
            };

            // base.Connection is the same inherited connection that the other methods reach as
            // Connection. The query has no ORDER BY, so rules are not guaranteed to come back in
            // CorrectionConditionSequence order.
            return base.Connection.Query<YardstickCorrectionConditionDBEntity>(query.ToString(), param);
        }

        /// <summary>
        /// 物差情報-補正条件情報DBを登録します
        /// </summary>
        /// <param name="entities">物差情報-補正条件情報DBList</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>処理行数</returns>
        public Task<int> Insert(IList<YardstickCorrectionConditionDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder query = new StringBuilder();
            query.Append("INSERT INTO M_YardstickCorrectionConditions");
            // The VALUES list is positional, so the six placeholders must keep the table's column
            // order. Changing the table's columns means changing this list to match.
            query.Append(" VALUES(");
            query.Append(" @YardstickCode,");
            query.Append(" @CorrectionConditionSequence,");
            query.Append(" @CorrectionTargetConstitutionSequence,");
            query.Append(" @CorrectionTargetBasicUnitPriceCodeFormula,");
            query.Append(" @CorrectionCodeFormula,");
            query.Append(" @CorrectionValueFormula)");

            // Dapper runs the INSERT once per rule and returns the total count: for example 2 for
            // two rules, and 0 for an empty list.
            return Connection.ExecuteAsync(query.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
