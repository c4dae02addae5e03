/*
 * Checks the layout of a two-sheet machine operation expense-category aggregation workbook and
 * reads its first sheet into comma-joined text rows. ToCSV reads the rows only after the layout
 * passes. It then calls the inherited conversion and data check, and either failure throws with
 * the inherited error text.
 */
using Privizo.Common;
using Privizo.Elements;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels.Bases;
using System;
using System.Linq;

namespace Privizo.MasterMaintenance.Excels
{
    public class MachineOperationToExpenseKindAggregateExcel : ExpenseKindAggregateBaseExcel
    {
        public MachineOperationToExpenseKindAggregateExcel(FilePathElement excelFilePath, MachineOperationToExpenseKindAggregateExcelVersion excelVersion) :
            base(excelFilePath, excelVersion)
        {
        }

        public void ToCSV()
        {
            using (var workbook = new ClosedXML.Excel.XLWorkbook(ExcelFilePath.Value))
            {
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                ReadExcel(workbook);
            }

            ConvertExcelToCSV();

            // The data check runs only after ConvertExcelToCSV, once the workbook is closed.
            if (!IsValidData())
            {
                throw new Exception(GetDataErrorString());
            }
        }

        private bool IsValidFormat(ClosedXML.Excel.XLWorkbook workbook)
        {
            // シート数
            var result = IsValidSheetCount(workbook, 2);
            if (!result)
            {
                return false;
            }

            {
                var sheet = workbook.Worksheet(1);
                // シート名
                SheetNameChecker(sheet, "機械運転 - 経費区分集計");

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
            }

            {
                var sheet = workbook.Worksheet(2);
                // シート名
                SheetNameChecker(sheet, "バージョン");

                // バージョン行
                FormatChecker(sheet.Cell("A1"), "名称");
                FormatChecker(sheet.Cell("A2"), "バージョン");
            }

            // The result is true only when FormatErrors is empty after all the checks.
            return !FormatErrors.Any();
        }

        private void ReadExcel(ClosedXML.Excel.XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("機械運転 - 経費区分集計");
                // Rows run from 1 to the last used row and columns from 1 to the last used column,
                // so the heading and length rows are included and blank cells give empty fields.
                var address = sheet.LastCellUsed().Address;
                // チェック無 becomes 0 and チェック有 becomes 1, and commas are removed. For example, cells
                // "M01", "", "チェック無" give M01,,0.
                this.Rows = sheet.Rows(1, address.RowNumber).Select(
                    row => string.Join(",", row.Cells(1, address.ColumnNumber).Select(cell => cell.GetValue<string>().Replace("チェック無", "0").Replace("チェック有", "1").Replace(",", "")))).ToArray();
            }
        }
    }
}
