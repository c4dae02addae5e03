/*
 * Loads an expense-kind hierarchy from a workbook into a flat list of nodes, each with a parent
 * link and a sibling order. The constructor opens the file and throws if the three-sheet layout or
 * headers differ. It then reads the first sheet row by row and, once the workbook is closed,
 * throws if IsValidData fails. A row's depth comes from which of columns B to K holds text. The
 * reader keeps the latest node seen at each depth and uses it as the parent of the next deeper
 * row, so parents must appear above their children.
 */
using ClosedXML.Excel;
using Privizo.Common;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

/**
 *  ソースファイル :  ExpenseKindHierarchyExcel.cs
 *  バージョン　　 :  1.0.0
 *  概要　　　　　 :  経費区分階層ワークブッククラス
 *  作成日　　　　 :  R06/01/11
 */
namespace Privizo.MasterMaintenance.Excels
{
    public class ExpenseKindHierarchyExcel : BaseExcel
    {
        public struct ExpenseKindHierarchyStruct
        {
            /// <summary>
            /// Row number minus one, so the first data row (row 2) is node 1 and node numbers
            /// follow sheet order.
            /// </summary>
            public long Node;
            /// <summary>
            /// 0 when the row is at the top level or no row one level shallower has been seen yet.
            /// </summary>
            public long ParentNode;
            /// <summary>
            /// 1 for "分類", 2 for "経費区分", and left at 0 when column A holds anything else.
            /// </summary>
            public short ElementType;
            public string CategoryCode;
            public string CategoryName;
            public string ExpenseKindCode;
            /// <summary>
            /// 1-based position among rows with the same ParentNode, counted in sheet order; stays
            /// 0 when none of the row's hierarchy columns is filled.
            /// </summary>
            public long DisplayOrder;
        }

        /// <summary>
        /// 経費区分階層クラス
        /// </summary>
        public List<ExpenseKindHierarchyStruct> ExpenseKindHierarchies { get; private set; }

        public ExpenseKindHierarchyExcel(string filePath, ExpenseKindHierarchyExcelVersion excelVersion) : base(new FilePathElement(filePath), excelVersion)
        {
            ExpenseKindHierarchies = new List<ExpenseKindHierarchyStruct>();

            using (XLWorkbook workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                ReadExpenseKindHierarchySheet(workbook);
            }

            // The reader records bad element types in DataErrors and keeps going, so only this
            // check can stop construction for bad data, and it runs after the workbook has been
            // disposed.
            if (!IsValidData())
            {
                throw new Exception(GetDataErrorString());
            }
        }

