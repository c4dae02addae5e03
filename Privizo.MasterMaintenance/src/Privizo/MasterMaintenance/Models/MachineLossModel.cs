/*
 * Thin data access for machine loss master data. Each method opens one ModelHelper read or write
 * and makes a single DAO call, passing its result back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 機械損料のモデル
    /// </summary>
    public class MachineLossModel
    {
        public List<MachineLossYearsDBEntity> GetMachineLossYears()
        {
            return ModelHelper.Read(connection => new MachineLossYearsDao(connection).Select());
        }

        /// <summary>
        /// Whatever the DAO's SelectMaxRevision yields for this year and month is returned as is.
        /// </summary>
        public short GetMachineLossYearsMaxRevision(string year, string month)
        {
            return ModelHelper.Read(connection => new MachineLossYearsDao(connection).SelectMaxRevision(year, month));
        }

        /// <summary>
        /// Entry and delete each run in their own Write call, so neither joins the other's unit of
        /// work.
        /// </summary>
        public void EntryMachineLossYears(MachineLossYearsDBEntity entity)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new MachineLossYearsDao(connection).Insert(entity);
            });
        }

        public void DeleteMachineLossYears(string year, string month, short revision)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new MachineLossYearsDao(connection).Delete(year, month, revision);
            });
        }

        /// <summary>
        /// Categories are scoped by year, month and revision, the same three values that the delete
        /// takes.
        /// </summary>
        public List<MachineLossCategoryDBEntity> GetMachineLossCategories(string year, string month, short revision)
        {
            return ModelHelper.Read(connection => new MachineLossCategoryDao(connection).Select(year, month, revision));
        }
    }
}
