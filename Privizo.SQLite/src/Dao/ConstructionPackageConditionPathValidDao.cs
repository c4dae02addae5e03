/*
 * Reads and bulk-inserts rows of M_ConstructionPackageConditionPathValids, each pairing a
 * construction package code with a condition code. SelectList returns the rows of one package and
 * maps them to entities. Insert writes a list the caller prepared, using the connection and the
 * transaction given to the constructor, so several DAOs built on one connection and transaction
 * can write as one unit.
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
    /// 工事パッケージ条件パス有効Dao
    /// </summary>
    public class ConstructionPackageConditionPathValidDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public ConstructionPackageConditionPathValidDao(SQLiteConnection connection) : base(connection) { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public ConstructionPackageConditionPathValidDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        #endregion

        #region Select

        /// <summary>
        /// 一覧検索します
        /// </summary>
        /// <param name="constructionPackageCode">工事パッケージコード</param>
        /// <returns>DB行一覧</returns>
        public IEnumerable<ConstructionPackageConditionPathValidDBEntity> SelectList(string constructionPackageCode)
        {
            // Each column is aliased to the entity's property name, which is how Dapper matches it
            // to a property.
            StringBuilder query = new StringBuilder();

            query.Append("SELECT");
            query.Append(" MCPCPV.ConstructionPackageCode AS ConstructionPackageCode,");
            query.Append(" MCPCPV.ConditionCode AS ConditionCode");
            query.Append(" FROM M_ConstructionPackageConditionPathValids MCPCPV");
            query.Append(" WHERE MCPCPV.ConstructionPackageCode = @ConstructionPackageCode");

            // The anonymous object's property name must equal the @ConstructionPackageCode
            // placeholder. An unknown code yields an empty sequence, not null.
            var param = new
            {
                ConstructionPackageCode = constructionPackageCode,
            };

            // Dapper's Query buffers by default, so the rows have already been read when this
            // returns.
            return this.Connection.Query<ConstructionPackageConditionPathValidDBEntity>(query.ToString(), param);
        }

        #endregion

        #region Insert

        /// <summary>
        /// 一覧を登録します
        /// </summary>
        /// <param name="entities">一覧</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>影響を受けた行</returns>
        public Task<int> Insert(IList<ConstructionPackageConditionPathValidDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder query = new StringBuilder();

            query.Append("INSERT INTO M_ConstructionPackageConditionPathValids");
            // VALUES has no column list, so the parameters bind by position to the table's column
            // order. This order must match the table definition.
            query.Append(" VALUES(");
            query.Append(" @ConstructionPackageCode,");
            query.Append(" @ConditionCode)");

            // Dapper runs the statement once per list element, and the task yields the summed row
            // count. For example, 3 entities give 3. An empty list executes nothing and yields 0.
            return this.Connection.ExecuteAsync(query.ToString(), entities, this.Transaction, cancellationToken);
        }

        #endregion

    }
}
