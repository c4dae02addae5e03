/*
 * Replaces the report categories of one year/month/revision with those in an Excel file, numbering
 * them in file order, in one ModelHelper.Write call.
 */
using System;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 帳票分類読み込みのモデル
    /// </summary>
    public class LoadReportCategoryModel
    {
        /// <summary>
        /// 帳票分類のExcelを読み込み、指定の年月・リビジョンの帳票分類を置き換えます。
        /// </summary>
        public void Load(string year, string month, short revision, string path, ReportCategoryExcelVersion excelVersion, int userCode, DateTime now)
        {
            var excel = new ReportCategoryExcel(path, excelVersion);

            ModelHelper.Write((connection, transaction) =>
            {
                var dao = new ReportCategoryDao(connection);
                // The delete is keyed by year, month and revision, so categories of other periods
                // stay.
                dao.Delete(year, month, revision);
                // Starts at 0 and is pre-incremented, so the first category gets display order 1.
                long displayOrder = 0;
                foreach (var category in excel.ReportCategories)
                {
                    dao.Insert(new ReportCategoryDBEntity
                    {
                        ReportYear = year,
                        ReportMonth = month,
                        ReportRevision = revision,
                        ReportCategoryCode = category.ReportCategoryCode,
                        ReportCategoryName = category.ReportCategoryName,
                        DisplayOrder = ++displayOrder,
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = now,
                    });
                }
            });
        }
    }
}
