/*
 * Reads a two-sheet stack-area workbook into a flat list of hierarchy rows, each with a generated
 * node number and the node number of its parent. The constructor opens the workbook and rejects it
 * when the header layout check fails. It then reads the area sheet while the workbook is open, and
 * runs the data check after the workbook has been disposed. Nesting is derived from which column a
 * name sits in and from row order, not from stored parent keys.
 */
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.MasterMaintenance.Excels
{
    /// <summary>
    /// 積上領域読み込みクラス<br/>
    /// 積上領域情報、積上領域区分情報取得
    /// </summary>
    public class StackAreaExcel : BaseExcel
    {
        /// <summary>
        /// Filled by ReadStackAreaSheet in sheet row order, so Node values ascend along the list.
        /// </summary>
        public List<StackAreaHierarchyStruct> StackAreaHierarchies { get; private set; } = new List<StackAreaHierarchyStruct>();

        /// <summary>
        /// One data row of the area sheet; ParentNode 0 marks a name found in column C, and
        /// DisplayOrder counts from 1 among entries that share a ParentNode.
        /// </summary>
        public struct StackAreaHierarchyStruct
        {
            public long Node;
            public long ParentNode;
            public string StackAreaCode;
            public string StackAreaName;
            /// <summary>
            /// 1 when column B holds exactly "○", otherwise 0.
            /// </summary>
            public int StackAreaType;
            public long DisplayOrder;
        }

        public StackAreaExcel(string filePath, StackAreaExcelVersion excelVersion)
            : base(new FilePathElement(filePath), excelVersion)
        {
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                // The header check runs before any data is read, so a sheet with shifted columns
                // is rejected instead of being parsed into wrong hierarchy levels.
                if (IsValidFormat(workbook) == false)
                {
                    throw new Exception(GetFormatErrorString());
                }
                ReadStackAreaSheet(workbook);
            }
            if (IsValidData() == false)
            {
                throw new Exception(GetDataErrorString());
            }
        }

        private bool IsValidFormat(XLWorkbook workbook)
        {
            if (IsValidSheetCount(workbook, 2) == false) return false;
            {
                var sheet = workbook.Worksheet(1);
                SheetNameChecker(sheet, "積上領域");
                FormatChecker(sheet.Cell("A1"), "積上領域コード");
                FormatChecker(sheet.Cell("B1"), "直接工事費");
                FormatChecker(sheet.Cell("C1"), "積上領域名称");
            }
            {
                var sheet = workbook.Worksheet(2);
                SheetNameChecker(sheet, "バージョン");
                FormatChecker(sheet.Cell("A1"), "名称");
                FormatChecker(sheet.Cell("A2"), "バージョン");
            }
            if (FormatErrors.Any())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 積上領域シート読み込み
        /// </summary>
        /// <param name="workbook"></param>
        private void ReadStackAreaSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("積上領域");
                // Maps a hierarchy level to the node of the latest row named at that level; a
                // later name at the same level replaces it, so following deeper rows attach to the
                // newest one.
                var nodeTable = new Dictionary<long, long>();
                // Maps a parent node to the highest display order handed out under it so far.
                var sortOrderTable = new Dictionary<long, long>();

                // ノードの初期値を1に設定
                var nodeValue = 1;
                // 行は 2 から
                for (var row = 1; row <= sheet.LastRowUsed().RowNumber(); row += 1)
                {
                    // Row 1 holds the headers, so entries start at row 2.
                    if (row > 1)
                    {
                        // Node numbers run 1, 2, 3 by row, including rows that end up with no
                        // name.
                        var item = new StackAreaHierarchyStruct();

                        // Excel から取得しない項目
                        item.Node = nodeValue++;
                        item.StackAreaCode = sheet.Cell(row, 1).Value.ToString();

                        if (sheet.Cell(row, 2).Value.ToString() == "○")
                        {
                            item.StackAreaType = 1;
                        }
                        else
                        {
                            item.StackAreaType = 0;
                        }

                        for (var column = 1; column <= sheet.LastColumnUsed().ColumnNumber(); column += 1)
                        {
                            // Each non-blank cell from column C onward is a name at level column
                            // minus 2 (C is 1, D is 2); if a row has several, the last one sets
                            // the parent, name and order.
                            if (column > 2 && sheet.Cell(row, column).Value.ToString().Trim() != string.Empty)
                            {
                                // Example: row 2 "A" in C gives node 1, parent 0, order 1; row 3
                                // "B" in D gives node 2, parent 1, order 1; row 4 "C" in D gives
                                // node 3, parent 1, order 2; row 5 "E" in C gives node 4, parent
                                // 0, order 2.
                                var hierarchy = column - 2;

                                // このデータの親は一つ上のセルに記載がある
                                // 一つ上のセルに記載があれば nodeTable から取得する
                                // なければ 0 をセット
                                if (nodeTable.TryGetValue(hierarchy - 1, out var upperHierarchyParentNode))
                                {
                                    item.ParentNode = upperHierarchyParentNode;
                                }
                                else
                                {
                                    // Level 0 is never stored, so column C names always fall here.
                                    item.ParentNode = 0;
                                }

                                // このデータは一つしたのセルの親の可能性あり
                                // 一つしたのセルの値があったら更新
                                if (nodeTable.TryGetValue(hierarchy, out var hierarchyNode))
                                {
                                    // The old entry is removed first because Dictionary.Add throws
                                    // on a key that is already present.
                                    nodeTable.Remove(hierarchy);
                                }
                                nodeTable.Add(hierarchy, item.Node);

                                item.StackAreaName = sheet.Cell(row, column).Value.ToString();

                                // 親ノードごとに表示順の最大値を保存する
                                var order = 1L;
                                if (sortOrderTable.TryGetValue(item.ParentNode, out var orderMax))
                                {
                                    order = orderMax + 1;
                                }
                                else
                                {
                                    order = 1;
                                }
                                item.DisplayOrder = order;
                                // Remove then Add replaces the stored maximum without Add throwing
                                // on the existing key.
                                sortOrderTable.Remove(item.ParentNode);
                                sortOrderTable.Add(item.ParentNode, order);
                            }
                        }

                        // A row with nothing past column B is still added, with a null name,
                        // parent 0 and order 0.
                        StackAreaHierarchies.Add(item);
                    }
                }
            }
        }
    }
}
