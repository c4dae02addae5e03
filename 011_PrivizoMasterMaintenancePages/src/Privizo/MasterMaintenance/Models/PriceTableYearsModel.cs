using System;
using System.Collections.Generic;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 代価表年月のモデル
    /// </summary>
    public class PriceTableYearsModel
    {
        public List<PriceTableYearsDBEntity> GetPriceTableYears()
        {
            return ModelHelper.Read(connection => new PriceTableYearsDao(connection).Select());
        }

        public short GetPriceTableYearsMaxRevision(string year, string month)
        {
            return ModelHelper.Read(connection => new PriceTableYearsDao(connection).SelectMaxRevision(year, month));
        }

        public void Insert(string year, string month, short revision, int userCode, DateTime now)
        {
            ModelHelper.Write((connection, transaction) => new PriceTableYearsDao(connection).Insert(new PriceTableYearsDBEntity
            {
                PriceTableYear = year,
                PriceTableMonth = month,
                PriceTableRevision = revision,
                Enabled = true,
                UpdateUserCode = userCode,
                UpdateTimestamp = now,
            }));
        }

        public void Delete(string year, string month, short revision)
        {
            ModelHelper.Write((connection, transaction) => new PriceTableYearsDao(connection).Delete(year, month, revision));
        }
    }
}
