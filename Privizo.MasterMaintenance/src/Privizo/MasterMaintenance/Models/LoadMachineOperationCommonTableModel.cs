/*
 * Maintains machine operation common tables scoped by year, month, revision, orderer category and
 * standard category. Load reads one workbook per table and, for each table code, deletes and
 * rewrites the header, remarks and cell rows. Duplicate copies every common table of a source
 * scope into a destination scope: it reads all three kinds of row from the source, clears the
 * destination per table code, rewrites the key columns of the read entities and inserts them. Both
 * run their database work inside one ModelHelper.Write callback and stamp rows with one user code
 * and one timestamp.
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
    /// 機械運転共通表読み込みのモデル
    /// </summary>
    public class LoadMachineOperationCommonTableModel
    {
        /// <summary>
        /// 共通表のExcel（1ファイル1表）を読み込み、同じコードの共通表（備考・セルを含む）を置き換えます。
        /// </summary>
        public void Load(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode, List<string> paths, MachineOperationCommonTableExcelVersion excelVersion, int userCode)
        {
            // All workbooks are built before ModelHelper.Write, so a bad path throws before any
            // delete; an empty list changes nothing.
            var excels = paths.Select(path => new MachineOperationCommonTableExcel(path, excelVersion)).ToList();
            // Taken once so every row of this load shares the same update timestamp.
            var now = DateTime.Now;

            ModelHelper.Write((connection, transaction) =>
            {
                var tableDao = new MachineOperationCommonTableDao(connection);
                var remarksDao = new MachineOperationCommonTableRemarksDao(connection);
                var cellDao = new MachineOperationCommonTableCellDao(connection);
                foreach (var excel in excels)
                {
                    // The table code from the workbook decides which stored table this file
                    // replaces.
                    var code = excel.MachineOperationCommonTable.CommonTableCode;
                    // Rows are deleted only for this code within the five-part scope, so other
                    // tables stay; a second file with the same code overwrites the first.
                    tableDao.Delete(year, month, revision, ordererCategoryCode, standardCategoryCode, code);
                    remarksDao.Delete(year, month, revision, ordererCategoryCode, standardCategoryCode, code);
                    cellDao.Delete(year, month, revision, ordererCategoryCode, standardCategoryCode, code);
                    // The header uses InsertOnDuplicateKeyUpdate, while remarks and cells use
                    // plain Insert after their rows were deleted above.
                    tableDao.InsertOnDuplicateKeyUpdate(new MachineOperationCommonTableDBEntity
                        {
                            MachineOperationYear = year,
                            MachineOperationMonth = month,
                            MachineOperationRevision = revision,
                            MachineOperationOrdererCategoryCode = ordererCategoryCode,
                            MachineOperationStandardCategoryCode = standardCategoryCode,
                            CommonTableCode = code,
                            CommonTableNumber = excel.MachineOperationCommonTable.CommonTableNumber,
                            CommonTableTitle = excel.MachineOperationCommonTable.CommonTableTitle,
                            Enabled = true,
                            UpdateUserCode = userCode,
                            UpdateTimestamp = now,
                        });
                    // Remark numbering restarts at 1 for each table and follows workbook order; as
                    // a short it holds at most 32767.
                    short sequence = 0;
                    foreach (var remark in excel.MachineOperationCommonTableRemarks)
                    {
                        remarksDao.Insert(new MachineOperationCommonTableRemarksDBEntity
                        {
                            MachineOperationYear = year,
                            MachineOperationMonth = month,
                            MachineOperationRevision = revision,
                            MachineOperationOrdererCategoryCode = ordererCategoryCode,
                            MachineOperationStandardCategoryCode = standardCategoryCode,
                            CommonTableCode = code,
                            CommonTableRemarksSequence = ++sequence,
                            Remarks = remark.Remarks,
                            Enabled = true,
                            UpdateUserCode = userCode,
                            UpdateTimestamp = now,
                        });
                    }
                    // Cells keep the address, type and value from the workbook with no added
                    // sequence.
                    foreach (var cell in excel.MachineOperationCommonTableCells)
                    {
                        cellDao.Insert(new MachineOperationCommonTableCellDBEntity
                        {
                            MachineOperationYear = year,
                            MachineOperationMonth = month,
                            MachineOperationRevision = revision,
                            MachineOperationOrdererCategoryCode = ordererCategoryCode,
                            MachineOperationStandardCategoryCode = standardCategoryCode,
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

        /// <summary>
        /// 共通表（備考・セルを含む）を別の年月・分類に複製します（複製先の同じコードの共通表は置き換え）。
        /// </summary>
        public void Duplicate(string sourceYear, string sourceMonth, short sourceRevision, string sourceOrdererCategoryCode, string sourceStandardCategoryCode,
            string destYear, string destMonth, short destRevision, string destOrdererCategoryCode, string destStandardCategoryCode, int userCode)
        {
            // One timestamp for every copied row, replacing the source rows' own update time.
            var now = DateTime.Now;
            ModelHelper.Write((connection, transaction) =>
            {
                var tableDao = new MachineOperationCommonTableDao(connection);
                var remarksDao = new MachineOperationCommonTableRemarksDao(connection);
                var cellDao = new MachineOperationCommonTableCellDao(connection);
                // Tables, remarks and cells of the source scope are all selected before any
                // destination row is deleted.
                var tables = tableDao.Select(sourceYear, sourceMonth, sourceRevision, sourceOrdererCategoryCode, sourceStandardCategoryCode);
                var remarks = remarksDao.Select(sourceYear, sourceMonth, sourceRevision, sourceOrdererCategoryCode, sourceStandardCategoryCode);
                var cells = cellDao.Select(sourceYear, sourceMonth, sourceRevision, sourceOrdererCategoryCode, sourceStandardCategoryCode);
                // For each source table code, the destination's header, remarks and cells with
                // that code are deleted, so destination tables with other codes are kept.
                foreach (var table in tables)
                {
                    tableDao.Delete(destYear, destMonth, destRevision, destOrdererCategoryCode, destStandardCategoryCode, table.CommonTableCode);
                    remarksDao.Delete(destYear, destMonth, destRevision, destOrdererCategoryCode, destStandardCategoryCode, table.CommonTableCode);
                    cellDao.Delete(destYear, destMonth, destRevision, destOrdererCategoryCode, destStandardCategoryCode, table.CommonTableCode);
                    // The fetched entity is reused: only the five key columns, user code and
                    // timestamp change, and every other column, such as number, title and Enabled,
                    // carries over from the source.
                    table.MachineOperationYear = destYear;
                    table.MachineOperationMonth = destMonth;
                    table.MachineOperationRevision = destRevision;
                    table.MachineOperationOrdererCategoryCode = destOrdererCategoryCode;
                    table.MachineOperationStandardCategoryCode = destStandardCategoryCode;
                    table.UpdateUserCode = userCode;
                    table.UpdateTimestamp = now;
                    tableDao.CopyInsert(table);
                }
                // Remarks keep their source sequence and text; only the scope keys and update
                // columns are rewritten.
                foreach (var remark in remarks)
                {
                    remark.MachineOperationYear = destYear;
                    remark.MachineOperationMonth = destMonth;
                    remark.MachineOperationRevision = destRevision;
                    remark.MachineOperationOrdererCategoryCode = destOrdererCategoryCode;
                    remark.MachineOperationStandardCategoryCode = destStandardCategoryCode;
                    remark.UpdateUserCode = userCode;
                    remark.UpdateTimestamp = now;
                    remarksDao.CopyInsert(remark);
                }
                // Cells keep their source address, type and value; only the scope keys and update
                // columns are rewritten before insertion.
                foreach (var cell in cells)
                {
                    cell.MachineOperationYear = destYear;
                    cell.MachineOperationMonth = destMonth;
                    cell.MachineOperationRevision = destRevision;
                    cell.MachineOperationOrdererCategoryCode = destOrdererCategoryCode;
                    cell.MachineOperationStandardCategoryCode = destStandardCategoryCode;
                    cell.UpdateUserCode = userCode;
                    cell.UpdateTimestamp = now;
                    cellDao.Insert(cell);
                }
            });
        }
    }
}
