/*
 * Reads the orderer-category workbook into a list of code and name pairs. The constructor checks
 * the sheet count and the names and headers of both sheets, and throws with the collected format
 * message when they do not match. Only then is the category sheet read, one entry per row below
 * the header. The data check runs after the workbook is disposed.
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
    /// 積上領域発注元分類読み込みクラス<br/>
    /// 積上領域発注元分類情報情報取得
    /// </summary>
    public class StackAreaOrdererCategoryExcel : BaseExcel
    {
        /// <summary>
        /// Both values are the cells' text as returned by Value.ToString, without trimming.
        /// </summary>
        public struct StackAreaOrdererCategoryStruct
        {
            public string StackAreaOrdererCategoryCode;
            public string StackAreaOrdererCategoryName;
        }

        /// <summary>
        /// One entry per row from 2 to the last used row, in row order; blank rows inside that
        /// range still produce entries with empty text.
        /// </summary>
        public List<StackAreaOrdererCategoryStruct> StackAreaOrdererCategories { get; private set; } = new List<StackAreaOrdererCategoryStruct>();

        public StackAreaOrdererCategoryExcel(string filePath, StackAreaOrdererCategoryExcelVersion excelVersion)
            : base(new FilePathElement(filePath), excelVersion)
        {
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                // A format failure throws before any row is read, so no partly filled object is
                // returned.
                if (IsValidFormat(workbook) == false)
                {
                    throw new Exception(GetFormatErrorString());
                }
                ReadStackAreaOrdererCategorySheet(workbook);
            }
            if (IsValidData() == false)
            {
                throw new Exception(GetDataErrorString());
            }
        }

        private bool IsValidFormat(XLWorkbook workbook)
        {
            // A wrong sheet count returns false at once and skips the header checks.
            if (IsValidSheetCount(workbook, 2) == false) return false;
            {
                var sheet = workbook.Worksheet(1);
                SheetNameChecker(sheet, "発注元分類");
                FormatChecker(sheet.Cell("A1"), "発注元分類コード");
                FormatChecker(sheet.Cell("B1"), "発注元分類名称");
            }
            {
                var sheet = workbook.Worksheet(2);
                SheetNameChecker(sheet, "バージョン");
                FormatChecker(sheet.Cell("A1"), "名称");
                FormatChecker(sheet.Cell("A2"), "バージョン");
            }
            // The result depends only on whether FormatErrors holds any entry once the header
            // checks are done.
            if (FormatErrors.Any())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 積上領域発注元分類シート読み込み
        /// </summary>
        /// <param name="workbook"></param>
        private void ReadStackAreaOrdererCategorySheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("発注元分類");
                // 行は 2 から
                for (var row = 1; row <= sheet.LastRowUsed().RowNumber(); row += 1)
                {
                    // Row 1 is the header row.
                    if (row > 1)
                    {
                        var item = new StackAreaOrdererCategoryStruct();

                        // Column A holds the code and column B the name.
                        item.StackAreaOrdererCategoryCode = sheet.Cell(row, 1).Value.ToString();
                        item.StackAreaOrdererCategoryName = sheet.Cell(row, 2).Value.ToString();

                        StackAreaOrdererCategories.Add(item);
                    }
                }
            }
        }
    }
}
