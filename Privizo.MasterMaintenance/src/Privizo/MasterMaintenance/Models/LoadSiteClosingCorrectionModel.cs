/*
 * Replaces the site closing correction for one year, month, revision and orderer category, limited
 * to the closing section read from the workbook, across six tables.
 * CheckNormalSiteClosingCorrectionRegistered queues an overwrite warning in the alerts list.
 * TryGetAlertMessage joins that warning with the workbook's own warning about accomplishment codes
 * that are missing from the master. The overwrite warning appears only if the check ran before
 * TryGetAlertMessage, because the alerts list is the only state the two share. Execute deletes the
 * rows for the key and section in all six tables, then reinserts them from the workbook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 現場閉所補正読み込みのモデル（発注元分類の、ブックの現場閉所区分の補正を置き換えます）
    /// </summary>
    public class LoadSiteClosingCorrectionModel
    {
        private readonly string year;
        private readonly string month;
        private readonly short revision;
        private readonly string ordererCategoryCode;
        private readonly SiteClosingCorrectionExcel excel;
        private readonly int userCode;
        /// <summary>
        /// Holds the warnings queued by the registration check, which TryGetAlertMessage reads.
        /// Nothing clears the list, so running the check twice adds the same warning twice.
        /// </summary>
        private readonly List<string> alerts = new List<string>();

        public LoadSiteClosingCorrectionModel(string year, string month, short revision, string ordererCategoryCode, string path, SiteClosingCorrectionExcelVersion excelVersion, int userCode)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
            excel = new SiteClosingCorrectionExcel(path, excelVersion);
            this.userCode = userCode;
        }

        /// <summary>
        /// Reads the section from the workbook on each access. Every delete and insert in Execute
        /// is keyed by it, so one workbook only touches its own section.
        /// </summary>
        private short Section => excel.SiteClosingCorrection.SiteClosingSection;

        /// <summary>
        /// ブックの現場閉所区分の補正が登録済みなら、上書きの確認を加えます。
        /// </summary>
        public void CheckNormalSiteClosingCorrectionRegistered()
        {
            // Fetches every section stored for the key and tests only the workbook's section, so
            // rows of other sections do not raise the warning.
            var registered = ModelHelper.Read(connection => new SiteClosingCorrectionDao(connection).Select(year, month, revision, ordererCategoryCode))
                .Any(x => x.SiteClosingSection == Section);
            if (registered)
            {
                alerts.Add("登録済みの現場閉所補正を上書きします。よろしいですか？");
            }
        }

        /// <summary>
        /// 達成種別コードマスタにない達成種別と、上書きの確認があれば返します。
        /// </summary>
        public bool TryGetAlertMessage(out string message)
        {
            // Passes the master's accomplishment codes to the workbook, which builds the message
            // about codes it cannot find among them.
            var codes = ModelHelper.Read(connection => new SiteClosingCorrectionAccomplishCodeDao(connection).Select()).Select(x => x.AccomplishCode).ToList();
            // Empty parts are dropped before joining. With no workbook warning and one queued
            // alert, the message is just that alert and the method returns true; with neither, it
            // is empty and the method returns false.
            message = string.Join(Environment.NewLine, new[] { excel.GetAlertMessage(codes) }.Concat(alerts).Where(x => !string.IsNullOrEmpty(x)));
            return !string.IsNullOrEmpty(message);
        }

        public void Execute()
        {
            // One timestamp is used for every row written in this run.
            var now = DateTime.Now;
            // The section is captured before the callback, so all six deletes and all inserts use
            // the same value.
            var section = Section;
            ModelHelper.Write((connection, transaction) =>
            {
                var correctionDao = new SiteClosingCorrectionDao(connection);
                var accomplishDao = new SiteClosingCorrectionAccomplishDao(connection);
                var kindDao = new SiteClosingCorrectionKindDao(connection);
                var rateDao = new SiteClosingCorrectionRateDao(connection);
                var basicUnitPriceDao = new SiteClosingBasicUnitPriceCorrectionDao(connection);
                var expenseDao = new SiteClosingExpenseCorrectionDao(connection);
                // All six tables are cleared for the same five-part key before any insert, so rows
                // that were dropped from the workbook do not remain in any of them.
                correctionDao.Delete(year, month, revision, ordererCategoryCode, section);
                accomplishDao.Delete(year, month, revision, ordererCategoryCode, section);
                kindDao.Delete(year, month, revision, ordererCategoryCode, section);
                rateDao.Delete(year, month, revision, ordererCategoryCode, section);
                basicUnitPriceDao.Delete(year, month, revision, ordererCategoryCode, section);
                expenseDao.Delete(year, month, revision, ordererCategoryCode, section);

                var correction = excel.SiteClosingCorrection;
                correctionDao.Insert(new SiteClosingCorrectionDBEntity
                {
                    SiteClosingCorrectionYear = year, SiteClosingCorrectionMonth = month, SiteClosingCorrectionRevision = revision, SiteClosingCorrectionOrdererCategoryCode = ordererCategoryCode, SiteClosingSection = section,
                    MarketUnitPriceCorrectionDisplayName = correction.MarketUnitPriceCorrectionDisplayName,
                    MarketUnitPriceCorrectionIconFileName = correction.MarketUnitPriceCorrectionIconFileName,
                    StandardUnitPriceCorrectionDisplayName = correction.StandardUnitPriceCorrectionDisplayName,
                    StandardUnitPriceCorrectionIconFileName = correction.StandardUnitPriceCorrectionIconFileName,
                    Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now,
                });
                // The counter is incremented before use, so accomplishment order runs 1, 2, 3 in
                // workbook order.
                short order = 0;
                foreach (var accomplish in excel.SiteClosingCorrectionAccomplishes)
                {
                    accomplishDao.Insert(new SiteClosingCorrectionAccomplishDBEntity
                    {
                        SiteClosingCorrectionYear = year, SiteClosingCorrectionMonth = month, SiteClosingCorrectionRevision = revision, SiteClosingCorrectionOrdererCategoryCode = ordererCategoryCode, SiteClosingSection = section,
                        AccomplishCode = accomplish.AccomplishCode,
                        AccomplishOrder = ++order,
                        LocalAccomplishName = accomplish.LocalAccomplishName,
                        DefaultSetting = (short)(accomplish.DefaultSetting ? 1 : 0),
                        Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now,
                    });
                }
                // Kinds, rates, basic unit price corrections and expense corrections keep the
                // sequences and codes given in the workbook. Only the key columns and the audit
                // fields are added here.
                foreach (var kind in excel.SiteClosingCorrectionKinds)
                {
                    kindDao.Insert(new SiteClosingCorrectionKindDBEntity
                    {
                        SiteClosingCorrectionYear = year, SiteClosingCorrectionMonth = month, SiteClosingCorrectionRevision = revision, SiteClosingCorrectionOrdererCategoryCode = ordererCategoryCode, SiteClosingSection = section,
                        CorrectionKindSequence = kind.CorrectionKindSequence,
                        CorrectionKindName = kind.CorrectionKindName,
                        Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now,
                    });
                }
                foreach (var rate in excel.SiteClosingCorrectionRates)
                {
                    rateDao.Insert(new SiteClosingCorrectionRateDBEntity
                    {
                        SiteClosingCorrectionYear = year, SiteClosingCorrectionMonth = month, SiteClosingCorrectionRevision = revision, SiteClosingCorrectionOrdererCategoryCode = ordererCategoryCode, SiteClosingSection = section,
                        AccomplishCode = rate.AccomplishCode,
                        CorrectionKindSequence = rate.CorrectionKindSequence,
                        CorrectionRate = rate.CorrectionRate,
                        Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now,
                    });
                }
                foreach (var price in excel.SiteClosingBasicUnitPriceCorrections)
                {
                    basicUnitPriceDao.Insert(new SiteClosingBasicUnitPriceCorrectionDBEntity
                    {
                        SiteClosingCorrectionYear = year, SiteClosingCorrectionMonth = month, SiteClosingCorrectionRevision = revision, SiteClosingCorrectionOrdererCategoryCode = ordererCategoryCode, SiteClosingSection = section,
                        CorrectionKindSequence = price.CorrectionKindSequence,
                        TargetBasicUnitPriceType = price.TargetBasicUnitPriceType,
                        CorrectionDisplayName = price.CorrectionDisplayName,
                        CorrectionIconFileName = price.CorrectionIconFileName,
                        CorrectionTarget = price.CorrectionTarget,
                        UnitPriceRoundFormula = price.UnitPriceRoundFormula,
                        Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now,
                    });
                }
                foreach (var expense in excel.SiteClosingExpenseCorrections)
                {
                    expenseDao.Insert(new SiteClosingExpenseCorrectionDBEntity
                    {
                        SiteClosingCorrectionYear = year, SiteClosingCorrectionMonth = month, SiteClosingCorrectionRevision = revision, SiteClosingCorrectionOrdererCategoryCode = ordererCategoryCode, SiteClosingSection = section,
                        CorrectionKindSequence = expense.CorrectionKindSequence,
                        FormulaParameter = expense.FormulaParameter,
                        Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now,
                    });
                }
            });
        }
    }
}
