/*
 * Replaces the basic unit price aggregate categories, and the links from original basic unit
 * prices to aggregates, with the contents of an Excel workbook. The constructor stores the file
 * path, its format version, the updating user and a timestamp. LoadBasicUnitPriceAggregate builds
 * the workbook object and then, inside one ModelHelper.Write call, deletes both tables and
 * re-inserts the rows in file order.
 */
using System;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels.BasicUnitPriceAggregate;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 基礎単価集計分類読み込みのモデル
    /// </summary>
    public class LoadBasicUnitPriceAggregateModel
    {
        private readonly string path;
        private readonly BasicUnitPriceAggregateExcelVersion excelVersion;
        private readonly int userCode;
        private readonly DateTime now;

        public LoadBasicUnitPriceAggregateModel(string path, BasicUnitPriceAggregateExcelVersion excelVersion, int userCode, DateTime now)
        {
            this.path = path;
            this.excelVersion = excelVersion;
            this.userCode = userCode;
            this.now = now;
        }

        /// <summary>
        /// 基礎単価集計分類と、オリジナル基礎単価の集計分類を置き換えます。
        /// </summary>
        public void LoadBasicUnitPriceAggregate()
        {
            // The workbook object is created before Write is entered, so a failure while
            // constructing it happens before either table is cleared.
            var excel = new BasicUnitPriceAggregateExcel(path, excelVersion);

            ModelHelper.Write((connection, transaction) =>
            {
                var aggregateDao = new BasicUnitPriceAggregateDao(connection);
                var originalDao = new OriginalBasicUnitPriceToAggregateDao(connection);
                aggregateDao.Delete();
                originalDao.Delete();
                // DisplayOrder is pre-incremented, so it is numbered from 1 in row order; three
                // aggregate rows get 1, 2 and 3.
                long displayOrder = 0;
                foreach (var aggregate in excel.BasicUnitPriceAggregates)
                {
                    aggregateDao.Insert(new BasicUnitPriceAggregateDBEntity
                    {
                        BasicUnitPriceAggregateCategoryCode = aggregate.BasicUnitPriceAggregateCategoryCode,
                        BasicUnitPriceAggregateCategoryName = aggregate.BasicUnitPriceAggregateCategoryName,
                        BasicUnitPriceType = aggregate.BasicUnitPriceType,
                        DisplayOrder = ++displayOrder,
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = now,
                    });
                }
                // The counter restarts at zero, so the link rows are numbered 1, 2, 3 and so on
                // independently of the aggregate rows.
                displayOrder = 0;
                foreach (var original in excel.OriginalBasicUnitPricesToAggregates)
                {
                    originalDao.Insert(new OriginalBasicUnitPriceToAggregateDBEntity
                    {
                        BasicUnitPriceAggregateCategoryCode = original.BasicUnitPriceAggregateCategoryCode,
                        DefaultSetting = original.DefaultSetting,
                        DisplayOrder = ++displayOrder,
                    });
                }
            });
        }
    }
}
