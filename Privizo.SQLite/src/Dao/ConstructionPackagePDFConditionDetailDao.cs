/*
 * Reads and bulk-writes the detail lines of PDF matching conditions in
 * M_ConstructionPackagePDFConditionDetails. A construction package code can have several lines,
 * each with a sequence number, a condition code, an item code and a title regex string. Select
 * returns all lines of one package ordered by ConditionSequence. Insert passes a list to
 * DaoExtension.ExecuteAsync with the DAO's transaction and a cancellation token. The header row
 * for the same package is kept by ConstructionPackagePDFConditionDao.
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

    public class ConstructionPackagePDFConditionDetailDao : BaseDao
    {
        public ConstructionPackagePDFConditionDetailDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public ConstructionPackagePDFConditionDetailDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        //------------
        // Select
        //------------

        /// <summary>
        /// 指定した施工パッケージに元づくPDF補正条件を取得する
        /// </summary>
        /// <param name="constructionPackageCode">施工パッケージコード</param>
        /// <returns>PDF補正条件</returns>
        public IEnumerable<ConstructionPackagePDFConditionDetailDBEntity> Select(string constructionPackageCode)
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" ConstructionPackageCode,");
            sql.Append(" ConditionSequence,");
            sql.Append(" ConditionCode,");
            sql.Append(" ConditionItemCode,");
            sql.Append(" ConditionTitleRegex");
            sql.Append(" FROM M_ConstructionPackagePDFConditionDetails");
            sql.Append(" WHERE ConstructionPackageCode = @ConstructionPackageCode");
            // Ordering by ConditionSequence gives callers the lines in sequence order; for
            // example, sequences stored as 3, 1, 2 come back as 1, 2, 3. A package code with no
            // lines yields an empty sequence, not null.
            sql.Append(" ORDER BY ConditionSequence");

            var param = new
            {
                ConstructionPackageCode = constructionPackageCode
            };

            // Dapper buffers the rows by default, so the returned sequence has already been read
            // when this method returns.
            return Connection.Query<ConstructionPackagePDFConditionDetailDBEntity>(sql.ToString(), param);
        }

        //------------
        // Insert
        //------------

        /// <summary>
        /// リストを登録する
        /// </summary>
        /// <param name="entities">リスト</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>登録件数</returns>
        public Task<int> Insert(IList<ConstructionPackagePDFConditionDetailDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_ConstructionPackagePDFConditionDetails");
            // The five parameters fill the table's columns by position, so their order here must
            // match the table definition.
            sql.Append(" VALUES(");
            sql.Append(" @ConstructionPackageCode,");
            sql.Append(" @ConditionSequence,");
            sql.Append(" @ConditionCode,");
            sql.Append(" @ConditionItemCode,");
            sql.Append(" @ConditionTitleRegex)");

            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
