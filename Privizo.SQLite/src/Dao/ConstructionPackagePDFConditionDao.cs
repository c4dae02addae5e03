/*
 * Reads and bulk-writes the header rows of PDF matching conditions in
 * M_ConstructionPackagePDFConditions, one row per construction package code with its UpdateDate.
 * Select looks up a single package. Insert hands a whole list to DaoExtension.ExecuteAsync with
 * the DAO's transaction and a cancellation token. The detail rows for the same package code are
 * kept by ConstructionPackagePDFConditionDetailDao.
 */
namespace Privizo.SQLite.Dao
{
    using Dapper;
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public class ConstructionPackagePDFConditionDao : BaseDao
    {
        public ConstructionPackagePDFConditionDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public ConstructionPackagePDFConditionDao(SQLiteConnection connection, SQLiteTransaction transaction)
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
        public ConstructionPackagePDFConditionDBEntity Select(string constructionPackageCode)
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" ConstructionPackageCode,");
            sql.Append(" UpdateDate");
            sql.Append(" FROM M_ConstructionPackagePDFConditions");
            sql.Append(" WHERE ConstructionPackageCode = @ConstructionPackageCode");

            var param = new
            {
                ConstructionPackageCode = constructionPackageCode
            };

            // FirstOrDefault yields null when the package has no row. If several rows share the
            // code, the first row SQLite returns is used, because the query has no ORDER BY.
            return Connection.Query<ConstructionPackagePDFConditionDBEntity>(sql.ToString(), param).FirstOrDefault();
        }

        //------------
        // Insert
        //------------

        public Task<int> Insert(IList<ConstructionPackagePDFConditionDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_ConstructionPackagePDFConditions");
            // Without a column list, the two parameters fill the table columns by position:
            // package code first, UpdateDate second.
            sql.Append(" VALUES( ");
            sql.Append(" @ConstructionPackageCode,");
            sql.Append(" @UpdateDate)");

            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
