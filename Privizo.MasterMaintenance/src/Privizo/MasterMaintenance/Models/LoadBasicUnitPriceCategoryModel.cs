/*
 * Replaces the basic unit price categories of one year, month and revision with the rows of an
 * Excel file. The workbook object is built first. Then, inside the callback given to
 * ModelHelper.Write, every stored category for that key is deleted and each category from the file
 * is inserted in file order.
 */
using System;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 基礎単価分類読み込みのモデル
    /// </summary>
    public class LoadBasicUnitPriceCategoryModel
    {
        /// <summary>
        /// 基礎単価分類のExcelを読み込み、指定の年月・リビジョンの基礎単価分類を置き換えます。
        /// </summary>
        public void Load(string year, string month, short revision, string path, BasicUnitPriceCategoryExcelVersion excelVersion, int userCode, DateTime now)
        {
            // Built before ModelHelper.Write is called, so if this constructor throws, no delete
            // has run yet.
            var excel = new BasicUnitPriceCategoryExcel(path, excelVersion);

            ModelHelper.Write((connection, transaction) =>
            {
                var dao = new BasicUnitPriceCategoryDao(connection);
                dao.Delete(year, month, revision);
                // Pre-incremented, so categories are numbered from 1 in the order the file lists
                // them; three categories get 1, 2 and 3.
                long displayOrder = 0;
                foreach (var category in excel.BasicUnitPriceCategories)
                {
                    dao.Insert(new BasicUnitPriceCategoryDBEntity
                    {
                        BasicUnitPriceYear = year,
                        BasicUnitPriceMonth = month,
                        BasicUnitPriceRevision = revision,
                        BasicUnitPriceCategoryCode = category.BasicUnitPriceCategoryCode,
                        BasicUnitPriceCategoryName = category.BasicUnitPriceCategoryName,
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
