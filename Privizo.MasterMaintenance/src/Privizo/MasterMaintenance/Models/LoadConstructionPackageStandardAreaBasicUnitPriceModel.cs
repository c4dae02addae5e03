/*
 * Replaces the standard-area basic unit prices of one construction package scope with the rows
 * read from a single Excel file. The caller fixes the scope, user code and timestamp at
 * construction. Load reads the workbook, then deletes the whole scope and inserts one row per
 * price.
 */
using System;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 施工パッケージの標準地区基礎単価読み込みのモデル
    /// </summary>
    public class LoadConstructionPackageStandardAreaBasicUnitPriceModel
    {
        private readonly string filePath;
        private readonly ConstructionPackageStandardAreaBasicUnitPriceExcelVersion excelVersion;
        private readonly string year;
        private readonly string month;
        private readonly short revision;
        private readonly string ordererCategoryCode;
        private readonly string standardCategoryCode;
        private readonly int userCode;
        /// <summary>
        /// Supplied by the caller rather than read in Load, so every row inserted by one Load
        /// shares the value given at construction.
        /// </summary>
        private readonly DateTime now;

        public LoadConstructionPackageStandardAreaBasicUnitPriceModel(string filePath, ConstructionPackageStandardAreaBasicUnitPriceExcelVersion excelVersion,
            string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode, int userCode, DateTime now)
        {
            this.filePath = filePath;
            this.excelVersion = excelVersion;
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
            this.standardCategoryCode = standardCategoryCode;
            this.userCode = userCode;
            this.now = now;
        }

        public void Load()
        {
            // The workbook is opened before the write starts, so an exception from reading it
            // leaves the existing prices untouched.
            var excel = new ConstructionPackageStandardAreaBasicUnitPriceExcel(filePath, excelVersion);

            ModelHelper.Write((connection, transaction) =>
            {
                var dao = new ConstructionPackageStandardAreaBasicUnitPriceDao(connection);
                // The delete covers the whole scope, not single codes, so prices missing from the
                // new file disappear; a file with no prices leaves the scope empty.
                dao.Delete(year, month, revision, ordererCategoryCode, standardCategoryCode);
                foreach (var price in excel.ConstructionPackageStandardAreaBasicUnitPrices)
                {
                    // Each row maps BasicUnitPriceCode to StandardAreaBasicUnitPriceCode and
                    // UnitPrice to StandardAreaBasicUnitPrice, under the constructor's scope.
                    dao.Insert(new ConstructionPackageStandardAreaBasicUnitPriceDBEntity
                    {
                        ConstructionPackageYear = year,
                        ConstructionPackageMonth = month,
                        ConstructionPackageRevision = revision,
                        ConstructionPackageOrdererCategoryCode = ordererCategoryCode,
                        ConstructionPackageStandardCategoryCode = standardCategoryCode,
                        StandardAreaBasicUnitPriceCode = price.BasicUnitPriceCode,
                        StandardAreaBasicUnitPrice = price.UnitPrice,
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = now,
                    });
                }
            });
        }
    }
}
