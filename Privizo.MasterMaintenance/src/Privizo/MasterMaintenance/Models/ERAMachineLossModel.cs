/*
 * Reads and writes the ERA machine loss master, which has version rows keyed by year, month and
 * revision and district rows under each version. Each method builds a fresh DAO on the connection
 * passed in by ModelHelper.Read or ModelHelper.Write and forwards its arguments as they are.
 * Version rows and district rows can each be listed, inserted and deleted, and the highest
 * revision for a year and month can be read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// ERA機械損料のモデル
    /// </summary>
    public class ERAMachineLossModel
    {
        public List<ERAMachineLossYearsDBEntity> GetERAMachineLossYears()
        {
            return ModelHelper.Read(connection => new ERAMachineLossYearsDao(connection).Select());
        }

        public Int16 GetERAMachineLossYearsMaxRevision(string year, string month)
        {
            return ModelHelper.Read(connection => new ERAMachineLossYearsDao(connection).SelectMaxRevision(year, month));
        }

        public void EntryERAMachineLossYears(ERAMachineLossYearsDBEntity entity)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new ERAMachineLossYearsDao(connection).Insert(entity);
            });
        }

        public void DeleteERAMachineLossYears(string year, string month, short revision)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new ERAMachineLossYearsDao(connection).Delete(year, month, revision);
            });
        }

        public List<ERAMachineLossDistrictDBEntity> GetERAMachineLossDistricts(string year, string month, short revision)
        {
            return ModelHelper.Read(connection => new ERAMachineLossDistrictDao(connection).Select(year, month, revision));
        }

        public void EntryERAMachineLossDistrict(ERAMachineLossDistrictDBEntity entity)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new ERAMachineLossDistrictDao(connection).Insert(entity);
            });
        }

        /// <summary>
        /// The version key picks the version, and the district code restricts the delete to a
        /// single district row within it.
        /// </summary>
        public void DeleteERAMachineLossDistrict(string year, string month, short revision, string districtCode)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new ERAMachineLossDistrictDao(connection).Delete(year, month, revision, districtCode);
            });
        }
    }
}
