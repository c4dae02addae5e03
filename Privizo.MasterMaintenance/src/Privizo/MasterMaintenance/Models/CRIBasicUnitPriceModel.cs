/*
 * Reads and writes the CRI basic unit price master, which has version rows keyed by year, month
 * and revision and district rows under each version. Every method creates its DAO on the
 * connection supplied by ModelHelper.Read or ModelHelper.Write and forwards its arguments
 * unchanged, keeping no state between calls. Version rows and district rows each have a list, an
 * insert and a delete, and the highest revision for a year and month can be read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// CRI基礎単価のモデル
    /// </summary>
    public class CRIBasicUnitPriceModel
    {
        public List<CRIBasicUnitPriceYearsDBEntity> GetCRIBasicUnitPriceYears()
        {
            return ModelHelper.Read(connection => new CRIBasicUnitPriceYearsDao(connection).Select());
        }

        public short GetCRIBasicUnitPriceYearsMaxRevision(string year, string month)
        {
            return ModelHelper.Read(connection => new CRIBasicUnitPriceYearsDao(connection).SelectMaxRevision(year, month));
        }

        public void EntryCRIBasicUnitPriceYears(CRIBasicUnitPriceYearsDBEntity entity)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new CRIBasicUnitPriceYearsDao(connection).Insert(entity);
            });
        }

        public void DeleteCRIBasicUnitPriceYears(string year, string month, short revision)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new CRIBasicUnitPriceYearsDao(connection).Delete(year, month, revision);
            });
        }

        public List<CRIBasicUnitPriceDistrictDBEntity> GetCRIBasicUnitPriceDistricts(string year, string month, short revision)
        {
            return ModelHelper.Read(connection => new CRIBasicUnitPriceDistrictDao(connection).Select(year, month, revision));
        }

        public void EntryCRIBasicUnitPriceDistrict(CRIBasicUnitPriceDistrictDBEntity entity)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new CRIBasicUnitPriceDistrictDao(connection).Insert(entity);
            });
        }

        /// <summary>
        /// The year, month and revision pick the version, and the district code narrows the delete
        /// to one district row inside it.
        /// </summary>
        public void DeleteCRIBasicUnitPriceDistrict(string year, string month, short revision, string districtCode)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new CRIBasicUnitPriceDistrictDao(connection).Delete(year, month, revision, districtCode);
            });
        }
    }
}
