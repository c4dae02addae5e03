/*
 * Reads and bulk-writes supplied-goods selection settings in
 * M_ConstructionPackageSuppliedGoodsSelections. Each row ties a construction package code and a
 * constitution sequence to a constitution item key, an expense kind aggregate code and a selection
 * formula string. Select returns all rows for one package. Insert passes a list to
 * DaoExtension.ExecuteAsync with the DAO's transaction and a cancellation token.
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

    public class ConstructionPackageSuppliedGoodsSelectionDao : BaseDao
    {
        public ConstructionPackageSuppliedGoodsSelectionDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public ConstructionPackageSuppliedGoodsSelectionDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        //------------
        // Select
        //------------

        /// <summary>
        /// 指定した施工パッケージに元づく支給選択設定を取得する
        /// </summary>
        /// <param name="constructionPackageCode">施工パッケージコード</param>
        /// <returns>支給選択設定</returns>
        public IEnumerable<ConstructionPackageSuppliedGoodsSelectionDBEntity> Select(string constructionPackageCode)
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" MCPSGS.ConstructionPackageCode,");
            sql.Append(" MCPSGS.ConstitutionSequence,");
            sql.Append(" MCPSGS.ConstitutionItemKey,");
            sql.Append(" MCPSGS.ExpenseKindAggregateCode,");
            sql.Append(" MCPSGS.SelectionFormula");
            sql.Append(" FROM M_ConstructionPackageSuppliedGoodsSelections MCPSGS");
            // There is no ORDER BY, so rows are not guaranteed to come back in
            // ConstitutionSequence order, and callers that depend on order must sort. An unknown
            // package code yields an empty sequence.
            sql.Append(" WHERE MCPSGS.ConstructionPackageCode = @ConstructionPackageCode");

            var param = new
            {
                ConstructionPackageCode = constructionPackageCode
            };

            return Connection.Query<ConstructionPackageSuppliedGoodsSelectionDBEntity>(sql.ToString(), param);
        }

        //------------
        // Insert
        //------------

        public Task<int> Insert(IList<ConstructionPackageSuppliedGoodsSelectionDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_ConstructionPackageSuppliedGoodsSelections");
            // The five parameters fill the table's columns by position, with the package code
            // first and the selection formula last.
            sql.Append(" VALUES( ");
            sql.Append(" @ConstructionPackageCode,");
            sql.Append(" @ConstitutionSequence,");
            sql.Append(" @ConstitutionItemKey,");
            sql.Append(" @ExpenseKindAggregateCode,");
            sql.Append(" @SelectionFormula)");

            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
