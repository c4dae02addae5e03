/*
 * Reads the list of units from the 単位 sheet of a three-sheet workbook. The constructor checks the
 * format, then walks column A from row 2 to the last used row. Each empty cell is recorded as a
 * data error but still added, and the data check runs inside the using block after every row has
 * been read.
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
    /// 単位読み込みクラス<br/>
    /// 単位情報
    /// </summary>
    public class UnitExcel : BaseExcel
    {
        /// <summary>
        /// One entry per row from 2 to the last used row, in row order, empty values included.
        /// </summary>
        public IList<UnitValue> Units { get; } = new List<UnitValue>();

        public class UnitValue
        {
            public string Unit { get; set; }
        }


        public UnitExcel(string filePath, UnitExcelVersion excelVersion)
            : base(new FilePathElement(filePath), excelVersion)
        {
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                {
                    // The sheet is looked up by name before the format check runs, so a workbook
                    // without a 単位 sheet fails at this ClosedXML lookup rather than through the
                    // format error message.
                    var sheet = workbook.Worksheet("単位");
                    if (IsValidFormat(workbook) == false)
                    {
                        throw new Exception(GetFormatErrorString());
                    }

                    // 行は 2 から
                    for (var row = 2; row <= sheet.LastRowUsed().RowNumber(); row += 1)
                    {
                        var unit = sheet.Cell(row, 1).Value.ToString();
                        // For an empty cell in row 5 the error text is "5行目が空です。"; the loop
                        // carries on, so every empty row is reported in one pass.
                        if (string.IsNullOrEmpty(unit))
                        {
                            DataErrors.Add($"{row}行目が空です。");
                        }

                        // 取得値を追加
                        Units.Add(new UnitValue
                        {
                            Unit = unit,
                        });
                    }

                    // All rows have been read by this point, so the data error message can name
                    // every empty row at once.
                    if (IsValidData() == false)
                    {
                        throw new Exception(GetDataErrorString());
                    }

                }
            }
        }

        private bool IsValidFormat(XLWorkbook workbook)
        {
            // Three sheets are expected; the third is checked only for its name, Master.
            if (IsValidSheetCount(workbook, 3) == false) return false;
            {
                var sheet = workbook.Worksheet(1);
                SheetNameChecker(sheet, "単位");
                FormatChecker(sheet.Cell("A1"), "単位");
            }
            {
                var sheet = workbook.Worksheet(2);
                SheetNameChecker(sheet, "バージョン");
                FormatChecker(sheet.Cell("A1"), "名称");
                FormatChecker(sheet.Cell("A2"), "バージョン");
            }
            {
                var sheet = workbook.Worksheet(3);
                SheetNameChecker(sheet, "Master");
            }
            if (FormatErrors.Any())
            {
                return false;
            }
            return true;
        }
    }
}
