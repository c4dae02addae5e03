/*
 * Replaces the expense kind categories of one year, month and revision with the rows of a
 * workbook. Load reads the file, then, inside one ModelHelper.Write callback, deletes every
 * category in that scope and inserts the workbook's categories numbered in order.
 */
using System;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 経費区分分類読み込みのモデル
    /// </summary>
    public class LoadExpenseKindCategoryModel
    {
        /// <summary>
        /// 経費区分分類のExcelを読み込み、指定の年月・リビジョンの経費区分分類を置き換えます。
        /// </summary>
        public void Load(string year, string month, short revision, string path, ExpenseKindCategoryExcelVersion excelVersion, int userCode, DateTime now)
        {
            // Built before the write, so a failure in constructing the workbook stops the call
            // before the delete runs.
            var excel = new ExpenseKindCategoryExcel(path, excelVersion);

            ModelHelper.Write((connection, transaction) =>
            {
                var dao = new ExpenseKindCategoryDao(connection);
                dao.Delete(year, month, revision);
                // DisplayOrder restarts at 1 on every call and follows workbook order; the caller
                // supplies now, so several loads can share one timestamp.
                long displayOrder = 0;
                foreach (var category in excel.ExpenseKindCategories)
                {
                    dao.Insert(new ExpenseKindCategoryDBEntity
                    {
                        ExpenseKindYear = year,
                        ExpenseKindMonth = month,
                        ExpenseKindRevision = revision,
                        ExpenseKindCategoryCode = category.ExpenseKindCategoryCode,
                        ExpenseKindCategoryName = category.ExpenseKindCategoryName,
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
