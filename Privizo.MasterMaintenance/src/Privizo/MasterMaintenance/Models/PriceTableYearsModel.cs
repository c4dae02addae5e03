/*
 * Keeps the list of price table year, month and revision entries and their highest revision per
 * year and month. Adding or removing an entry also adds or removes the matching entry in the
 * yardstick, machine operation and construction package year tables. Each change to the four
 * tables is made inside one ModelHelper.Write callback.
 */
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

        /// <summary>
        /// Returns what PriceTableYearsDao.SelectMaxRevision gives for this year and month.
        /// </summary>
        public short GetPriceTableYearsMaxRevision(string year, string month)
        {
            return ModelHelper.Read(connection => new PriceTableYearsDao(connection).SelectMaxRevision(year, month));
        }

        /// <summary>
        /// The new entry is always enabled, and it is stamped with the given user code and time.
        /// </summary>
        public void Insert(string year, string month, short revision, int userCode, DateTime now)
        {
            var entity = new PriceTableYearsDBEntity
            {
                PriceTableYear = year,
                PriceTableMonth = month,
                PriceTableRevision = revision,
                Enabled = true,
                UpdateUserCode = userCode,
                UpdateTimestamp = now,
            };

            // 代価表の年月は歩掛・機械運転・施工パッケージの年月でもある
            ModelHelper.Write((connection, transaction) =>
            {
                // The price table row is inserted first. Each of the next three rows is derived
                // from the same entity, so all four tables share one year, month and revision key.
                new PriceTableYearsDao(connection).Insert(entity);
                new YardstickYearsDao(connection).Insert(entity.ToYardstickYearsEntity());
                new MachineOperationYearsDao(connection).Insert(entity.ToMachineOperationYearsEntity());
                new ConstructionPackageYearsDao(connection).Insert(entity.ToConstructionPackageYearsEntity());
            });
        }

        /// <summary>
        /// Deletes by the same three-part key from the same four tables, in the same order as
        /// Insert.
        /// </summary>
        public void Delete(string year, string month, short revision)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new PriceTableYearsDao(connection).Delete(year, month, revision);
                new YardstickYearsDao(connection).Delete(year, month, revision);
                new MachineOperationYearsDao(connection).Delete(year, month, revision);
                new ConstructionPackageYearsDao(connection).Delete(year, month, revision);
            });
        }
    }
}
