/*
 * Checks the layout of a three-sheet machine operation correction workbook and reads its first
 * sheet into comma-joined text rows. ToCSV checks the layout, reads the rows while the workbook is
 * open, then calls the inherited conversion and data check. Either failure throws with the
 * inherited error text.
 */
using Privizo.Common;
using Privizo.Elements;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels.Bases;
using System;
using System.Linq;

namespace Privizo.MasterMaintenance.Excels
{
    public class MachineOperationToCorrectionExcel : CorrectionBaseExcel
    {
        public MachineOperationToCorrectionExcel(FilePathElement excelFilePath, MachineOperationToCorrectionExcelVersion excelVersion) :
            base(excelFilePath, excelVersion)
        {
        }

        public void ToCSV()
        {
            using (var workbook = new ClosedXML.Excel.XLWorkbook(ExcelFilePath.Value))
            {
                // The layout is checked before any row is read, so a bad layout throws before Rows
                // is set.
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                ReadExcel(workbook);
            }

            ConvertExcelToCSV();

            if (!IsValidData())
            {
                throw new Exception(GetDataErrorString());
            }
        }

        private bool IsValidFormat(ClosedXML.Excel.XLWorkbook workbook)
        {
            // シート数
            var result = IsValidSheetCount(workbook, 3);
            if (!result)
            {
                return false;
            }

            {
                var sheet = workbook.Worksheet(1);
                // シート名
                SheetNameChecker(sheet, "機械運転 - 補正");

                // 見出し
                FormatChecker(sheet.Cell("A1"), "機械運転コード");
                FormatChecker(sheet.Cell("B1"), "機械運転名称");
                FormatChecker(sheet.Cell("C1"), "機械運転規格名称");

                // 最大桁数
                FormatChecker(sheet.Cell("A2"), "16桁");
                FormatChecker(sheet.Cell("B2"), "64桁");
                FormatChecker(sheet.Cell("C2"), "64桁");

                // パラメータ見出し
                FormatChecker(sheet.Cell("E3"), "設定");
                FormatChecker(sheet.Cell("F3"), "設定値");
            }

            {
                var sheet = workbook.Worksheet(2);
                // シート名
                SheetNameChecker(sheet, "バージョン");

                // バージョン行
                FormatChecker(sheet.Cell("A1"), "名称");
                FormatChecker(sheet.Cell("A2"), "バージョン");
            }

            {
                var sheet = workbook.Worksheet(3);
                // シート名
                SheetNameChecker(sheet, "Master");
            }

            // The result is true only when none of the checks above left an entry in FormatErrors.
            return !FormatErrors.Any();
        }

        private void ReadExcel(ClosedXML.Excel.XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("機械運転 - 補正");
                // The last used cell bounds the read. Every row from 1 down to its row gets the
                // same number of cells, so blanks become empty fields and the heading and length
                // rows are included.
                var address = sheet.LastCellUsed().Address;
                // ToArray builds the rows before the sheet and workbook are disposed. Example:
                // cells "M01", "1,200" and "チェック有" give M01,1200,1, because commas are stripped so
                // that one value never splits into two fields.
                this.Rows = sheet.Rows(1, address.RowNumber).Select(
                    row => string.Join(",", row.Cells(1, address.ColumnNumber).Select(cell => cell.GetValue<string>().Replace("チェック無", "0").Replace("チェック有", "1").Replace(",", "")))).ToArray();
            }
        }
    }
}
