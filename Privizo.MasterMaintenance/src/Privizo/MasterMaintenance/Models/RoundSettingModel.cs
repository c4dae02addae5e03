/*
 * Returns every rounding setting row, copied into a list inside the read callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 端数設定のモデル
    /// </summary>
    public class RoundSettingModel
    {
        public List<RoundSettingDBEntity> Get()
        {
            return ModelHelper.Read(connection => new RoundSettingDao(connection).Select().ToList());
        }
    }
}
