/*
 * Flattens the expense-kind aggregate sheet into comma-joined text rows for the base class to
 * convert. ToCSV validates the sheet count, names and headers before reading, fills Rows while the
 * workbook is open, then runs ConvertExcelToCSV and the data check after it is closed. A format
 * error throws before anything is read, and a data error throws only after conversion.
 */
using System;
using System.Linq;
using ClosedXML.Excel;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;

namespace Privizo.MasterMaintenance.Excels;

public class BasicUnitPriceToExpenseKindAggregateExcel : ExpenseKindAggregateBaseExcel
{
	public BasicUnitPriceToExpenseKindAggregateExcel(FilePathElement excelFilePath, BasicUnitPriceToExpenseKindAggregateExcelVersion excelVersion)
		: base(excelFilePath, excelVersion)
	{
	}


    public void ToCSV()
    {

        using (var workbook = new XLWorkbook(this.ExcelFilePath.Value))
        {
            if (!IsValidFormat(workbook))
            {
                throw new Exception(GetFormatErrorString());
            }
            ReadExcel(workbook);
        }
        ConvertExcelToCSV();
        if (!this.IsValidData())
        {
            throw new Exception(GetDataErrorString());
        }
    }

    private bool IsValidFormat(XLWorkbook workbook)
	{
		if (!IsValidSheetCount(workbook, 3))
		{
			return false;
		}
		{
			IXLWorksheet worksheet = workbook.Worksheet(1);
			SheetNameChecker(worksheet, "基礎単価 - 経費区分集計");
			FormatChecker(worksheet.Cell("A1"), "基礎単価コード");
			FormatChecker(worksheet.Cell("B1"), "基礎単価名称");
			FormatChecker(worksheet.Cell("C1"), "基礎単価規格名称");
			FormatChecker(worksheet.Cell("A2"), "16桁");
			FormatChecker(worksheet.Cell("B2"), "64桁");
			FormatChecker(worksheet.Cell("C2"), "64桁");
			// Only the E3 setting header is checked on row 3, and rows 1 to 3 are still copied
			// into Rows with the data.
			FormatChecker(worksheet.Cell("E3"), "設定");
		}
		{
			IXLWorksheet worksheet2 = workbook.Worksheet(2);
			SheetNameChecker(worksheet2, "バージョン");
			FormatChecker(worksheet2.Cell("A1"), "名称");
			FormatChecker(worksheet2.Cell("A2"), "バージョン");
		}
		{
			IXLWorksheet worksheet3 = workbook.Worksheet(3);
			SheetNameChecker(worksheet3, "Master");
		}
		if (FormatErrors.Any())
		{
			return false;
		}
		return true;
	}

	private void ReadExcel(XLWorkbook workbook)
	{
		{
			IXLWorksheet ws = workbook.Worksheet("基礎単価 - 経費区分集計");
			// Every row spans columns 1 to the last used column, so short rows get trailing empty
			// fields.
			var address = ws.LastCellUsed()!.Address;
			// Check labels are turned into 1 or 0 and commas inside cells are removed, so a cell
			// "1,000" becomes "1000" and keeps its field count.
			this.Rows = ws.Rows(1, address.RowNumber).Select(
				row => string.Join(",", row.Cells(1, address.ColumnNumber)
				.Select(cell => cell.GetValue<string>().Replace("チェック無", "0").Replace("チェック有", "1").Replace(",", "")))
			).ToArray();
		}
	}
}
