/*
 * Replaces the machine loss categories of one year, month and revision with a workbook's rows. The
 * workbook is read first, then one ModelHelper.Write callback deletes every category in that scope
 * and inserts the file's categories in order.
 */
using System;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 機械損料分類読み込みのモデル
    /// </summary>
    public class LoadMachineLossCategoryModel
    {
        /// <summary>
        /// 機械損料分類のExcelを読み込み、指定の年月・リビジョンの機械損料分類を置き換えます。
        /// </summary>
        public void Load(string year, string month, short revision, string path, MachineLossCategoryExcelVersion excelVersion, int userCode, DateTime now)
        {
            // Built before the write, so a failure here stops the call before anything is deleted.
            var excel = new MachineLossCategoryExcel(path, excelVersion);

            ModelHelper.Write((connection, transaction) =>
            {
                var dao = new MachineLossCategoryDao(connection);
                dao.Delete(year, month, revision);
                // DisplayOrder is counted here from 1 in workbook order, and every row shares the
                // caller's now.
                long displayOrder = 0;
                foreach (var category in excel.MachineLossCategories)
                {
                    dao.Insert(new MachineLossCategoryDBEntity
                    {
                        MachineLossYear = year,
                        MachineLossMonth = month,
                        MachineLossRevision = revision,
                        MachineLossCategoryCode = category.MachineLossCategoryCode,
                        MachineLossCategoryName = category.MachineLossCategoryName,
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
