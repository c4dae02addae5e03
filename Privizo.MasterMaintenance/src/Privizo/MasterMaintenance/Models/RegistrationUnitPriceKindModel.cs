/*
 * Reads and replaces everything linked to one unit price kind, identified by district, year, month
 * and revision. The constructor fixes that key, and every getter and every delete uses it. The
 * usual order is to load the current links with the getters, warn about empty ones with
 * CheckEnableEntityUnitKind, and then save with EntryUnitPriceKind. EntryUnitPriceKind deletes and
 * reinserts nine link tables inside one ModelHelper.Write callback. Errors from the save come back
 * as messages on a ModelResult, not as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 単価区分（単価地区・単価年月に使うマスタの版）登録のモデル
    /// </summary>
    public class RegistrationUnitPriceKindModel
    {
        /// <summary>
        /// The district, year, month and revision fields form the key that every query and delete
        /// in this class filters on. They are fixed for the life of the instance, so working on
        /// another unit price kind needs a new model.
        /// </summary>
        private readonly string district;
        private readonly string year;
        private readonly string month;
        private readonly short revision;

        public RegistrationUnitPriceKindModel(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision)
        {
            district = unitPriceDistrictCode;
            year = unitPriceYear;
            month = unitPriceMonth;
            revision = unitPriceRevision;
        }

        /// <summary>
        /// The five list getters call ToList inside the read callback, so rows are materialised
        /// before ModelHelper.Read returns.
        /// </summary>
        public List<UnitPriceKindToBasicUnitPriceDBEntity> GetUnitPriceKindsToBasicUnitPrices() => Read(c => new UnitPriceKindToBasicUnitPriceDao(c).Select(district, year, month, revision).ToList());

        /// <summary>
        /// The price table standard links are read here but are not part of the nine collections
        /// that EntryUnitPriceKind replaces.
        /// </summary>
        public List<UnitPriceKindToPriceTableStandardDBEntity> GetUnitPriceKindsToPriceTableStandards() => Read(c => new UnitPriceKindToPriceTableStandardDao(c).Select(district, year, month, revision).ToList());

        public List<UnitPriceKindToPriceTableDBEntity> GetUnitPriceKindsToPriceTables() => Read(c => new UnitPriceKindToPriceTableDao(c).Select(district, year, month, revision).ToList());

        public List<UnitPriceKindToExpenseKindDBEntity> GetUnitPriceKindsToExpenseKinds() => Read(c => new UnitPriceKindToExpenseKindDao(c).Select(district, year, month, revision).ToList());

        public List<UnitPriceKindToReportDBEntity> GetUnitPriceKindsToReports() => Read(c => new UnitPriceKindToReportDao(c).Select(district, year, month, revision).ToList());

        /// <summary>
        /// Each of the remaining five getters returns a single entity, not a list. Before such a
        /// result is passed to CheckEnableEntityUnitKind or EntryUnitPriceKind, it has to be
        /// wrapped in a sequence.
        /// </summary>
        public UnitPriceKindToMachineLossDBEntity GetUnitPriceKindsToMachineLosses() => Read(c => new UnitPriceKindToMachineLossDao(c).Select(district, year, month, revision));

        public UnitPriceKindToStackAreaDBEntity GetUnitPriceKindsToStackAreas() => Read(c => new UnitPriceKindToStackAreaDao(c).Select(district, year, month, revision));

        public UnitPriceKindToCorrectionDBEntity GetUnitPriceKindsToCorrections() => Read(c => new UnitPriceKindToCorrectionDao(c).Select(district, year, month, revision));

        public UnitPriceKindToSiteClosingCorrectionDBEntity GetUnitPriceKindsToSiteClosingCorrections() => Read(c => new UnitPriceKindToSiteClosingCorrectionDao(c).Select(district, year, month, revision));

        public UnitPriceKindToExpenseKindAggregateDBEntity GetUnitPriceKindsToExpenseKindAggregates() => Read(c => new UnitPriceKindToExpenseKindAggregateDao(c).Select(district, year, month, revision));

        /// <summary>
        /// Forwards to ModelHelper.Read with the connection typed as a MySqlConnection, which keeps
        /// the getters above short.
        /// </summary>
        private static T Read<T>(Func<MySql.Data.MySqlClient.MySqlConnection, T> func) => ModelHelper.Read(func);

        /// <summary>
        /// 未設定の項目があれば、その一覧を返します（登録前の警告）。
        /// </summary>
        public ModelResult CheckEnableEntityUnitKind(
            IEnumerable<UnitPriceKindToBasicUnitPriceDBEntity> basicUnitPrices,
            IEnumerable<UnitPriceKindToMachineLossDBEntity> machineLosses,
            IEnumerable<UnitPriceKindToPriceTableDBEntity> priceTables,
            IEnumerable<UnitPriceKindToExpenseKindDBEntity> expenseKinds,
            IEnumerable<UnitPriceKindToStackAreaDBEntity> stackAreas,
            IEnumerable<UnitPriceKindToCorrectionDBEntity> corrections,
            IEnumerable<UnitPriceKindToSiteClosingCorrectionDBEntity> siteClosingCorrections,
            IEnumerable<UnitPriceKindToExpenseKindAggregateDBEntity> expenseKindAggregates,
            IEnumerable<UnitPriceKindToReportDBEntity> reports)
        {
            // Each collection that is null or has no items adds one message. For example, if
            // machineLosses is null and reports is empty, the result holds two messages, one
            // naming machine losses and one naming reports. When every collection has at least one
            // item, no message is added.
            var result = new ModelResult();
            void Check<T>(IEnumerable<T> items, string name)
            {
                if (items == null || !items.Any())
                {
                    result.Add($"{name}が設定されていません");
                }
            }
            Check(basicUnitPrices, "基礎単価");
            Check(machineLosses, "機械損料");
            Check(priceTables, "代価表");
            Check(expenseKinds, "経費区分");
            Check(stackAreas, "積上領域");
            Check(corrections, "補正");
            Check(siteClosingCorrections, "現場閉所補正");
            Check(expenseKindAggregates, "経費区分集計");
            Check(reports, "帳票");
            return result;
        }

        /// <summary>
        /// 単価区分の9つの紐付けを、一つのトランザクションで置き換えます（エラーは結果に入れて返します）。
        /// </summary>
        public ModelResult EntryUnitPriceKind(
            IEnumerable<UnitPriceKindToBasicUnitPriceDBEntity> basicUnitPrices,
            IEnumerable<UnitPriceKindToMachineLossDBEntity> machineLosses,
            IEnumerable<UnitPriceKindToPriceTableDBEntity> priceTables,
            IEnumerable<UnitPriceKindToExpenseKindDBEntity> expenseKinds,
            IEnumerable<UnitPriceKindToStackAreaDBEntity> stackAreas,
            IEnumerable<UnitPriceKindToCorrectionDBEntity> corrections,
            IEnumerable<UnitPriceKindToSiteClosingCorrectionDBEntity> siteClosingCorrections,
            IEnumerable<UnitPriceKindToExpenseKindAggregateDBEntity> expenseKindAggregates,
            IEnumerable<UnitPriceKindToReportDBEntity> reports)
        {
            // Each of the nine tables is handled in the same way: delete this kind's rows, then
            // insert the given entities. Because the delete comes first, rows with the same keys
            // as the old ones can be inserted again.
            var result = new ModelResult();
            try
            {
                // The entities are inserted exactly as given. Their own key values are not
                // compared with this model's district, year, month and revision. The caller has to
                // make sure they match, or the new rows will sit under a different key while this
                // key's rows are deleted.
                ModelHelper.Write((c, transaction) =>
                {
                    var basicUnitPriceDao = new UnitPriceKindToBasicUnitPriceDao(c);
                    basicUnitPriceDao.Delete(district, year, month, revision);
                    // Passing a null collection makes this foreach throw. The exception is then
                    // reported through the catch below, like any DAO error.
                    foreach (var entity in basicUnitPrices) basicUnitPriceDao.Insert(entity);

                    var machineLossDao = new UnitPriceKindToMachineLossDao(c);
                    machineLossDao.Delete(district, year, month, revision);
                    foreach (var entity in machineLosses) machineLossDao.Insert(entity);

                    var priceTableDao = new UnitPriceKindToPriceTableDao(c);
                    priceTableDao.Delete(district, year, month, revision);
                    foreach (var entity in priceTables) priceTableDao.Insert(entity);

                    var expenseKindDao = new UnitPriceKindToExpenseKindDao(c);
                    expenseKindDao.Delete(district, year, month, revision);
                    foreach (var entity in expenseKinds) expenseKindDao.Insert(entity);

                    var stackAreaDao = new UnitPriceKindToStackAreaDao(c);
                    stackAreaDao.Delete(district, year, month, revision);
                    foreach (var entity in stackAreas) stackAreaDao.Insert(entity);

                    var correctionDao = new UnitPriceKindToCorrectionDao(c);
                    correctionDao.Delete(district, year, month, revision);
                    foreach (var entity in corrections) correctionDao.Insert(entity);

                    var siteClosingCorrectionDao = new UnitPriceKindToSiteClosingCorrectionDao(c);
                    siteClosingCorrectionDao.Delete(district, year, month, revision);
                    foreach (var entity in siteClosingCorrections) siteClosingCorrectionDao.Insert(entity);

                    var expenseKindAggregateDao = new UnitPriceKindToExpenseKindAggregateDao(c);
                    expenseKindAggregateDao.Delete(district, year, month, revision);
                    foreach (var entity in expenseKindAggregates) expenseKindAggregateDao.Insert(entity);

                    var reportDao = new UnitPriceKindToReportDao(c);
                    reportDao.Delete(district, year, month, revision);
                    foreach (var entity in reports) reportDao.Insert(entity);
                });
            }
            catch (Exception ex)
            {
                // Only the exception message is kept. The tables are handled in a fixed order, so
                // the message shows which step failed. Whether earlier steps stay applied depends
                // on ModelHelper.Write.
                result.Add(ex.Message);
            }
            return result;
        }
    }
}
