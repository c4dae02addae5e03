/*
 * Loads orderer master rows from an Excel workbook into a list of structs while an OrdererExcel is
 * being constructed. The constructor opens the workbook and checks its layout: sheet count, sheet
 * names and header cells. It then reads the first sheet row by row and asks the base class whether
 * the collected data is valid, throwing an Exception with the base class's error text if either
 * stage fails. Reading never stops on a bad value: the helper functions record a message in
 * DataErrors and return 0, so every row is read before the data check runs.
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
    public class OrdererExcel : BaseExcel
    {
        /// <summary>
        /// Filled only by ReadOrdererSheet during construction, with one entry per sheet row from
        /// row 4 through the last used row, in sheet order.
        /// </summary>
        public List<OrdererStruct> Orderers { get; private set; } = new List<OrdererStruct>();

        /// <summary>
        /// 発注元
        /// </summary>
        /// <param name="excelFilePath">Excel file path</param>
        public OrdererExcel(FilePathElement excelFilePath, OrdererExcelVersion excelVersion)
            : base(excelFilePath, excelVersion)
        {
            // The workbook is disposed at the end of this block, so reading and both checks all
            // happen while it is open, and an exception thrown inside still closes the file.
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                // Reading runs only after the layout passes, because it relies on the columns
                // whose headers were just checked.
                ReadOrdererSheet(workbook);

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
            //シート数 3
            if (!IsValidSheetCount(workbook, 3))
            {
                // A wrong sheet count returns at once, so none of the name or header checks below
                // run, and neither do their positional Worksheet(n) lookups.
                return false;
            }

            {
                // Sheets are taken by position here, while ReadOrdererSheet later fetches the
                // first one by the name "発注元". The expected order is the orderer sheet, then the
                // version sheet, then Master. Column E has no header check.
                var worksheet = workbook.Worksheet(1);
                //発注元 シート
                SheetNameChecker(worksheet, "発注元");
                //列:A1, 形式:発注元コード
                FormatChecker(worksheet.Cell("A1"), "発注元コード");
                //列:B1, 形式:発注元名称
                FormatChecker(worksheet.Cell("B1"), "発注元名称");
                //列:C1, 形式:積上編集画面種別・初期値
                FormatChecker(worksheet.Cell("C1"), "積上編集画面種別・初期値");
                //列:D1, 形式:階層形式のレベル固定・初期値
                FormatChecker(worksheet.Cell("D1"), "階層形式のレベル固定・初期値");
                //列:F1, 形式:ライセンス地区
                FormatChecker(worksheet.Cell("F1"), "ライセンス地区");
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

            // The checker calls above return nothing that is inspected. The outcome depends only
            // on whether FormatErrors holds any entries once all of them have run, so a failure on
            // one sheet does not stop the checks of the others.
            if (FormatErrors.Any())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 発注元　シートの読み込む
        /// </summary>
        /// <param name="workbook">Excelワークブック</param>
        void ReadOrdererSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("発注元");
                // Maps the column C text to a view type: "内訳形式" gives 1 and "階層形式" gives 2.
                // Anything else, including a blank cell, gives 0 and adds a row-numbered message
                // to DataErrors.
                int GetDefaultStackViewType(int row)
                {
                    int result;
                    switch(worksheet.Cell(row, 3).Value.ToString())
                    {
                        case "内訳形式":
                            result = 1;
                            break;
                        case "階層形式":
                            result = 2;
                            break;
                        default:
                            result = 0;
                            break;
                    }

                    if(result == 0)
                    {
                        DataErrors.Add(string.Format("{0}行目：積上編集画面種別・初期値の値が正しくありません。", row));
                    }

                    return result;
                }

                int GetDefaultStackFixLevel(int row)
                {
                    int result;
                    // Column D must parse as an integer from 0 through 6, since
                    // Enumerable.Range(0, 7) yields seven values starting at 0. "3" returns 3,
                    // while "7", "-1" or "abc" record an error and return 0.
                    if (!int.TryParse(worksheet.Cell(row, 4).Value.ToString(), out result) || !Enumerable.Range(0, 7).Contains(result))
                    {
                        DataErrors.Add(string.Format("{0}行目：階層形式のレベル固定・初期値の値が正しくありません。", row));
                        return 0;
                    }

                    return result;
                }

                //Rowは4から
                for (var RowIdx = 4; RowIdx <= worksheet.LastRowUsed().RowNumber(); RowIdx++)
                {
                    // Rows 1 to 3 are headers: row 1 holds column titles and district names, and
                    // row 2 holds district codes. Data starts at row 4.
                    var order = new OrdererStruct
                    {
                        OrdererCode = worksheet.Cell(RowIdx, 1).Value.ToString(),
                        OrdererName = worksheet.Cell(RowIdx, 2).Value.ToString(),
                        DefaultStackViewType = GetDefaultStackViewType(RowIdx),
                        DefaultStackFixLevel = GetDefaultStackFixLevel(RowIdx),
                        LicenseDistricts = new List<LicenseDistrictStruct>()
                    };

                    // Columns from F (6) up to the last used column are license districts. A cell
                    // holding exactly "○" links the orderer to that district, whose code comes
                    // from row 2 and name from row 1 of the same column.
                    for (var ColIdx = 6; ColIdx <= worksheet.LastColumnUsed().ColumnNumber(); ColIdx++)
                    {
                        if (worksheet.Cell(RowIdx, ColIdx).Value.ToString() == "○")
                        {
                            var ld = new LicenseDistrictStruct
                            {
                                LicenseDistrictCode = worksheet.Cell(2, ColIdx).Value.ToString(),
                                LicenseDistrictName = worksheet.Cell(1, ColIdx).Value.ToString()
                            };
                            // LicenseDistricts holds a list reference, so adding to it on the
                            // local struct is also seen through the copy stored in Orderers below.
                            order.LicenseDistricts.Add(ld);
                        }
                    }

                    Orderers.Add(order);
                }
            }
        }

        /// <summary>
        /// A value record for one orderer row. DefaultStackViewType is 1 or 2 and
        /// DefaultStackFixLevel is 0 to 6, with 0 in either field after a recorded error.
        /// </summary>
        public struct OrdererStruct
        {
            public string OrdererCode;
            public string OrdererName;
            public int DefaultStackViewType;
            public int DefaultStackFixLevel;
            public List<LicenseDistrictStruct> LicenseDistricts;
        }

        public struct LicenseDistrictStruct
        {
            public string LicenseDistrictCode;
            public string LicenseDistrictName;
        }
    }
}
