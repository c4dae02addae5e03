/*
 * Reads and writes the ERA basic unit price master, which has version rows keyed by year, month
 * and revision and district rows under each version. Every method creates its DAO on the
 * connection from ModelHelper.Read or ModelHelper.Write and forwards its arguments unchanged, so
 * the class keeps no state. Version rows and district rows can each be listed, inserted and
 * deleted, and the highest revision for a year and month can be read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// ERA基礎単価のモデル
    /// </summary>
    public class ERABasicUnitPriceModel
    {
        public List<ERABasicUnitPriceYearsDBEntity> GetERABasicUnitPriceYears()
        {
            return ModelHelper.Read(connection => new ERABasicUnitPriceYearsDao(connection).Select());
        }

        public Int16 GetERABasicUnitPriceYearsMaxRevision(string year, string month)
        {
            return ModelHelper.Read(connection => new ERABasicUnitPriceYearsDao(connection).SelectMaxRevision(year, month));
        }

        public void EntryERABasicUnitPriceYears(ERABasicUnitPriceYearsDBEntity entity)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new ERABasicUnitPriceYearsDao(connection).Insert(entity);
            });
        }

        public void DeleteERABasicUnitPriceYears(string year, string month, short revision)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new ERABasicUnitPriceYearsDao(connection).Delete(year, month, revision);
            });
        }

        public List<ERABasicUnitPriceDistrictDBEntity> GetERABasicUnitPriceDistricts(string year, string month, short revision)
        {
            return ModelHelper.Read(connection => new ERABasicUnitPriceDistrictDao(connection).Select(year, month, revision));
        }

        public void EntryERABasicUnitPriceDistrict(ERABasicUnitPriceDistrictDBEntity entity)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new ERABasicUnitPriceDistrictDao(connection).Insert(entity);
            });
        }

        /// <summary>
        /// Year, month and revision select the version, and the district code limits the delete to
        /// that one district row.
        /// </summary>
        public void DeleteERABasicUnitPriceDistrict(string year, string month, short revision, string districtCode)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new ERABasicUnitPriceDistrictDao(connection).Delete(year, month, revision, districtCode);
            });
        }
    }
}
