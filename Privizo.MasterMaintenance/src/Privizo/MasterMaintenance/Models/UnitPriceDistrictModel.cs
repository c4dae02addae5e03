/*
 * Reads unit price districts, either all of them or only those for one orderer code. Each result
 * is copied into a list inside the read callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 単価地区のモデル
    /// </summary>
    public class UnitPriceDistrictModel
    {
        public List<UnitPriceDistrictDBEntity> Get()
        {
            return ModelHelper.Read(connection => new UnitPriceDistrictDao(connection).Select().ToList());
        }

        public List<UnitPriceDistrictDBEntity> Get(string ordererCode)
        {
            return ModelHelper.Read(connection => new UnitPriceDistrictDao(connection).Select(ordererCode).ToList());
        }
    }
}
