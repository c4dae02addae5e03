/*
 * Loads expense kind common tables, one per workbook, into one year, month, revision and category.
 * All workbooks are built before ModelHelper.Write runs. Inside its callback, each workbook's
 * table code selects which header, remarks and cell rows are deleted and then rewritten, so tables
 * whose codes are not among the files stay as they are. Every row is stamped with the same user
 * code and timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 経費区分共通表読み込みのモデル
    /// </summary>
    public class LoadExpenseKindCommonTableModel
    {
        /// <summary>
        /// 共通表のExcel（1ファイル1表）を読み込み、同じコードの共通表（備考・セルを含む）を置き換えます。
        /// </summary>
        public void Load(string year, string month, short revision, string categoryCode, List<string> paths, ExpenseKindCommonTableExcelVersion excelVersion, int userCode)
        {
            // ToList builds every workbook up front, so a failing path stops the call before the
            // database is touched; an empty list leaves every table unchanged.
            var excels = paths.Select(path => new ExpenseKindCommonTableExcel(path, excelVersion)).ToList();
            var now = DateTime.Now;

            ModelHelper.Write((connection, transaction) =>
            {
                var tableDao = new ExpenseKindCommonTableDao(connection);
                var remarksDao = new ExpenseKindCommonTableRemarksDao(connection);
                var cellDao = new ExpenseKindCommonTableCellDao(connection);
                foreach (var excel in excels)
                {
                    var code = excel.ExpenseKindCommonTable.CommonTableCode;
                    // Deletion is scoped to this code alone; if two files carry the same code, the
                    // later one replaces what the earlier one just wrote.
                    tableDao.Delete(year, month, revision, categoryCode, code);
                    remarksDao.Delete(year, month, revision, categoryCode, code);
                    cellDao.Delete(year, month, revision, categoryCode, code);
                    // The header goes through InsertOnDuplicateKeyUpdate, while remarks and cells
                    // use plain Insert after their rows were deleted above.
                    tableDao.InsertOnDuplicateKeyUpdate(new ExpenseKindCommonTableDBEntity
                        {
                            ExpenseKindYear = year,
                            ExpenseKindMonth = month,
                            ExpenseKindRevision = revision,
                            ExpenseKindCategoryCode = categoryCode,
                            CommonTableCode = code,
                            CommonTableNumber = excel.ExpenseKindCommonTable.CommonTableNumber,
                            CommonTableTitle = excel.ExpenseKindCommonTable.CommonTableTitle,
                            Enabled = true,
                            UpdateUserCode = userCode,
                            UpdateTimestamp = now,
                        });
                    // Restarts for each table, so each table's remarks are numbered 1, 2, 3 in
                    // workbook order; as a short it holds at most 32767.
                    short sequence = 0;
                    foreach (var remark in excel.ExpenseKindCommonTableRemarks)
                    {
                        remarksDao.Insert(new ExpenseKindCommonTableRemarksDBEntity
                        {
                            ExpenseKindYear = year,
                            ExpenseKindMonth = month,
                            ExpenseKindRevision = revision,
                            ExpenseKindCategoryCode = categoryCode,
                            CommonTableCode = code,
                            CommonTableRemarksSequence = ++sequence,
                            Remarks = remark.Remarks,
                            Enabled = true,
                            UpdateUserCode = userCode,
                            UpdateTimestamp = now,
                        });
                    }
                    // Cells take their address, type and value straight from the workbook; no
                    // sequence or display order is added.
                    foreach (var cell in excel.ExpenseKindCommonTableCells)
                    {
                        cellDao.Insert(new ExpenseKindCommonTableCellDBEntity
                        {
                            ExpenseKindYear = year,
                            ExpenseKindMonth = month,
                            ExpenseKindRevision = revision,
                            ExpenseKindCategoryCode = categoryCode,
                            CommonTableCode = code,
                            CommonTableCell = cell.Cell,
                            CommonTableCellType = cell.CellType,
                            CommonTableCellValue = cell.CellValue,
                            Enabled = true,
                            UpdateUserCode = userCode,
                            UpdateTimestamp = now,
                        });
                    }
                }
            });
        }
    }
}
