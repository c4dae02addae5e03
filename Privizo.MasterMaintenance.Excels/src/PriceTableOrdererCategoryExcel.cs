/*
 * Reads orderer category codes and names from a two-sheet Excel workbook into a list at
 * construction. The constructor checks sheet count, sheet names and header cells, then reads each
 * row below the header into a struct. After the workbook is closed it lets the base class judge
 * the data, throwing an Exception with the base class's error text if either check fails.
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
    public class PriceTableOrdererCategoryExcel : BaseExcel
    {
        public List<PriceTableOrdererCategoryStruct> PriceTableOrdererCategories { get; private set; }

        /// <summary>
        /// 発注元分類
        /// </summary>
        /// <param name="filePath">Excel file path</param>
        public PriceTableOrdererCategoryExcel(string filePath, PriceTableOrdererCategoryExcelVersion excelVersion)
            : base(new FilePathElement(filePath), excelVersion)
        {
            // The property has no initializer, so the list must be created before the sheet is
            // read.
            PriceTableOrdererCategories = new List<PriceTableOrdererCategoryStruct>();

            // Opens the filePath argument directly; the base constructor received the same path
            // wrapped in a FilePathElement.
            using (var workbook = new XLWorkbook(filePath))
            {
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                ReadPriceTableOrdererCategorySheet(workbook);
            }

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
                //発注元分類 シート
                SheetNameChecker(worksheet, "発注元分類");
                //列:A1, 形式:記述1 発注元分類コード
                FormatChecker(worksheet.Cell("A1"), "発注元分類コード");
                //列:B1, 形式:記述1 発注元分類名称
                FormatChecker(worksheet.Cell("B1"), "発注元分類名称");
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
        /// 発注元分類　シートの読み込む
        /// </summary>
        /// <param name="workbook">Excelワークブック</param>
        void ReadPriceTableOrdererCategorySheet(XLWorkbook workbook)
        {
            {
                // The sheet is fetched by name here, while the format check looked at it by
                // position 1.
                var worksheet = workbook.Worksheet("発注元分類");
                //Rowは1から
                for (var RowIdx = 1; RowIdx <= worksheet.LastRowUsed().RowNumber(); RowIdx++)
                {
                    // Row 1 holds headers, so data starts at row 2. Every row up to the last used
                    // one becomes an entry holding whatever text columns A and B contain, and
                    // nothing in this method adds to DataErrors.
                    if (RowIdx > 1)
                    {
                        var ptoc = new PriceTableOrdererCategoryStruct();
                        ptoc.PriceTableOrdererCategoryCode = worksheet.Cell(RowIdx, 1).Value.ToString();
                        ptoc.PriceTableOrdererCategoryName = worksheet.Cell(RowIdx, 2).Value.ToString();

                        PriceTableOrdererCategories.Add(ptoc);
                    }
                }
            }
        }

        public struct PriceTableOrdererCategoryStruct
        {
            public string PriceTableOrdererCategoryCode;
            public string PriceTableOrdererCategoryName;
        }
    }
}
