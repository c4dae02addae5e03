/*
 * Fetches notifications for a product key. The member is named productKey after the parameter, so
 * renaming the parameter changes the request.
 */
using Privizo.WebAPI.Entities.Notifications;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class NotificationConnection : ConnectionBase
    {
        public Task<IList<NotificationEntity>> GetNotifications(string productKey)
        {
            return Get<IList<NotificationEntity>>(this.WebApi("Notification/GetNotifications"),
                new
                {
                    productKey
                });
        }
    }
}
