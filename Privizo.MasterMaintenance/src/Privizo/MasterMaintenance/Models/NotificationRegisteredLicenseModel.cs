/*
 * Lists the licenses linked to one notification, with their remarks. It reads the product keys
 * linked to that notification and then keeps only the license remarks rows whose product key is
 * among them.
 */
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.Dao.Extensions;
using Privizo.MariaDB.DBEntities.Extensions;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// お知らせに紐付いているライセンスのモデル
    /// </summary>
    public class NotificationRegisteredLicenseModel
    {
        public IEnumerable<NotificationRegisteredLicenseDBEntity> Get(string notificationCode)
        {
            return ModelHelper.Read(connection =>
            {
                // The HashSet gives fast lookups and collapses any repeated product key. A linked
                // license that has no remarks row is not returned, because the result is built
                // only from remarks rows.
                var productKeys = new HashSet<string>(new NotificationToLicenseDao(connection).Select(notificationCode).Select(x => x.ProductKey));
                // ToList runs the filter while the connection opened by Read is still open.
                return new LicenseUserRemarksDao(connection).Select()
                    .Where(x => productKeys.Contains(x.ProductKey))
                    .Select(x => new NotificationRegisteredLicenseDBEntity { ProductKey = x.ProductKey, Remarks = x.Remarks })
                    .ToList();
            });
        }
    }
}
