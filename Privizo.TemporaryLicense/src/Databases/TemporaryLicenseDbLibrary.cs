/*
 * Reads and writes the single license row of the M_TemporaryLicenses table with Dapper, over the
 * connection that the base class opens. Select looks up a row by product key, and Insert replaces
 * the whole table with one row. The dates pass through as already encrypted strings, and this
 * class neither encrypts nor decrypts them.
 */
using Dapper;
using System.Linq;
using System.Text;

namespace Privizo.TemporaryLicense.Databases
{
    internal class TemporaryLicenseDbLibrary : BaseDbLibrary
    {
        #region メソッド

        /// <summary>
        /// 一時ライセンス用DBライブラリのコンストラクタ。
        /// </summary>
        /// <param name="filePath">DBファイルパス。</param>
        public TemporaryLicenseDbLibrary(string filePath) : base(new System.Data.SQLite.SQLiteConnectionStringBuilder { DataSource = filePath }.ToString())
        {
        }

        /// <summary>
        /// 一時ライセンス用DBライブラリのコンストラクタ。
        /// </summary>
        /// <param name="filePath">DBファイルパス。</param>
        /// <param name="password">パスワード。</param>
        public TemporaryLicenseDbLibrary(string filePath, string password) : base(new System.Data.SQLite.SQLiteConnectionStringBuilder { DataSource = filePath, Password = password }.ToString())
        {
        }

        /// <summary>
        /// データベースから一時ライセンス情報を取得します。
        /// </summary>
        /// <param name="productKey">プロダクトキー。</param>
        public TemporaryLicenseDbEntity? Select(string productKey)
        {
            var query = new StringBuilder();

            query.Append("SELECT");
            query.Append(" ProductKey,");
            query.Append(" EncryptedStartDate,");
            query.Append(" EncryptedEndDate");
            query.Append(" FROM M_TemporaryLicenses");
            query.Append(" WHERE ProductKey = @ProductKey");

            var param = new { ProductKey = productKey };

            // Dapper binds productKey as a parameter and maps the ProductKey, EncryptedStartDate
            // and EncryptedEndDate columns onto the entity members of the same names.
            var result = this.Connection.Query<TemporaryLicenseDbEntity>(query.ToString(), param);
            // If no row matches, the result is the default entity value rather than null, since
            // the entity is a value type. If more than one row matches, the call throws.
            var entity = result.SingleOrDefault();

            return entity;
        }

        /// <summary>
        /// データベースに一時ライセンス情報を格納します。
        /// </summary>
        /// <param name="entity">エンティティ。</param>
        public int Insert(TemporaryLicenseDbEntity entity)
        {
            // 一度データを削除
            var query = $"DELETE FROM M_TemporaryLicenses; INSERT INTO M_TemporaryLicenses VALUES( @ProductKey, @Start, @End );";

            // The property names must match @ProductKey, @Start and @End. The query deletes every
            // row first, so after a successful call the table holds one license. VALUES has no
            // column list, so the parameters must follow the table's column order.
            var parameter = new { ProductKey = entity.ProductKey, Start = entity.EncryptedStartDate, End = entity.EncryptedEndDate };

            // The call returns the affected-row count that Dapper reports for the combined
            // statement.
            return this.Connection.Execute(query, parameter);
        }

        #endregion メソッド
    }
}
