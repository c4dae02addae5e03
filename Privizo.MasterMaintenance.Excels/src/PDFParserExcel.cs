/*
 * Loads PDF parser master rows from a two-sheet Excel workbook into a list of structs at
 * construction. The constructor checks sheet count, sheet names and header cells, reads the parser
 * sheet, and then asks the base class to validate the data. If either check fails it throws an
 * Exception with the base class's error text. Each parser row carries the orderers marked for it
 * in the columns from E onward.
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
    public class PDFParserExcel : BaseExcel
    {
        /// <summary>
        /// One entry per sheet row from row 4 to the last used row, filled only during
        /// construction.
        /// </summary>
        public List<PDFParserStruct> PDFParsers { get; private set; } = new List<PDFParserStruct>();

        /// <summary>
        /// パーサー
        /// </summary>
        /// <param name="excelFilePath">Excel file path</param>
        public PDFParserExcel(FilePathElement excelFilePath, PDFParserExcelVersion excelVersion)
            : base(excelFilePath, excelVersion)
        {
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                // The parser sheet is read only after the layout check passes, and the data check
                // follows while the workbook is still open.
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                ReadPDFParserSheet(workbook);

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
                // Returning here skips every sheet name and header check, including the positional
                // Worksheet(1) and Worksheet(2) lookups below.
                return false;
            }

            {
                var worksheet = workbook.Worksheet(1);
                //PDFパーサー　シート
                SheetNameChecker(worksheet, "PDFパーサー");
                //列:A1, 形式:PDFパーサータイプ
                FormatChecker(worksheet.Cell("A1"), "PDFパーサータイプ");
                //列:B1, 形式:PDFパーサー名称
                FormatChecker(worksheet.Cell("B1"), "PDFパーサー名称");
                //列:C1, 形式:備考
                FormatChecker(worksheet.Cell("C1"), "備考");
                //列:E1, 形式:発注元
                FormatChecker(worksheet.Cell("E1"), "発注元");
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

            // All checker calls run first, and the result depends only on whether FormatErrors has
            // entries afterwards.
            if (FormatErrors.Any())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// PDFパーサー　シートの読み込む
        /// </summary>
        /// <param name="workbook">Excelワークブック</param>
        void ReadPDFParserSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("PDFパーサー");
                //Rowは1から
                for (var RowIdx = 1; RowIdx <= worksheet.LastRowUsed().RowNumber(); RowIdx++)
                {
                    // Rows 1 to 3 are headers: row 1 holds orderer names and row 2 orderer codes
                    // above the marker columns.
                    if (RowIdx > 3)
                    {
                        // Column A is read with int.Parse, so a blank or non-numeric type throws a
                        // FormatException out of the constructor instead of being added to
                        // DataErrors.
                        var pdfp = new PDFParserStruct
                        {
                            PDFParserType = int.Parse(worksheet.Cell(RowIdx, 1).Value.ToString()),
                            PDFParserName = worksheet.Cell(RowIdx, 2).Value.ToString(),
                            Remarks = worksheet.Cell(RowIdx, 3).Value.ToString(),
                            Orderers = new List<OrdererStruct>()
                        };
                        // Each read is offset by 4, so reading starts at column E. With G (7) as
                        // the last used column, the loop reads E through K, and only E through G
                        // can hold a mark.
                        for (var ColIdx = 1; ColIdx <= worksheet.LastColumnUsed().ColumnNumber(); ColIdx++)
                        {
                            // A cell of exactly "○" links the parser to the orderer whose code is
                            // in row 2 and name in row 1 of that column.
                            if (worksheet.Cell(RowIdx, ColIdx + 4).Value.ToString() == "○")
                            {
                                var o = new OrdererStruct
                                {
                                    OrdererCode = worksheet.Cell(2, ColIdx + 4).Value.ToString(),
                                    OrdererName = worksheet.Cell(1, ColIdx + 4).Value.ToString()
                                };
                                pdfp.Orderers.Add(o);
                            }
                        }
                        PDFParsers.Add(pdfp);
                    }
                }
            }
        }

        public struct PDFParserStruct
        {
            public int PDFParserType;
            public string PDFParserName;
            public string Remarks;
            public List<OrdererStruct> Orderers;
        }

        /// <summary>
        /// A type distinct from OrdererExcel.OrdererStruct that holds only the code and name taken
        /// from the header rows.
        /// </summary>
        public struct OrdererStruct
        {
            public string OrdererCode;
            public string OrdererName;
        }
    }
}
