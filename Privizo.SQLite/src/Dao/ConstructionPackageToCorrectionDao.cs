/*
 * Reads and bulk-writes the links between construction packages and correction codes in
 * C_ConstructionPackagesToCorrections. Each link carries a default setting and a default setting
 * value. SelectList returns all links of one package. Insert passes a list to
 * DaoExtension.ExecuteAsync with the DAO's transaction and a cancellation token. The correction
 * codes themselves are stored by CorrectionCodeDao.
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

    public class ConstructionPackageToCorrectionDao : BaseDao
    {
        public ConstructionPackageToCorrectionDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public ConstructionPackageToCorrectionDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        //------------
        // Select
        //------------

        /// <summary>
        /// 施工パッケージ補正関連付けリストを取得する。
        /// </summary>
        /// <param name="constructionPackageCode">施工パッケージコード</param>
        /// <returns>施工パッケージ補正関連付けリスト</returns>
        public IEnumerable<ConstructionPackageToCorrectionDBEntity> SelectList(string constructionPackageCode)
        {
            var sql = new StringBuilder();

            // Each column is aliased to its own name, so Dapper maps it onto the entity property
            // of that name. The rows are unordered, and a package with no links gives an empty
            // sequence.
            sql.Append("SELECT");
            sql.Append(" CCPTC.ConstructionPackageCode AS ConstructionPackageCode,");
            sql.Append(" CCPTC.CorrectionCode AS CorrectionCode,");
            sql.Append(" CCPTC.DefaultSetting AS DefaultSetting,");
            sql.Append(" CCPTC.DefaultSettingValue AS DefaultSettingValue");
            sql.Append(" FROM C_ConstructionPackagesToCorrections CCPTC");
            sql.Append(" WHERE CCPTC.ConstructionPackageCode = @ConstructionPackageCode");

            var param = new
            {
                ConstructionPackageCode = constructionPackageCode
            };

            return Connection.Query<ConstructionPackageToCorrectionDBEntity>(sql.ToString(), param);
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
        public Task<int> Insert(IList<ConstructionPackageToCorrectionDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();

            sql.Append("INSERT INTO C_ConstructionPackagesToCorrections");
            // Four values fill the table's columns by position: package code, correction code,
            // default setting, then default setting value.
            sql.Append(" VALUES(");
            sql.Append(" @ConstructionPackageCode,");
            sql.Append(" @CorrectionCode,");
            sql.Append(" @DefaultSetting,");
            sql.Append(" @DefaultSettingValue)");

            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
