/*
 * Reads, adds and removes rows of the C_NotificationsToLicenses link table, which pairs a
 * notification code with a product key, through the Connection inherited from BaseDao. Each method
 * builds its SQL text in a StringBuilder and hands it to Dapper together with an anonymous object
 * whose property names match the @ placeholders, so values travel as bound parameters rather than
 * being pasted into the SQL text. The methods share no state beyond that connection and can be
 * called in any order.
 */
using System.Linq;
using System.Text;

using Dapper;

using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// お知らせとライセンスマスタのデータアクセスオブジェクトクラスです。
    /// </summary>
    public sealed class NotificationToLicenseDao : BaseDao
    {
        /// <summary>
        /// お知らせとライセンスマスタのデータアクセスオブジェクトクラスのデフォルトコンストラクタです。
        /// </summary>
        /// <param name="connection">
        /// データベースとの接続を表す MySqlConnection インスタンスです。
        /// </param>
        public NotificationToLicenseDao(MySqlConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// お知らせとライセンスマスタのSELECT文を発行します。
        /// </summary>
        /// <param name="notificationCode">
        /// お知らせコードです。
        /// </param>
        /// <returns>
        /// お知らせとライセンスマスタのテーブルのレコードです。
        /// </returns>
        public System.Collections.Generic.IEnumerable<NotificationToLicenseDBEntity> Select(string notificationCode)
        {
            // Returns every product key linked to one notification code; a code with no links
            // yields an empty array, not null.
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" NotificationCode,");
            query.Append(" ProductKey");
            query.Append(" FROM C_NotificationsToLicenses");
            query.Append(" WHERE NotificationCode = @NotificationCode");

            var parameters = new
            {
                NotificationCode = notificationCode
            };

            // ToArray forces the whole result to be read before the method returns, so the caller
            // receives a finished array rather than a deferred sequence.
            return Connection.Query<NotificationToLicenseDBEntity>(query.ToString(), parameters).ToArray();
        }

        /// <summary>
        /// お知らせとライセンスマスタのINSERT文を発行します。
        /// </summary>
        /// <param name="dbEntity">
        /// お知らせとライセンスマスタに対応したエンティティです。
        /// </param>
        /// <returns>
        /// 変更行数です。
        /// </returns>
        public int Insert(NotificationToLicenseDBEntity dbEntity)
        {
            var query = new StringBuilder();
            query.Append("INSERT INTO C_NotificationsToLicenses");
            // The VALUES list names no columns, so the two parameters fill the table's columns by
            // position: NotificationCode first, then ProductKey.
            query.Append(" VALUES(");
            query.Append(" @NotificationCode,");
            query.Append(" @ProductKey)");

            var parameters = new
            {
                NotificationCode = dbEntity.NotificationCode,
                ProductKey       = dbEntity.ProductKey
            };

            return Connection.Execute(query.ToString(), parameters);
        }

        /// <summary>
        /// お知らせとライセンスマスタのDELETE文を発行します。
        /// </summary>
        /// <param name="notificationCode">
        /// お知らせコードです。
        /// </param>
        /// <param name="productKey">
        /// プロダクトキーです。
        /// </param>
        /// <returns>
        /// 変更行数です。
        /// </returns>
        public int Delete(string notificationCode, string productKey)
        {
            // Removes only the pairing that matches both codes, leaving other products linked to
            // the same notification in place; the returned count is 0 when no such row exists.
            var query = new StringBuilder();
            query.Append("DELETE FROM C_NotificationsToLicenses");
            query.Append(" WHERE NotificationCode = @NotificationCode");
            query.Append(" AND ProductKey = @ProductKey");

            var parameters = new
            {
                NotificationCode = notificationCode,
                ProductKey       = productKey
            };

            return Connection.Execute(query.ToString(), parameters);
        }
    }
}
