/*
 * Adds or removes one link between a notification code and a product key. Each call runs in its
 * own transaction from ModelHelper.Write, which commits when the DAO call returns. The transaction
 * argument is not passed to the DAO; the DAO works on the same connection.
 */
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// お知らせとライセンスの紐付けのモデル
    /// </summary>
    public class NotificationToLicenseModel
    {
        public void Insert(string notificationCode, string productKey)
        {
            ModelHelper.Write((connection, transaction) =>
                new NotificationToLicenseDao(connection).Insert(new NotificationToLicenseDBEntity { NotificationCode = notificationCode, ProductKey = productKey }));
        }

        public void Delete(string notificationCode, string productKey)
        {
            ModelHelper.Write((connection, transaction) => new NotificationToLicenseDao(connection).Delete(notificationCode, productKey));
        }
    }
}
