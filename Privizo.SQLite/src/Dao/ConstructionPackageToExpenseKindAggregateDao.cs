/*
 * Reads and bulk-writes the links between construction packages and expense kind aggregates in
 * C_ConstructionPackagesToExpenseKindAggregates, each link with a DefaultSetting value. SelectList
 * returns only the aggregate code and DefaultSetting of one package's links. It maps them onto
 * ExpenseKindAggregateSettingDBEntity rather than the link entity that Insert takes. Insert passes
 * a list to DaoExtension.ExecuteAsync with the DAO's transaction and a cancellation token.
 * ConstructionPackageToExpenseKindAggregateJoinedDao joins the same link table to the aggregate
 * names.
 */
namespace Privizo.SQLite.Dao
{
    using Dapper;
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public class ConstructionPackageToExpenseKindAggregateDao : BaseDao
    {
        public ConstructionPackageToExpenseKindAggregateDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public ConstructionPackageToExpenseKindAggregateDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        //------------
        // Select
        //------------

        /// <summary>
        /// 施工パッケージ工事種別集計関連付けリストを取得する。
        /// </summary>
        /// <param name="constructionPackageCode">施工パッケージコード</param>
        /// <returns>施工パッケージ工事種別集計関連付けリスト</returns>
        public IEnumerable<ExpenseKindAggregateSettingDBEntity> SelectList(string constructionPackageCode)
        {
            var sql = new StringBuilder();

            // The package code is used as a filter but not selected, since the result type holds
            // only the aggregate code and the setting. No ORDER BY is applied.
            sql.Append("SELECT");
            sql.Append(" CCPTEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            sql.Append(" CCPTEKA.DefaultSetting AS DefaultSetting");
            sql.Append(" FROM C_ConstructionPackagesToExpenseKindAggregates CCPTEKA");
            sql.Append(" WHERE CCPTEKA.ConstructionPackageCode = @ConstructionPackageCode");

            var param = new
            {
                ConstructionPackageCode = constructionPackageCode
            };

            return Connection.Query<ExpenseKindAggregateSettingDBEntity>(sql.ToString(), param);
        }

        //------------
        // Insert
        //------------

        /// <summary>
        /// 登録する（非同期処理）
        /// </summary>
        /// <param name="entities">リスト</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>登録件数</returns>
        public Task<int> Insert(IList<ConstructionPackageToExpenseKindAggregateDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();

            sql.Append("INSERT INTO C_ConstructionPackagesToExpenseKindAggregates");
            // The three values fill the table's columns by position: package code, aggregate code,
            // then default setting.
            sql.Append(" VALUES(");
            sql.Append(" @ConstructionPackageCode,");
            sql.Append(" @ExpenseKindAggregateCode,");
            sql.Append(" @DefaultSetting)");

            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
