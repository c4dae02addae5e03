/*
 * Replaces the site closing correction orderer categories of one year, month and revision with the
 * categories listed in a workbook. The constructor only stores its arguments, including the
 * timestamp supplied by the caller. The workbook is opened when Execute runs.
 */
using System;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 現場閉所補正発注元分類読み込みのモデル
    /// </summary>
    public class LoadSiteClosingCorrectionOrdererCategoryModel
    {
        private readonly string year;
        private readonly string month;
        private readonly short revision;
        private readonly string path;
        private readonly SiteClosingCorrectionOrdererCategoryExcelVersion excelVersion;
        private readonly int userCode;
        private readonly DateTime now;

        public LoadSiteClosingCorrectionOrdererCategoryModel(string year, string month, short revision, string path, SiteClosingCorrectionOrdererCategoryExcelVersion excelVersion, int userCode, DateTime now)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.path = path;
            this.excelVersion = excelVersion;
            this.userCode = userCode;
            this.now = now;
        }

        public void Execute()
        {
            // The workbook is opened before the write callback, so a workbook that fails to load
            // stops the run before anything is deleted.
            var excel = new SiteClosingCorrectionOrdererCategoryExcel(path, excelVersion);

            ModelHelper.Write((connection, transaction) =>
            {
                var dao = new SiteClosingCorrectionOrdererCategoryDao(connection);
                // Deletes every category for the year, month and revision, so categories that are
                // missing from the workbook are removed rather than kept.
                dao.Delete(year, month, revision);
                foreach (var category in excel.SiteClosingCorrectionOrdererCategories)
                {
                    // The estimate area flag is stored as a short 1 or 0, and every row shares the
                    // caller's timestamp.
                    dao.Insert(new SiteClosingCorrectionOrdererCategoryDBEntity
                    {
                        SiteClosingCorrectionYear = year,
                        SiteClosingCorrectionMonth = month,
                        SiteClosingCorrectionRevision = revision,
                        SiteClosingCorrectionOrdererCategoryCode = category.SiteClosingCorrectionOrdererCategoryCode,
                        SiteClosingCorrectionOrdererCategoryName = category.SiteClosingCorrectionOrdererCategoryName,
                        EstimateAreaEnabled = (short)(category.EstimateAreaEnabled ? 1 : 0),
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = now,
                    });
                }
            });
        }
    }
}
