/*
 * Reads the round settings for one orderer code into a list before ModelHelper.Read disposes the
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 発注元の端数設定のモデル
    /// </summary>
    public class OrdererToRoundSettingModel
    {
        public List<OrdererToRoundSettingDBEntity> Get(string ordererCode)
        {
            return ModelHelper.Read(connection => new OrdererToRoundSettingDao(connection).Select(ordererCode).ToList());
        }
    }
}
