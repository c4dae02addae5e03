/*
 * Reads report category codes and names from a two-sheet Excel workbook into a list at
 * construction. The constructor checks sheet count, sheet names and header cells, then reads each
 * row below the header into a struct. It then asks the base class to validate the data while the
 * workbook is still open, throwing an Exception with the base class's error text if either check
 * fails.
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
    public class ReportCategoryExcel : BaseExcel
    {
        /// <summary>
        /// Unlike the other lists, this one has a public setter, so callers can replace the list
        /// after construction.
        /// </summary>
        public List<ReportCategoryStruct> ReportCategories { get; set; } = new List<ReportCategoryStruct>();

        /// <summary>
        /// 帳票分類
        /// </summary>
        /// <param name="filePath">Excel file path</param>
        public ReportCategoryExcel(string filePath, ReportCategoryExcelVersion excelVersion)
            : base(new FilePathElement(filePath), excelVersion)
        {
            // Both checks and the reading run inside this block, so the file stays open until the
            // data check finishes.
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                ReadReportCategorySheet(workbook);

                if (!IsValidData())
                {
                    throw new Exception(GetDataErrorString());
                }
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
                //帳票分類 シート
                SheetNameChecker(worksheet, "帳票分類");
                //列:A1, 形式:記述1 帳票分類コード
                FormatChecker(worksheet.Cell("A1"), "帳票分類コード");
                //列:B1, 形式:記述1 帳票分類名称
                FormatChecker(worksheet.Cell("B1"), "帳票分類名称");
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
        /// 帳票分類　シートの読み込む
        /// </summary>
        /// <param name="workbook">Excelワークブック</param>
        void ReadReportCategorySheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("帳票分類");
                //Rowは2から
                for (var RowIdx = 2; RowIdx <= worksheet.LastRowUsed().RowNumber(); RowIdx++)
                {
                    // Each row from 2 up to the last used row adds one entry, including blank rows
                    // inside that range, and this method adds nothing to DataErrors.
                    ReportCategories.Add(
                        new ReportCategoryStruct
                        {
                            ReportCategoryCode = worksheet.Cell(RowIdx, 1).Value.ToString(),
                            ReportCategoryName = worksheet.Cell(RowIdx, 2).Value.ToString(),
                        });
                }
            }
        }

        public struct ReportCategoryStruct
        {
            public string ReportCategoryCode;
            public string ReportCategoryName;
        }
    }
}
