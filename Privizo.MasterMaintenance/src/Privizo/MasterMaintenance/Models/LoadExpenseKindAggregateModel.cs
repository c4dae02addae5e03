/*
 * Reads an expense kind aggregate workbook and replaces both the aggregate rows and their PDF
 * matching regular expression rows for one year, month and revision. All of the work happens in
 * the constructor. The workbook object is built first. A single ModelHelper.Write callback then
 * deletes the existing rows of both tables for that scope and inserts the workbook's rows in
 * order, stamping every row with the same user code and timestamp.
 */
using System;
using Privizo.Elements;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 経費区分集計読み込みのモデル（生成時に読み込みます）
    /// </summary>
    public class LoadExpenseKindAggregateModel
    {
        public LoadExpenseKindAggregateModel(string year, string month, short revision, string path, ExpenseKindAggregateExcelVersion excelVersion, int userCode)
        {
            // The workbook object is created before ModelHelper.Write is entered, so a failure
            // while constructing it throws before any row is deleted.
            var excel = new ExpenseKindAggregateExcel(new FilePathElement(path), excelVersion);
            // Taken once so that every row written by this load carries the same update timestamp.
            var now = DateTime.Now;

            ModelHelper.Write((connection, transaction) =>
            {
                var aggregateDao = new ExpenseKindAggregateDao(connection);
                var regexDao = new ExpenseKindAggregatePDFMatchingRegularExpressionDao(connection);
                // Both tables are cleared for the whole year, month and revision, not per code, so
                // rows missing from the workbook do not survive the load.
                aggregateDao.Delete(year, month, revision);
                regexDao.Delete(year, month, revision);
                // Counter for DisplayOrder; the prefix increment numbers rows from 1 in workbook
                // order, so the third aggregate gets 3.
                long displayOrder = 0;
                foreach (var aggregate in excel.ExpenseKindAggregates)
                {
                    aggregateDao.Insert(new ExpenseKindAggregateDBEntity
                    {
                        ExpenseKindAggregateYear = year,
                        ExpenseKindAggregateMonth = month,
                        ExpenseKindAggregateRevision = revision,
                        ExpenseKindAggregateCode = aggregate.ExpenseKindAggregateCode,
                        ExpenseKindAggregateName = aggregate.ExpenseKindAggregateName,
                        Remarks = aggregate.Remarks,
                        ExpenseKindAggregateType = aggregate.ExpenseKindAggregateType,
                        DisplayOrder = ++displayOrder,
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = now,
                    });
                }
                // Regex rows keep the sequence read from the workbook and get no display order.
                foreach (var regex in excel.ExpenseKindAggregatePDFMatchingRegularExpressions)
                {
                    regexDao.Insert(new ExpenseKindAggregatePDFMatchingRegularExpressionDBEntity
                    {
                        ExpenseKindAggregateYear = year,
                        ExpenseKindAggregateMonth = month,
                        ExpenseKindAggregateRevision = revision,
                        ExpenseKindAggregateRegexSequence = regex.ExpenseKindAggregateRegexSequence,
                        ExpenseKindAggregateRegex = regex.ExpenseKindAggregateRegex,
                        ExpenseKindAggregateCode = regex.ExpenseKindAggregateCode,
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = now,
                    });
                }
            });
        }
    }
}
