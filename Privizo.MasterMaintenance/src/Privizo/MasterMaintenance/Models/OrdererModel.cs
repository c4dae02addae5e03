/*
 * Reads orderers, either all of them or only those for one license district code. The rows are
 * copied into a list while the connection from ModelHelper.Read is still open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 発注元のモデル
    /// </summary>
    public class OrdererModel
    {
        public List<OrdererDBEntity> Get()
        {
            return ModelHelper.Read(connection => new OrdererDao(connection).Select().ToList());
        }

        public List<OrdererDBEntity> Get(string licenseDistrictCode)
        {
            return ModelHelper.Read(connection => new OrdererDao(connection).Select(licenseDistrictCode).ToList());
        }
    }
}
