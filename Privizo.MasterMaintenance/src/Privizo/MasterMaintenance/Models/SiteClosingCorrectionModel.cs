/*
 * Manages site closing correction versions and reads their details. A version is a year, month and
 * revision. The version lists orderer categories, and each detail query also needs an orderer
 * category code. Only the version table is written here. Entry and delete go through
 * ModelHelper.Write, and exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 現場閉所補正のモデル
    /// </summary>
    public class SiteClosingCorrectionModel
    {
        /// <summary>
        /// ToList runs inside the read callback, so the returned list never has to be enumerated
        /// after ModelHelper.Read is done. The same holds for every list getter in this class.
        /// </summary>
        public List<SiteClosingCorrectionYearsDBEntity> GetSiteClosingCorrectionYears()
        {
            return ModelHelper.Read(connection => new SiteClosingCorrectionYearsDao(connection).Select().ToList());
        }

        /// <summary>
        /// Returns what the DAO's SelectMaxRevision gives for this year and month.
        /// </summary>
        public short GetSiteClosingCorrectionMaxRevision(string year, string month)
        {
            return ModelHelper.Read(connection => new SiteClosingCorrectionYearsDao(connection).SelectMaxRevision(year, month));
        }

        /// <summary>
        /// Inserts the version row as given, with no fields filled in here.
        /// </summary>
        public void EntrySiteClosingCorrectionYears(SiteClosingCorrectionYearsDBEntity entity)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new SiteClosingCorrectionYearsDao(connection).Insert(entity);
            });
        }

        /// <summary>
        /// Deletes only the version row. The categories, corrections, accomplishes, kinds and rates
        /// under it are not touched by this call.
        /// </summary>
        public void DeleteSiteClosingCorrectionYears(string year, string month, short revision)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new SiteClosingCorrectionYearsDao(connection).Delete(year, month, revision);
            });
        }

        /// <summary>
        /// Lists the orderer categories stored under one version. Their codes are the fourth key
        /// for the six detail getters below.
        /// </summary>
        public List<SiteClosingCorrectionOrdererCategoryDBEntity> GetSiteClosingCorrectionOrdererCategories(string year, string month, short revision)
        {
            return ModelHelper.Read(connection => new SiteClosingCorrectionOrdererCategoryDao(connection).Select(year, month, revision).ToList());
        }

        public List<SiteClosingCorrectionDBEntity> GetSiteClosingCorrections(string year, string month, short revision, string ordererCategoryCode)
        {
            return ModelHelper.Read(connection => new SiteClosingCorrectionDao(connection).Select(year, month, revision, ordererCategoryCode).ToList());
        }

        /// <summary>
        /// The six detail getters from here on all filter on the same four keys: year, month,
        /// revision and orderer category code.
        /// </summary>
        public List<SiteClosingCorrectionAccomplishDBEntity> GetSiteClosingCorrectionAccomplishes(string year, string month, short revision, string ordererCategoryCode)
        {
            return ModelHelper.Read(connection => new SiteClosingCorrectionAccomplishDao(connection).Select(year, month, revision, ordererCategoryCode).ToList());
        }

        public List<SiteClosingCorrectionKindDBEntity> GetSiteClosingCorrectionKinds(string year, string month, short revision, string ordererCategoryCode)
        {
            return ModelHelper.Read(connection => new SiteClosingCorrectionKindDao(connection).Select(year, month, revision, ordererCategoryCode).ToList());
        }

        public List<SiteClosingCorrectionRateDBEntity> GetSiteClosingCorrectionRates(string year, string month, short revision, string ordererCategoryCode)
        {
            return ModelHelper.Read(connection => new SiteClosingCorrectionRateDao(connection).Select(year, month, revision, ordererCategoryCode).ToList());
        }

        public List<SiteClosingBasicUnitPriceCorrectionDBEntity> GetSiteClosingBasicUnitPriceCorrections(string year, string month, short revision, string ordererCategoryCode)
        {
            return ModelHelper.Read(connection => new SiteClosingBasicUnitPriceCorrectionDao(connection).Select(year, month, revision, ordererCategoryCode).ToList());
        }

        public List<SiteClosingExpenseCorrectionDBEntity> GetSiteClosingExpenseCorrections(string year, string month, short revision, string ordererCategoryCode)
        {
            return ModelHelper.Read(connection => new SiteClosingExpenseCorrectionDao(connection).Select(year, month, revision, ordererCategoryCode).ToList());
        }
    }
}
