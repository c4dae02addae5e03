/*
 * Bulk-inserts estimation condition rows into M_YardstickConditions, each placing a condition in a
 * tree by Node and ParentNode under a yardstick code and a condition code. The Extension DAOs read
 * this table back, joined with selection and input values.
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
    /// 物件概要書面表条件テーブルDao
    /// </summary>
    public class YardstickConditionDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        public YardstickConditionDao(SQLiteConnection connection)
            : base(connection)
        {

        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public YardstickConditionDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {

        }

        /// <summary>
        /// INSERT(一括)
        /// </summary>
        /// <param name="entities">登録対象データリスト</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <returns>登録件数</returns>
        public Task<int> Insert(IList<YardstickConditionDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickConditions");
            // Positional VALUES with fourteen parameters, so the table's column order must match
            // this list exactly, with ConditionConvertData between InputType and RecommendFormula.
            sql.Append(" VALUES(");
            sql.Append(" @YardstickCode,");
            sql.Append(" @ConditionCode,");
            sql.Append(" @Node,");
            sql.Append(" @ParentNode,");
            sql.Append(" @ConditionItemDisplayCode,");
            sql.Append(" @ConditionItemCode,");
            sql.Append(" @ConditionTitle,");
            sql.Append(" @ConditionTitleAlias,");
            sql.Append(" @InputType,");
            sql.Append(" @ConditionConvertData,");
            sql.Append(" @RecommendFormula,");
            sql.Append(" @CanNotPDFMatching,");
            sql.Append(" @Annotation,");
            sql.Append(" @DisplayOrder)");

            // Each entity's like-named properties fill the parameters; the returned Task carries
            // the count and has to complete before the transaction ends.
            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
