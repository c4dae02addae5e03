/*
 * Replaces the expense kind hierarchy of one year, month, revision and category. Load reads the
 * workbook, then, in one ModelHelper.Write callback, deletes the whole hierarchy in that scope and
 * inserts every node from the file.
 */
using System;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 経費区分階層読み込みのモデル
    /// </summary>
    public class LoadExpenseKindHierarchyModel
    {
        public void Load(string year, string month, short revision, string categoryCode, string path, ExpenseKindHierarchyExcelVersion excelVersion, int userCode, DateTime now)
        {
            // Constructed before the write, so a failure here leaves the stored hierarchy
            // untouched.
            var excel = new ExpenseKindHierarchyExcel(path, excelVersion);

            ModelHelper.Write((connection, transaction) =>
            {
                var dao = new ExpenseKindHierarchyDao(connection);
                dao.Delete(year, month, revision, categoryCode);
                // Node, parent node and display order are copied from the workbook as given rather
                // than computed here, and the caller's now stamps every row.
                foreach (var node in excel.ExpenseKindHierarchies)
                {
                    dao.Insert(new ExpenseKindHierarchyDBEntity
                    {
                        ExpenseKindYear = year,
                        ExpenseKindMonth = month,
                        ExpenseKindRevision = revision,
                        ExpenseKindCategoryCode = categoryCode,
                        Node = node.Node,
                        ParentNode = node.ParentNode,
                        ElementType = node.ElementType,
                        CategoryCode = node.CategoryCode,
                        CategoryName = node.CategoryName,
                        ExpenseKindCode = node.ExpenseKindCode,
                        DisplayOrder = node.DisplayOrder,
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = now,
                    });
                }
            });
        }
    }
}
