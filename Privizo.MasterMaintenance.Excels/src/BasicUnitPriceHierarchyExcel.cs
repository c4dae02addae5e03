/*
 * Reads the hierarchy workbook in the constructor. It checks the sheet count, sheet names and
 * header cells, turns each data row from row 2 down into a BasicUnitPriceHierarchyStruct, then
 * checks the collected data. Rows become typed records through ClosedXmlRangeConverter. Two
 * dictionaries carry state across rows: the latest node at each hierarchy level, which supplies
 * parents, and the last display order given under each parent. Format errors throw before any row
 * is read, and data errors throw only after the whole sheet is processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Elements;
using Privizo.MasterMaintenance.ExcelVersions;
using ClosedXML.Excel;
using Privizo.MasterMaintenance.Excels.Bases;

namespace Privizo.MasterMaintenance.Excels;

public class BasicUnitPriceHierarchyExcel : BaseExcel
{
    public List<BasicUnitPriceHierarchyStruct> BasicUnitPriceHierarchies { get; private set; }

    public BasicUnitPriceHierarchyExcel(string filePath, BasicUnitPriceHierarchyExcelVersion excelVersion)
		: base(new FilePathElement(filePath), excelVersion)
	{
        BasicUnitPriceHierarchies = new List<BasicUnitPriceHierarchyStruct>();

        using (var workbook = new XLWorkbook(ExcelFilePath.Value))
        {
            if (!IsValidFormat(workbook))
            {
                throw new Exception(GetFormatErrorString());
            }

            ReadBasicUnitPriceHierarchySheet(workbook);
        }
        if (!IsValidData())
        {
            throw new Exception(GetDataErrorString());
        }
    }

    private bool IsValidFormat(XLWorkbook workbook)
    {
        // Three sheets are required, and a wrong count returns at once without checking names or
        // headers.
        if(!IsValidSheetCount(workbook, 3))
        {
            return false;
        }

        {
            var worksheet = workbook.Worksheet(1);
            SheetNameChecker(worksheet, "基礎単価階層");
            FormatChecker(worksheet.Cell("A1"), "要素タイプ");

            for (int c = 2; c <= 11; c++)
            {
                FormatChecker(worksheet.Cell(1, c), "階層構造");
            }
        }

        {
            var worksheet = workbook.Worksheet(2);
            SheetNameChecker(worksheet, "バージョン");

            FormatChecker(worksheet.Cell("A1"), "名称");
            FormatChecker(worksheet.Cell("A2"), "バージョン");
        }

        {
            var worksheet = workbook.Worksheet(3);
            SheetNameChecker(worksheet, "Master");
        }

        if (FormatErrors.Any())
        {
            return false;
        }
        return true;
    }

    private void ReadBasicUnitPriceHierarchySheet(XLWorkbook workbook)
    {
        {
            var worksheet = workbook.Worksheet("基礎単価階層");
            var converter = new ClosedXmlRangeConverter<HierarchyRow>(worksheet, 2);
            var records = converter.ToList();
            // parentNodeCache maps a hierarchy level (column index 1 to 11) to the node last
            // placed at that level, and cache maps a parent node ID to the last display order used
            // under it, with 0 standing for the root.
            var parentNodeCache = new Dictionary<long, long>(); //key階層 value ノードID
            var cache = new Dictionary<long, long>(); //key 親ノードID value 表示順

            long node = 0;
            foreach (var record in records)
            {


                var col = new BasicUnitPriceHierarchyStruct();
                col.Node = ++node;

                if(record.ElementType == "分類")
                {
                    col.ElementType = BasicUnitPriceHierarchyStruct.ELEMENT_TYPE_CLASSIFICATION;
                }else if(record.ElementType == "基礎単価")
                {
                    col.ElementType = BasicUnitPriceHierarchyStruct.ELEMENT_TYPE_BASIC_UNIT_PRICE;
                }
                else
                {
                    // An unrecognised type leaves ElementType at 0, so each non-empty hierarchy
                    // cell of that row adds the error again further down, and the row is still
                    // added.
                    DataErrors.Add($"Element Type is Not Supported.");
                }

                // Only non-empty columns change state. If a row fills several columns, each pass
                // overwrites ParentNode, the name or code and DisplayOrder, so the rightmost
                // filled column decides them.
                for (int i = 1; i <= HierarchyRow.HierarchyColCount; i++)
                {
                    var val = record.GetHierarchyValue(i).Trim();

                    if(val is null || val == string.Empty)
                    {
                        continue;
                    }

                    long parentNode = 0;
                    // The parent is the node last placed one level up, so rows must come in tree
                    // order. Level 1 looks up key 0, which is never stored, so its parent is
                    // always 0. For example, a level-1 category (node 1), a level-2 category (node
                    // 2) and two level-3 prices (nodes 3 and 4) get parents 0, 1, 2 and 2.
                    if (parentNodeCache.TryGetValue(i - 1, out parentNode))
                    {
                        col.ParentNode = parentNode;
                    }
                    else { 
                        col.ParentNode = 0;
                    }

                    // Replacing the entry makes later rows one level deeper hang under this node,
                    // while deeper levels keep their older entries until they are overwritten.
                    if (parentNodeCache.TryGetValue(i, out parentNode))
                    {
                        parentNodeCache.Remove(i);
                    }
                    parentNodeCache.Add(i, col.Node);

                    if(col.ElementType == BasicUnitPriceHierarchyStruct.ELEMENT_TYPE_CLASSIFICATION)
                    {
                        col.CategoryName = val;
                    }
                    else if (col.ElementType == BasicUnitPriceHierarchyStruct.ELEMENT_TYPE_BASIC_UNIT_PRICE)
                    {
                        col.BasicUnitPriceCode = val;
                    }
                    else
                    {
                        DataErrors.Add($"Element Type is Not Supported.");
                    }

                    // Order counts from 1 per parent. In the example above, nodes 3 and 4 get 1
                    // and 2 under node 2, and a later level-1 category (node 5) gets 2 under root
                    // 0.
                    long displayOrder = 1;
                    if (cache.TryGetValue(col.ParentNode, out displayOrder))
                    {
                        displayOrder++;
                    }
                    else
                    {
                        displayOrder = 1;
                    }
                    col.DisplayOrder = displayOrder;

                    cache.Remove(col.ParentNode);
                    cache.Add(col.ParentNode, displayOrder);



                }
                // A row with no filled hierarchy cell is still added, with ParentNode 0 and
                // DisplayOrder 0 from the struct defaults.
                this.BasicUnitPriceHierarchies.Add(col);
            }
        }
    }

    /// <summary>
    /// ClosedXmlRangeConverter maps the public properties to columns in the order reflection
    /// returns them: ElementType to column A and Hierarchy1 to Hierarchy11 to columns B through L.
    /// HierarchyColCount is a static field, so it takes no column.
    /// </summary>
    private record HierarchyRow
    {
        public static int HierarchyColCount = 11;

        public string ElementType { get; set; }
        public string Hierarchy1 { get; set ; }
        public string Hierarchy2 { get; set ; }
        public string Hierarchy3 { get; set ; }
        public string Hierarchy4 { get; set ; }
        public string Hierarchy5 { get; set ; }
        public string Hierarchy6 { get; set ; }
        public string Hierarchy7 { get; set ; }
        public string Hierarchy8 { get; set ; }
        public string Hierarchy9 { get; set ; }
        public string Hierarchy10 { get; set ; }
        public string Hierarchy11 { get; set ; }

        /// <summary>
        /// Maps a 1-based level to its property, and any level outside 1 to 11 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string GetHierarchyValue(int col)
        {
            return col switch
            {
                1 =>  this.Hierarchy1 ,
                2 =>  this.Hierarchy2 ,
                3 =>  this.Hierarchy3 ,
                4 =>  this.Hierarchy4 ,
                5 =>  this.Hierarchy5 ,
                6 =>  this.Hierarchy6 ,
                7 =>  this.Hierarchy7 ,
                8 =>  this.Hierarchy8 ,
                9 =>  this.Hierarchy9 ,
                10 =>  this.Hierarchy10 ,
                11 =>  this.Hierarchy11 ,
                _ => throw new ArgumentOutOfRangeException(nameof(col))
            };
            
        }
    } 


    /// <summary>
    /// 基礎単価階層
    /// </summary>
    public struct  BasicUnitPriceHierarchyStruct
    {
        public const short ELEMENT_TYPE_CLASSIFICATION = 1; //種類コード：分類
        public const short ELEMENT_TYPE_BASIC_UNIT_PRICE = 2; //種類コード：基礎単価
        public long Node ; //基礎単価階層ノード ID
        public long ParentNode; //親基礎単価階層ノード ID
        public short ElementType; //種類コード
        public string? CategoryCode; //分類ID
        public string? CategoryName; //分類名称
        public string? BasicUnitPriceCode; //基礎単価マスタ
        public long DisplayOrder; //表示順
    }
}