        #region Format Check
        private bool IsValidFormat(XLWorkbook workbook)
        {
            // Only a wrong sheet count returns early; every other name and header check runs, and
            // the result depends on whether FormatErrors holds anything.
            if (!IsValidSheetCount(workbook, 3))
            {
                return false;
            }

            {
                IXLWorksheet expenseKindHierarchySheet = workbook.Worksheet(1);
                SheetNameChecker(expenseKindHierarchySheet, "経費区分階層");

                FormatChecker(expenseKindHierarchySheet.Cell("A1"), "要素タイプ");
                FormatChecker(expenseKindHierarchySheet.Cell("B1"), "階層構造");
                FormatChecker(expenseKindHierarchySheet.Cell("C1"), "階層構造");
                FormatChecker(expenseKindHierarchySheet.Cell("D1"), "階層構造");
                FormatChecker(expenseKindHierarchySheet.Cell("E1"), "階層構造");
                FormatChecker(expenseKindHierarchySheet.Cell("F1"), "階層構造");
                FormatChecker(expenseKindHierarchySheet.Cell("G1"), "階層構造");
                FormatChecker(expenseKindHierarchySheet.Cell("H1"), "階層構造");
                FormatChecker(expenseKindHierarchySheet.Cell("I1"), "階層構造");
                FormatChecker(expenseKindHierarchySheet.Cell("J1"), "階層構造");
                FormatChecker(expenseKindHierarchySheet.Cell("K1"), "階層構造");
            }

            {
                IXLWorksheet developmentBusinessTable1InformationSheet = workbook.Worksheet(2);
                SheetNameChecker(developmentBusinessTable1InformationSheet, "バージョン");
                FormatChecker(developmentBusinessTable1InformationSheet.Cell("A1"), "名称");
                FormatChecker(developmentBusinessTable1InformationSheet.Cell("A2"), "バージョン");
            }

            {
                IXLWorksheet developmentBusinessTable1Sheet = workbook.Worksheet(3);
                SheetNameChecker(developmentBusinessTable1Sheet, "Master");
            }

            if (FormatErrors.Any())
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Read Sheet
        private void ReadExpenseKindHierarchySheet(XLWorkbook workbook)
        {
            {
                // Fetched by name, whereas the format check reached this sheet by index 1 and
                // compared its name.
                IXLWorksheet sheet = workbook.Worksheet("経費区分階層");
                // Maps a depth (column number minus one) to the most recent node seen at that
                // depth; each new row at that depth overwrites the entry.
                Dictionary<long, long> parentNodes = new Dictionary<long, long>();
                // Maps a parent node to the DisplayOrder last handed out under it.
                Dictionary<long, long> displayOrders = new Dictionary<long, long>();

                for (int rowNumber = 1; rowNumber <= sheet.LastRowUsed().RowNumber(); rowNumber++)
                {
                    // Row 1 is the header, so only later rows become nodes; blank rows inside the
                    // used range still produce a node.
                    if (rowNumber > 1)
                    {
                        ExpenseKindHierarchyStruct expenseKindHierarchy = new ExpenseKindHierarchyStruct();
                        
                        expenseKindHierarchy.Node = rowNumber - 1;

                        if (sheet.Cell(rowNumber, 1).Value.ToString() == "分類")
                        {
                            expenseKindHierarchy.ElementType = 1;
                        }
                        else if (sheet.Cell(rowNumber, 1).Value.ToString() == "経費区分")
                        {
                            expenseKindHierarchy.ElementType = 2;
                        }
                        else
                        {
                            DataErrors.Add($"Element Type is Not Supported.");
                        }

                        // Column 1 fails the condition below, so columns 2 to 11 give depths 1 to
                        // 10; if a row fills several of them, each is processed in turn and the
                        // last one sets the stored values.
                        for (int columnNumber = 1; columnNumber <= 11; columnNumber++)
                        {
                            if ((columnNumber > 1) && (!sheet.Cell(rowNumber, columnNumber).Value.ToString().Trim().Equals(string.Empty)))
                            {
                                long parentNode = 0;
                                // The parent is the latest node one level shallower, under key
                                // columnNumber - 2. Example: row 2 has "分類" in B, and rows 3 and 4
                                // have "経費区分" in C. This gives node 1 at depth 1 with parent 0,
                                // then nodes 2 and 3 at depth 2, both with parent 1.
                                if (parentNodes.TryGetValue(columnNumber - 2, out parentNode))
                                {
                                    expenseKindHierarchy.ParentNode = parentNode;
                                }
                                else
                                {
                                    expenseKindHierarchy.ParentNode = 0;
                                }

                                // Dictionary.Add throws on an existing key, so the previous node
                                // at this depth is removed before this one is registered.
                                if (parentNodes.TryGetValue(columnNumber - 1, out parentNode))
                                {
                                    parentNodes.Remove(columnNumber - 1);
                                }

                                parentNodes.Add(columnNumber - 1, expenseKindHierarchy.Node);

                                if (expenseKindHierarchy.ElementType == 1)
                                {
                                    expenseKindHierarchy.CategoryName = sheet.Cell(rowNumber, columnNumber).Value.ToString();
                                }
                                else if (expenseKindHierarchy.ElementType == 2)
                                {
                                    expenseKindHierarchy.ExpenseKindCode = sheet.Cell(rowNumber, columnNumber).Value.ToString();
                                }
                                else
                                {
                                    DataErrors.Add($"Element Type is Not Supported.");
                                }

                                // Continuing the example, node 1 gets order 1 under parent 0, node
                                // 2 gets order 1 under parent 1, and node 3 gets order 2 under
                                // parent 1.
                                long displayOrder = 1;
                                if (displayOrders.TryGetValue(expenseKindHierarchy.ParentNode, out displayOrder))
                                {
                                    displayOrder++;
                                }
                                else
                                {
                                    displayOrder = 1;
                                }
                                expenseKindHierarchy.DisplayOrder = displayOrder;

                                // Removing first lets Add replace the counter; Remove does nothing
                                // when the key is missing.
                                displayOrders.Remove(expenseKindHierarchy.ParentNode);
                                displayOrders.Add(expenseKindHierarchy.ParentNode, displayOrder);
                            }
                        }

                        // Rows are added even when column A held an unsupported value or no
                        // hierarchy column held text.
                        ExpenseKindHierarchies.Add(expenseKindHierarchy);
                    }
                }

            }
        }
        #endregion

    }
}
