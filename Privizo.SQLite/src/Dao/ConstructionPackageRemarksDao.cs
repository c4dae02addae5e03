/*
 * Reads and bulk-writes the free-text remarks attached to construction packages in
 * M_ConstructionPackageRemarks. Each row holds a package code, a sequence number and the remark
 * text. Select returns the remarks of one package in sequence order. Insert passes a list to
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

    public class ConstructionPackageRemarksDao : BaseDao
    {
        public ConstructionPackageRemarksDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public ConstructionPackageRemarksDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        //------------
        // Select
        //------------

        /// <summary>
        /// 施工パッケージの備考を取得する。
        /// </summary>
        /// <param name="constructionPackageCode">施工パッケージコード</param>
        /// <returns>備考</returns>
        public IEnumerable<ConstructionPackageRemarksDBEntity> Select(string constructionPackageCode)
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" ConstructionPackageCode,");
            sql.Append(" ConstructionPackageRemarksSequence,");
            sql.Append(" Remarks AS Remarks");
            sql.Append(" FROM M_ConstructionPackageRemarks");
            sql.Append(" WHERE ConstructionPackageCode = @ConstructionPackageCode");
            // Sorting by ConstructionPackageRemarksSequence keeps the remark lines in their
            // numbered order. An unknown package code gives an empty sequence.
            sql.Append(" ORDER BY ConstructionPackageRemarksSequence");

            var param = new
            {
                ConstructionPackageCode = constructionPackageCode
            };

            // The code is bound as a parameter rather than spliced into the SQL text, so any
            // string value is matched literally.
            return Connection.Query<ConstructionPackageRemarksDBEntity>(sql.ToString(), param);
        }

        //------------
        // Insert
        //------------

        public Task<int> Insert(IList<ConstructionPackageRemarksDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_ConstructionPackageRemarks");
            // No column list is given, so the package code, sequence and text must follow the
            // table's column order.
            sql.Append(" VALUES(");
            sql.Append(" @ConstructionPackageCode,");
            sql.Append(" @ConstructionPackageRemarksSequence,");
            sql.Append(" @Remarks)");

            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
