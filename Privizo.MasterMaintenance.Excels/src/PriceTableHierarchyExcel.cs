/*
 * Reads a price table hierarchy from the first sheet of a three-sheet workbook into a flat list of
 * nodes, each carrying its parent node and display order. Every data row becomes one node numbered
 * from its row, and the column holding the row's text sets its depth. Two dictionaries carry state
 * across rows: the latest node seen at each depth, and the last display order given under each
 * parent. A node's parent is therefore the closest earlier row one column to the left. Layout and
 * data checks bracket the reading, and either failure throws an Exception with the base class's
 * error text.
 */
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using ClosedXML.Excel;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Privizo.MasterMaintenance.Excels
{
    public class PriceTableHierarchyExcel : BaseExcel
    {
        public List<PriceTableHierarchyStruct> PriceTableHierarchies { get; private set; }

        /// <summary>
        /// 代価表階層
        /// </summary>
        /// <param name="filePath">Excel file path</param>
        public PriceTableHierarchyExcel(string filePath, PriceTableHierarchyExcelVersion excelVersion)
            : base(new FilePathElement(filePath), excelVersion)
        {
            // The property has no initializer, so the list must exist before
            // ReadPriceTableHierarchySheet adds to it.
            PriceTableHierarchies = new List<PriceTableHierarchyStruct>();

            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                ReadPriceTableHierarchySheet(workbook);
            }

            // The data check runs after the using block has disposed the workbook.
            if (!IsValidData())
            {
                throw new Exception(GetDataErrorString());
            }
        }

        /// <summary>
        /// Excelワークブックの形式が正しいかのチェック
        /// </summary>
        /// <param name="workbook">Excelワークブック</param>
        /// <returns>
        ///   <c>true</c> 適正の場合;それ以外場合は、<c>false</c>.
        /// </returns>
        bool IsValidFormat(XLWorkbook workbook)
        {
            //シート数 3
            if (!IsValidSheetCount(workbook, 3))
            {
                return false;
            }

            {
                var worksheet = workbook.Worksheet(1);
                //代価表階層 シート
                SheetNameChecker(worksheet, "代価表階層");
                //両方有り
                FormatChecker(worksheet.Cell("A1"), "要素タイプ");
                // Columns B through K share the header "階層構造", giving ten depth columns. The
                // reader itself walks to the last used column regardless.
                FormatChecker(worksheet.Cell("B1"), "階層構造");
                FormatChecker(worksheet.Cell("C1"), "階層構造");
                FormatChecker(worksheet.Cell("D1"), "階層構造");
                FormatChecker(worksheet.Cell("E1"), "階層構造");
                FormatChecker(worksheet.Cell("F1"), "階層構造");
                FormatChecker(worksheet.Cell("G1"), "階層構造");
                FormatChecker(worksheet.Cell("H1"), "階層構造");
                FormatChecker(worksheet.Cell("I1"), "階層構造");
                FormatChecker(worksheet.Cell("J1"), "階層構造");
                FormatChecker(worksheet.Cell("K1"), "階層構造");
            }
            {
                var worksheet = workbook.Worksheet(2);
                //バージョン　シート
                SheetNameChecker(worksheet, "バージョン");
                //列:A1, 形式:名称
                FormatChecker(worksheet.Cell("A1"), "名称");
                //列:A2, 形式:バージョン
                FormatChecker(worksheet.Cell("A2"), "バージョン");
            }
            {
                var worksheet = workbook.Worksheet(3);
                //Master　シート
                SheetNameChecker(worksheet, "Master");
            }

            if (FormatErrors.Any())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 代価表階層　シートの読み込む
        /// </summary>
        /// <param name="workbook">Excelワークブック</param>
        void ReadPriceTableHierarchySheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("代価表階層");
                // DicParent maps a depth (column number minus 1) to the node last placed at that
                // depth. DicDisOrder maps a parent node to the display order last given to one of
                // its children.
                var DicParent = new Dictionary<long, long>();
                var DicDisOrder = new Dictionary<long, long>();

                //Rowは1から
                for (var RowIdx = 1; RowIdx <= worksheet.LastRowUsed().RowNumber(); RowIdx++)
                {
                    if (RowIdx > 1)
                    {
                        var pth = new PriceTableHierarchyStruct();
                        // Row 1 is the header, so row 2 becomes node 1 and every node number is
                        // its row number minus one.
                        pth.Node = RowIdx - 1;

                        if (worksheet.Cell(RowIdx, 1).Value.ToString() == "分類")
                        {
                            pth.ElementType = 1;
                        }
                        else if(worksheet.Cell(RowIdx, 1).Value.ToString() == "歩掛")
                        {
                            pth.ElementType = 2;
                        }
                        else if (worksheet.Cell(RowIdx, 1).Value.ToString() == "機械運転単価表")
                        {
                            pth.ElementType = 3;
                        }
                        else if (worksheet.Cell(RowIdx, 1).Value.ToString() == "施工パッケージ")
                        {
                            pth.ElementType = 4;
                        }
                        else
                        {
                            // An unrecognised type leaves ElementType at 0 and adds this message.
                            // The same message is added again for each non-empty cell in the row.
                            DataErrors.Add("Element Type is Not Supported.");
                        }

                        for (var ColIdx = 1; ColIdx <= worksheet.LastColumnUsed().ColumnNumber(); ColIdx++)
                        {
                            // Column A holds the type, so only columns B onward count, and only
                            // cells that are non-empty after trimming. Each such cell is
                            // processed, so if a row has several, the last one decides the parent,
                            // name or code and display order. A row with no text keeps ParentNode
                            // and DisplayOrder at 0.
                            if(ColIdx > 1 && worksheet.Cell(RowIdx, ColIdx).Value.ToString().Trim() != string.Empty)
                            {
                                long ParentNode = 0;
                                // The parent is the node last recorded one level shallower. For
                                // column B the lookup key is 0, which is never stored, so
                                // top-level nodes get parent 0.
                                if (DicParent.TryGetValue( (ColIdx - 2) , out ParentNode))
                                {
                                    pth.ParentNode = ParentNode;
                                }
                                else
                                {
                                    pth.ParentNode = 0;
                                }

                                // Dictionary.Add throws on an existing key, so the previous node
                                // at this depth is removed before this node takes its place.
                                if (DicParent.TryGetValue( ColIdx - 1 , out ParentNode))
                                {
                                    DicParent.Remove( ColIdx - 1 );
                                }
                                DicParent.Add( ColIdx - 1 , pth.Node );

                                if (pth.ElementType == 1)
                                {
                                    pth.CategoryName = worksheet.Cell(RowIdx, ColIdx).Value.ToString();
                                }
                                else if (pth.ElementType == 2)
                                {
                                    pth.PriceTableCode = worksheet.Cell(RowIdx, ColIdx).Value.ToString();
                                }
                                else if (pth.ElementType == 3)
                                {
                                    pth.PriceTableCode = worksheet.Cell(RowIdx, ColIdx).Value.ToString();
                                }
                                else if (pth.ElementType == 4)
                                {
                                    pth.PriceTableCode = worksheet.Cell(RowIdx, ColIdx).Value.ToString();
                                }
                                else
                                {
                                    DataErrors.Add("Element Type is Not Supported.");
                                }

                                // Example: row 2 with text in B gives node 1, parent 0, order 1.
                                // Row 3 with text in C gives node 2, parent 1, order 1. Row 4 with
                                // text in C gives node 3, parent 1, order 2. Row 5 with text in B
                                // gives node 4, parent 0, order 2.
                                long iDisOrder = 1;
                                if (DicDisOrder.TryGetValue(pth.ParentNode, out iDisOrder))
                                {
                                    iDisOrder++;
                                }
                                else
                                {
                                    iDisOrder = 1;
                                }

                                pth.DisplayOrder = iDisOrder;

                                // Remove and then Add replaces this parent's counter, since Add
                                // alone would throw on a second child. Remove on a missing key
                                // just returns false.
                                DicDisOrder.Remove(pth.ParentNode);
                                DicDisOrder.Add(pth.ParentNode, iDisOrder);
                            }
                        }
                        PriceTableHierarchies.Add(pth);
                    }
                }
            }
        }

        /// <summary>
        /// One node of the flattened tree. ElementType 1 to 4 stands for 分類, 歩掛, 機械運転単価表 and
        /// 施工パッケージ; 分類 rows fill CategoryName and the other types fill PriceTableCode.
        /// </summary>
        public struct PriceTableHierarchyStruct
        {
            public long Node;
            public long ParentNode;
            public Int16 ElementType;
            public string CategoryCode;
            public string CategoryName;
            public string PriceTableCode;
            public long DisplayOrder;
        }
    }
}
