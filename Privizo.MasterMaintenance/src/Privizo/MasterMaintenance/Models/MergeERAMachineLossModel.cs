/*
 * Rebuilds two masters from one ERA machine loss period in a single transaction. First it rebuilds
 * the machine loss master (loss, detail and hierarchy) under its own year, month, revision and
 * category code. Then it rebuilds the basic unit price master (price, detail and hierarchy) under
 * a separate key. Each half deletes its three tables for its target key, inserts hierarchy
 * category levels 1 to 4 and then the loss entries, and finally inserts the main rows and the
 * details. Both halves read the same ERA year, month, revision and district, so the two masters
 * come from the same source data. A failure anywhere leaves the transaction uncommitted, so
 * neither master is left half rebuilt.
 */
using System;
using Privizo.MariaDB.Dao;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// ERA機械損料を機械損料マスタと基礎単価にマージするモデル
    /// </summary>
    public class MergeERAMachineLossModel
    {
        /// <summary>
        /// 機械損料（損料・明細・階層）と基礎単価（単価・明細・階層）をERA機械損料から作り直します（一つのトランザクション）。
        /// </summary>
        public void Merge(string machineLossYear, string machineLossMonth, short machineLossRevision, string machineLossCategoryCode,
            string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode,
            string eraYear, string eraMonth, short eraRevision, string eraDistrictCode, DateTime updateDate, int userCode)
        {
            // The timestamp is taken once, before the transaction starts, so every row written by
            // this call in both masters carries the same update time. The caller's updateDate is a
            // separate value and is not used for this stamp.
            var now = DateTime.Now;
            ModelHelper.Write((connection, transaction) =>
            {
                var lossDao = new MachineLossDao(connection);
                var lossDetailDao = new MachineLossDetailDao(connection);
                var lossHierarchyDao = new MachineLossHierarchyDao(connection);
                // All three deletes use only the machine loss target key, so rows of other periods
                // or categories stay in place.
                lossDao.Delete(machineLossYear, machineLossMonth, machineLossRevision, machineLossCategoryCode);
                lossDetailDao.Delete(machineLossYear, machineLossMonth, machineLossRevision, machineLossCategoryCode);
                lossHierarchyDao.Delete(machineLossYear, machineLossMonth, machineLossRevision, machineLossCategoryCode);
                // The hierarchy is filled from category level 1 down to level 4, then the loss
                // entries, before the loss and detail rows are inserted.
                lossHierarchyDao.InsertFromERAMachineLossCategories1(machineLossYear, machineLossMonth, machineLossRevision, machineLossCategoryCode, eraYear, eraMonth, eraRevision, eraDistrictCode, userCode, now);
                lossHierarchyDao.InsertFromERAMachineLossCategories2(machineLossYear, machineLossMonth, machineLossRevision, machineLossCategoryCode, eraYear, eraMonth, eraRevision, eraDistrictCode, userCode, now);
                lossHierarchyDao.InsertFromERAMachineLossCategories3(machineLossYear, machineLossMonth, machineLossRevision, machineLossCategoryCode, eraYear, eraMonth, eraRevision, eraDistrictCode, userCode, now);
                lossHierarchyDao.InsertFromERAMachineLossCategories4(machineLossYear, machineLossMonth, machineLossRevision, machineLossCategoryCode, eraYear, eraMonth, eraRevision, eraDistrictCode, userCode, now);
                lossHierarchyDao.InsertFromERAMachineLosses(machineLossYear, machineLossMonth, machineLossRevision, machineLossCategoryCode, eraYear, eraMonth, eraRevision, eraDistrictCode, userCode, now);
                lossDao.InsertFromERAMachineLosses(machineLossYear, machineLossMonth, machineLossRevision, machineLossCategoryCode, eraYear, eraMonth, eraRevision, eraDistrictCode, userCode, now);
                lossDetailDao.InsertFromERAMachineLossDetails(machineLossYear, machineLossMonth, machineLossRevision, machineLossCategoryCode, eraYear, eraMonth, eraRevision, eraDistrictCode, userCode, now);

                // The second half uses the basic unit price key for its deletes and inserts, but
                // it still reads from the ERA key used above.
                var priceDao = new BasicUnitPriceDao(connection);
                var priceDetailDao = new BasicUnitPriceDetailDao(connection);
                var priceHierarchyDao = new BasicUnitPriceHierarchyDao(connection);
                priceDao.Delete(basicUnitPriceYear, basicUnitPriceMonth, basicUnitPriceRevision, basicUnitPriceCategoryCode);
                priceDetailDao.Delete(basicUnitPriceYear, basicUnitPriceMonth, basicUnitPriceRevision, basicUnitPriceCategoryCode);
                priceHierarchyDao.Delete(basicUnitPriceYear, basicUnitPriceMonth, basicUnitPriceRevision, basicUnitPriceCategoryCode);
                priceHierarchyDao.InsertFromERAMachineLossCategories1(basicUnitPriceYear, basicUnitPriceMonth, basicUnitPriceRevision, basicUnitPriceCategoryCode, eraYear, eraMonth, eraRevision, eraDistrictCode, userCode, now);
                priceHierarchyDao.InsertFromERAMachineLossCategories2(basicUnitPriceYear, basicUnitPriceMonth, basicUnitPriceRevision, basicUnitPriceCategoryCode, eraYear, eraMonth, eraRevision, eraDistrictCode, userCode, now);
                priceHierarchyDao.InsertFromERAMachineLossCategories3(basicUnitPriceYear, basicUnitPriceMonth, basicUnitPriceRevision, basicUnitPriceCategoryCode, eraYear, eraMonth, eraRevision, eraDistrictCode, userCode, now);
                priceHierarchyDao.InsertFromERAMachineLossCategories4(basicUnitPriceYear, basicUnitPriceMonth, basicUnitPriceRevision, basicUnitPriceCategoryCode, eraYear, eraMonth, eraRevision, eraDistrictCode, userCode, now);
                priceHierarchyDao.InsertFromERAMachineLosses(basicUnitPriceYear, basicUnitPriceMonth, basicUnitPriceRevision, basicUnitPriceCategoryCode, eraYear, eraMonth, eraRevision, eraDistrictCode, userCode, now);
                priceDao.InsertFromERAMachineLosses(basicUnitPriceYear, basicUnitPriceMonth, basicUnitPriceRevision, basicUnitPriceCategoryCode, eraYear, eraMonth, eraRevision, eraDistrictCode, userCode, now);
                // This detail insert is the only call that receives updateDate. Its argument order
                // differs from the other calls: updateDate comes before userCode, followed by the
                // shared timestamp.
                priceDetailDao.InsertFromERAMachineLosses(basicUnitPriceYear, basicUnitPriceMonth, basicUnitPriceRevision, basicUnitPriceCategoryCode, eraYear, eraMonth, eraRevision, eraDistrictCode, updateDate, userCode, now);
            });
        }
    }
}
