/*
 * Returns the notification entities read through NotificationDao on a connection opened by
 * ModelHelper.Read, which disposes that connection when the call returns.
 */
using System.Collections.Generic;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// お知らせのモデル
    /// </summary>
    public class NotificationModel
    {
        public IEnumerable<NotificationDBEntity> Get()
        {
            return ModelHelper.Read(connection => new NotificationDao(connection).Select());
        }
    }
}
