/*
 * Reads aggregate data through ModelHelper.Read. One method returns the rows from
 * BasicUnitPriceAggregateDao's parameterless Select, the other those from
 * OriginalBasicUnitPriceToAggregateDao. Each result is turned into a list inside the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 基礎単価集計分類のモデル
    /// </summary>
    public class BasicUnitPriceAggregateModel
    {
        public List<BasicUnitPriceAggregateDBEntity> GetBasicUnitPriceAggregates()
        {
            return ModelHelper.Read(connection => new BasicUnitPriceAggregateDao(connection).Select().ToList());
        }

        public List<OriginalBasicUnitPriceToAggregateDBEntity> GetOriginalBasicUnitPricesToAggregates()
        {
            return ModelHelper.Read(connection => new OriginalBasicUnitPriceToAggregateDao(connection).Select().ToList());
        }
    }
}
