/*
 * Reads standard category codes and names from a two-sheet Excel workbook into a list at
 * construction. The constructor checks sheet count, sheet names and header cells, then copies each
 * row below the header into a struct. After closing the workbook it lets the base class judge the
 * data, throwing an Exception with the base class's error text if either check fails.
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
    public class PriceTableStandardCategoryExcel : BaseExcel
    {
        public List<PriceTableStandardCategoryStruct> PriceTableStandardCategories { get; private set; }

        /// <summary>
        /// 規準分類
        /// </summary>
        /// <param name="filePath">Excel file path</param>
        public PriceTableStandardCategoryExcel(string filePath, PriceTableStandardCategoryExcelVersion excelVersion)
            : base(new FilePathElement(filePath), excelVersion)
        {
            // The property has no initializer, so the list is created before the sheet is read.
            PriceTableStandardCategories = new List<PriceTableStandardCategoryStruct>();

            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                ReadPriceTableStandardCategorySheet(workbook);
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
            //シート数 2
            if (!IsValidSheetCount(workbook, 2))
            {
                // A wrong sheet count returns before any positional Worksheet lookup or header
                // check runs.
                return false;
            }

            {
                var worksheet = workbook.Worksheet(1);
                //基準分類 シート
                SheetNameChecker(worksheet, "基準分類");
                //列:A1, 形式:記述1 基準分類コード
                FormatChecker(worksheet.Cell("A1"), "基準分類コード");
                //列:B1, 形式:記述1 基準分類名称
                FormatChecker(worksheet.Cell("B1"), "基準分類名称");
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

            // Every checker runs first, and the verdict depends only on whether FormatErrors has
            // entries afterwards.
            if (FormatErrors.Any())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 規準分類　シートの読み込む
        /// </summary>
        /// <param name="workbook">Excelワークブック</param>
        void ReadPriceTableStandardCategorySheet(XLWorkbook workbook)
        {
            {
                // The sheet is fetched by the name "基準分類", which is the same name the format check
                // compared for sheet 1.
                var worksheet = workbook.Worksheet("基準分類");
                //Rowは1から
                for (var RowIdx = 1; RowIdx <= worksheet.LastRowUsed().RowNumber(); RowIdx++)
                {
                    // Row 1 holds headers, so data starts at row 2. Each row up to the last used
                    // one becomes an entry with the text of columns A and B, and this method adds
                    // nothing to DataErrors.
                    if (RowIdx > 1)
                    {
                        var ptsc = new PriceTableStandardCategoryStruct();
                        ptsc.PriceTableStandardCategoryCode = worksheet.Cell(RowIdx, 1).Value.ToString();
                        ptsc.PriceTableStandardCategoryName = worksheet.Cell(RowIdx, 2).Value.ToString();

                        PriceTableStandardCategories.Add(ptsc);
                    }
                }
            }
        }

        public struct PriceTableStandardCategoryStruct
        {
            public string PriceTableStandardCategoryCode;
            public string PriceTableStandardCategoryName;
        }
    }
}
