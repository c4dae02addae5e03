/*
 * Replaces the aggregate classifications of one year, month, revision and category with the rows
 * of an Excel file. The constructor only stores the key, the path and the version.
 * LoadBasicUnitPricesToAggregates opens the workbook, then, inside ModelHelper.Write, deletes the
 * stored rows for the key and inserts each row of the file in order.
 */
using System;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels.BasicUnitPriceToAggregate;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 基礎単価分類ごとの集計分類読み込みのモデル
    /// </summary>
    public class LoadBasicUnitPriceToAggregateModel
    {
        private readonly string year;
        private readonly string month;
        private readonly short revision;
        private readonly string categoryCode;
        private readonly string path;
        private readonly BasicUnitPriceToAggregateExcelVersion excelVersion;

        public LoadBasicUnitPriceToAggregateModel(string year, string month, short revision, string categoryCode, string path, BasicUnitPriceToAggregateExcelVersion excelVersion)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.categoryCode = categoryCode;
            this.path = path;
            this.excelVersion = excelVersion;
        }

        public void LoadBasicUnitPricesToAggregates()
        {
            // Opened before ModelHelper.Write, so a failure while building the workbook object
            // leaves the stored rows untouched.
            var excel = new BasicUnitPriceToAggregateExcel(path, excelVersion);
            ModelHelper.Write((connection, transaction) =>
            {
                var dao = new BasicUnitPriceToAggregateDao(connection);
                dao.Delete(year, month, revision, categoryCode);
                // Pre-incremented, so rows are numbered from 1 in file order; an empty sheet
                // leaves the key with no rows after the delete.
                long displayOrder = 0;
                foreach (var aggregate in excel.BasicUnitPricesToAggregates)
                {
                    dao.Insert(new BasicUnitPriceToAggregateDBEntity
                    {
                        BasicUnitPriceYear = year,
                        BasicUnitPriceMonth = month,
                        BasicUnitPriceRevision = revision,
                        BasicUnitPriceCategoryCode = categoryCode,
                        BasicUnitPriceAggregateCategoryCode = aggregate.BasicUnitPriceAggregateCategoryCode,
                        DefaultSetting = aggregate.DefaultSetting,
                        DisplayOrder = ++displayOrder,
                    });
                }
            });
        }
    }
}
