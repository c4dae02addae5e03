/*
 * Reads one yardstick common table from a four-sheet workbook: its basic information, its numbered
 * remarks and a cell-by-cell copy of the table sheet. After the format check passes, the three
 * readers run in sheet order while the workbook is open. The data check follows after the workbook
 * is disposed. Each cell of the table sheet is stored with its address, its text and a type taken
 * from its fill colour.
 */
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MasterMaintenance.Excels
{
    /// <summary>
    /// 目安共通表読み込みクラス<br/>
    /// 目安共通表基本情報、目安共通表備考、目安共通表セル情報取得
    /// </summary>
    public class YardstickCommonTableExcel : BaseExcel
    {
        /// <summary>
        /// Set once from column B of the basic information sheet; its Remarks field is not filled
        /// here, because remarks go to YardstickCommonTableRemarks.
        /// </summary>
        public YardstickCommonTableStruct YardstickCommonTable { get; set; }
        public List<YardstickCommonTableRemarksStruct> YardstickCommonTableRemarks { get; set; } = new List<YardstickCommonTableRemarksStruct>();
        /// <summary>
        /// One entry per cell of the used rectangle of the 共通表 sheet, blank cells included, listed
        /// row by row.
        /// </summary>
        public List<YardstickCommonTableCellStruct> YardstickCommonTableCells { get; set; } = new List<YardstickCommonTableCellStruct>();

        public struct YardstickCommonTableStruct
        {
            public string CommonTableCode;
            public string CommonTableNumber;
            public string CommonTableTitle;
            public string Remarks;
        }
        public struct YardstickCommonTableRemarksStruct
        {
            public string Remarks;
        }
        /// <summary>
        /// Cell is the address text such as "B3"; CellType is 1, 2 or 3 depending on the fill
        /// colour.
        /// </summary>
        public struct YardstickCommonTableCellStruct
        {
            public string Cell;
            public short CellType;
            public string CellValue;
        }

        public YardstickCommonTableExcel(string filePath, YardstickCommonTableExcelVersion excelVersion)
            : base(new FilePathElement(filePath), excelVersion)
        {
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (IsValidFormat(workbook) == false)
                {
                    throw new Exception(GetFormatErrorString());
                }
                // The readers have no dependency on each other; each fills its own property.
                ReadCommonTableBaseInformationSheet(workbook);
                ReadCommonTableRemarksSheet(workbook);
                ReadCommonTableSheet(workbook);
            }
            if (IsValidData() == false)
            {
                throw new Exception(GetDataErrorString());
            }
        }

        private bool IsValidFormat(XLWorkbook workbook)
        {
            // Four sheets are expected; 共通表 is checked only for its name, as its content is read
            // cell by cell without headers.
            if (IsValidSheetCount(workbook, 4) == false) return false;
            {
                var sheet = workbook.Worksheet(1);
                SheetNameChecker(sheet, "共通表基本情報");
                FormatChecker(sheet.Cell("A1"), "表コード（内部用）");
                FormatChecker(sheet.Cell("A2"), "表番");
                FormatChecker(sheet.Cell("A3"), "表題");
            }
            {
                var sheet = workbook.Worksheet(2);
                SheetNameChecker(sheet, "共通表備考");
                FormatChecker(sheet.Cell("A1"), "番号");
                FormatChecker(sheet.Cell("B1"), "備考");
            }
            {
                var sheet = workbook.Worksheet(3);
                SheetNameChecker(sheet, "共通表");
            }
            {
                var sheet = workbook.Worksheet(4);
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

        private void ReadCommonTableBaseInformationSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("共通表基本情報");
                var item = new YardstickCommonTableStruct();
                // Values sit in column B, beside the labels that the format check verifies in
                // column A.
                item.CommonTableCode = sheet.Cell(1, 2).Value.ToString();  // 共通表コード
                item.CommonTableNumber = sheet.Cell(2, 2).Value.ToString(); // 共通表番
                item.CommonTableTitle = sheet.Cell(3, 2).Value.ToString(); // 共通表題

                YardstickCommonTable = item;
            }
        }

        private void ReadCommonTableRemarksSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("共通表備考");
                // 行は 2 から
                for (var row = 1; row <= sheet.LastRowUsed().RowNumber(); row += 1)
                {
                    // Row 1 is the header row.
                    if (row != 1)
                    {
                        // A row is skipped only when both the number and the remark are blank
                        // after trimming.
                        if (!sheet.Cell(row, 1).Value.ToString().Trim().Equals(string.Empty)
                            || !sheet.Cell(row, 2).Value.ToString().Trim().Equals(string.Empty))
                        {
                            var sb = new StringBuilder();
                            // Example: A "1" and B "text" give "1. text"; an empty A gives "text"
                            // alone. This test does not trim, so an A cell holding only spaces
                            // still takes the "A. " form.
                            if (string.IsNullOrEmpty(sheet.Cell(row, 1).Value.ToString()))
                            {
                                sb.Append(RemoveLineFeedCode(sheet.Cell(row, 2).Value.ToString()));
                            }
                            else
                            {
                                sb.Append(sheet.Cell(row, 1).Value.ToString());
                                sb.Append(". ");
                                sb.Append(RemoveLineFeedCode(sheet.Cell(row, 2).Value.ToString()));
                            }

                            var item = new YardstickCommonTableRemarksStruct();
                            item.Remarks = sb.ToString();

                            YardstickCommonTableRemarks.Add(item);
                        }
                    }
                }
            }
        }

        private void ReadCommonTableSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("共通表");
                // The rectangle runs from A1 to the last used row and column; with 3 rows and 4
                // columns, 12 entries are added in the order A1 to D1, then A2 to D2, then A3 to
                // D3.
                for (var row = 1; row <= sheet.LastRowUsed().RowNumber(); row += 1)
                {
                    for (var column = 1; column <= sheet.LastColumnUsed().ColumnNumber(); column += 1)
                    {
                        var item = new YardstickCommonTableCellStruct();

                        var cell = sheet.Cell(row, column);
                        item.Cell = cell.Address.ToString();
                        // The tint is compared by exact double equality, so the same theme colour
                        // with any other tint, or any non-theme fill, falls through to type 3.
                        if (cell.Style.Fill.BackgroundColor.ColorType == XLColorType.Theme
                            && cell.Style.Fill.BackgroundColor.ThemeColor == XLThemeColor.Accent6
                            && cell.Style.Fill.BackgroundColor.ThemeTint == -0.249977111117893)
                        {
                            item.CellType = 1;
                        }
                        else if (cell.Style.Fill.BackgroundColor.ColorType == XLColorType.Theme
                            && cell.Style.Fill.BackgroundColor.ThemeColor == XLThemeColor.Accent1
                            && cell.Style.Fill.BackgroundColor.ThemeTint == -0.249977111117893)
                        {
                            item.CellType = 2;
                        }
                        else
                        {
                            item.CellType = 3;
                        }

                        // Blank cells are kept as entries with empty text.
                        item.CellValue = RemoveLineFeedCode(cell.Value.ToString());

                        YardstickCommonTableCells.Add(item);
                    }
                }
            }
        }
        
    }
}
