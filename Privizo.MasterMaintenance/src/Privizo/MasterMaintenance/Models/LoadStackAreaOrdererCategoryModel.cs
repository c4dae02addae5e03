/*
 * Replaces the stack area orderer categories of one year, month and revision with the list in a
 * workbook, numbering display order by row position. The constructor only stores its arguments and
 * the caller's timestamp. The workbook is opened in Execute.
 */
using System;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 積上領域発注元分類読み込みのモデル
    /// </summary>
    public class LoadStackAreaOrdererCategoryModel
    {
        private readonly string year;
        private readonly string month;
        private readonly short revision;
        private readonly string path;
        private readonly StackAreaOrdererCategoryExcelVersion excelVersion;
        private readonly int userCode;
        private readonly DateTime now;

        public LoadStackAreaOrdererCategoryModel(string year, string month, short revision, string path, StackAreaOrdererCategoryExcelVersion excelVersion, int userCode, DateTime now)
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
            // The workbook is opened before the write callback, so a load failure happens before
            // any row is deleted.
            var excel = new StackAreaOrdererCategoryExcel(path, excelVersion);

            ModelHelper.Write((connection, transaction) =>
            {
                var dao = new StackAreaOrdererCategoryDao(connection);
                // Clears all categories for the year, month and revision first, so categories that
                // are missing from the workbook do not remain.
                dao.Delete(year, month, revision);
                // The counter is incremented before use, so the first category gets 1; three
                // categories get 1, 2 and 3.
                long displayOrder = 0;
                foreach (var category in excel.StackAreaOrdererCategories)
                {
                    dao.Insert(new StackAreaOrdererCategoryDBEntity
                    {
                        StackAreaYear = year,
                        StackAreaMonth = month,
                        StackAreaRevision = revision,
                        StackAreaOrdererCategoryCode = category.StackAreaOrdererCategoryCode,
                        StackAreaOrdererCategoryName = category.StackAreaOrdererCategoryName,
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
