/*
 * Reads the correction sheet into comma-joined text rows. ToCSV first checks the sheet count,
 * names and header cells, then flattens the sheet into Rows, then calls the base conversion after
 * the workbook is closed, and finally checks the data. A format failure throws before any row is
 * read, and data errors throw only after conversion.
 */
using System;
using System.Linq;
using ClosedXML.Excel;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;

namespace Privizo.MasterMaintenance.Excels;

public class BasicUnitPriceToCorrectionExcel : CorrectionBaseExcel
{
	public BasicUnitPriceToCorrectionExcel(FilePathElement excelFilePath, BasicUnitPriceToCorrectionExcelVersion excelVersion)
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
			SheetNameChecker(worksheet, "基礎単価 - 補正");
			FormatChecker(worksheet.Cell("A1"), "基礎単価コード");
			FormatChecker(worksheet.Cell("B1"), "基礎単価名称");
			FormatChecker(worksheet.Cell("C1"), "基礎単価規格名称");
			// Row 2 holds field-length labels and row 3 the setting headers in E through G, and
			// ReadExcel copies these header rows into Rows too.
			FormatChecker(worksheet.Cell("A2"), "16桁");
			FormatChecker(worksheet.Cell("B2"), "64桁");
			FormatChecker(worksheet.Cell("C2"), "64桁");
			FormatChecker(worksheet.Cell("E3"), "設定");
			FormatChecker(worksheet.Cell("F3"), "設定値");
			FormatChecker(worksheet.Cell("G3"), "無効化設定");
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
			IXLWorksheet ws = workbook.Worksheet("基礎単価 - 補正");
			// The last used cell bounds both rows and columns, so every row is cut to the same
			// width and empty cells inside it become empty fields.
			var address = ws.LastCellUsed()!.Address;
			// Check labels become 1 and 0, and commas inside a cell are dropped so they cannot
			// split fields. For example, cells "A,1" and "チェック有" give "A1,1".
			this.Rows = ws.Rows(1, address.RowNumber).Select(
				row => string.Join(",", row.Cells(1, address.ColumnNumber)
				.Select(cell => cell.GetValue<string>().Replace("チェック無", "0").Replace("チェック有", "1").Replace(",", "")))
			).ToArray();
		}
	}



}
