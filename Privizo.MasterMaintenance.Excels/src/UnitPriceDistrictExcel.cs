/*
 * Reads pricing districts, each with the orderers ticked for it in a grid. The first three rows of
 * the district sheet are headers. Row 1 gives orderer names and row 2 gives orderer codes for each
 * column from D onward. Each later row is a district whose "○" cells pick orderers out of those
 * header columns. Unlike its sibling readers, the constructor takes a ready FilePathElement and
 * runs the data check while the workbook is still open.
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
    /// 単価地区読み込みクラス<br/>
    /// 単価地区情報取得
    /// </summary>
    public class UnitPriceDistrictExcel : BaseExcel
    {
        public List<UnitPriceDistrictStruct> UnitPriceDistricts { get; private set; } = new List<UnitPriceDistrictStruct>();

        public struct UnitPriceDistrictStruct
        {
            public string UnitPriceDistrictCode;
            public string UnitPriceDistrictName;
            /// <summary>
            /// Orderers marked "○" for this district, in column order; empty when none are marked.
            /// </summary>
            public List<OrdererStruct> Orderers;
        }

        public struct OrdererStruct
        {
            public string OrdererCode;
            public string OrdererName;
        }

        public UnitPriceDistrictExcel(FilePathElement excelFilePath, UnitPriceDistrictExcelVersion excelVersion)
            : base(excelFilePath, excelVersion)
        {
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (IsValidFormat(workbook) == false)
                {
                    throw new Exception(GetFormatErrorString());
                }
                ReadUnitPriceDistrictSheet(workbook);
                // The data check runs inside the using block, before the workbook is disposed.
                if (IsValidData() == false)
                {
                    throw new Exception(GetDataErrorString());
                }
            }

        }

        private bool IsValidFormat(XLWorkbook workbook)
        {
            if (IsValidSheetCount(workbook, 2) == false) return false;
            {
                var sheet = workbook.Worksheet(1);
                SheetNameChecker(sheet, "単価地区");
                FormatChecker(sheet.Cell("A1"), "単価地区コード");
                FormatChecker(sheet.Cell("B1"), "単価地区名称");
                // Only A1, B1 and D1 are checked; column C is never read.
                FormatChecker(sheet.Cell("D1"), "発注元");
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

        private void ReadUnitPriceDistrictSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("単価地区");
                // 行は 4 から
                for (var row = 1; row <= sheet.LastRowUsed().RowNumber(); row += 1)
                {
                    // Rows 1 to 3 are headers, so districts start at row 4.
                    if (row > 3)
                    {
                        var item = new UnitPriceDistrictStruct();

                        item.UnitPriceDistrictCode = sheet.Cell(row, 1).Value.ToString();
                        item.UnitPriceDistrictName = sheet.Cell(row, 2).Value.ToString();
                        item.Orderers = new List<OrdererStruct>();

                        // The loop index is shifted by 3 so column 1 reads column D; for example,
                        // "○" in F5 adds the orderer named in F1 with the code in F2.
                        for (var column = 1; column <= sheet.LastColumnUsed().ColumnNumber(); column += 1)
                        {
                            // Only an exact "○" counts; any other text in the cell is ignored.
                            if (sheet.Cell(row, column + 3).Value.ToString() == "○")
                            {
                                var orderer = new OrdererStruct();
                                orderer.OrdererCode = sheet.Cell(2, column + 3).Value.ToString();
                                orderer.OrdererName = sheet.Cell(1, column + 3).Value.ToString();
                                item.Orderers.Add(orderer);
                            }
                        }

                        UnitPriceDistricts.Add(item);
                    }
                }
            }
        }
    }
}
