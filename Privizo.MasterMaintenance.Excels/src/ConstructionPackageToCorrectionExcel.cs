/*
 * Checks that a correction workbook has three sheets with the expected names and header cells,
 * then flattens its first sheet into comma-joined row strings kept in Rows. ToCSV runs the steps
 * in order: format check, read, conversion, then data check. Each failure throws an exception that
 * carries the collected error text.
 */
using System;
using System.Linq;
using ClosedXML.Excel;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.Elements;

namespace Privizo.MasterMaintenance.Excels
{
	/// <summary>
	/// 施工パッケージ - 補正Excelクラス
	/// </summary>
	public class ConstructionPackageToCorrectionExcel : CorrectionBaseExcel
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="excelFilePath">Excelファイルパス</param>
		/// <param name="excelVersion">Excelバージョン(施工パッケージ - 補正Excel)</param>
		public ConstructionPackageToCorrectionExcel(FilePathElement excelFilePath, ConstructionPackageToCorrectionExcelVersion excelVersion) : base(excelFilePath, excelVersion) { }

		/// <summary>
		/// Excel -> CSV 変換メソッド
		/// </summary>
		public void ToCSV()
		{
			using (var workbook = new XLWorkbook(ExcelFilePath.Value))
			{
				// A bad format throws here, so Rows is never filled from a malformed workbook.
				if (!IsValidFormat(workbook)) throw new Exception(GetFormatErrorString());

				ReadExcel(workbook);
			}
			ConvertExcelToCSV();
			// The data check runs only after ConvertExcelToCSV has already run.
			if (!IsValidData()) throw new Exception(GetDataErrorString());
		}

		/// <summary>
		/// Excelファイルの書式判定メソッド
		/// </summary>
		/// <param name="workbook">Excelファイルのワークブック</param>
		/// <returns>true: 妥当なデータ, false: 妥当ではないデータ</returns>
		private bool IsValidFormat(XLWorkbook workbook)
		{
			// A wrong sheet count returns at once, because the indexed lookups below would
			// otherwise ask for sheets that may not exist.
			if (!IsValidSheetCount(workbook, 3)) return false;

			{ // 施工パッケージ - 補正シート
				var sheet = workbook.Worksheet(1);
				SheetNameChecker(sheet, "施工パッケージ - 補正");
				FormatChecker(sheet.Cell("A1"), "施工パッケージコード");
				FormatChecker(sheet.Cell("B1"), "施工パッケージ名称");
				FormatChecker(sheet.Cell("C1"), "施工パッケージ規格名称");
				FormatChecker(sheet.Cell("A2"), "16桁");
				FormatChecker(sheet.Cell("B2"), "64桁");
				FormatChecker(sheet.Cell("C2"), "64桁");
				FormatChecker(sheet.Cell("E3"), "設定");
				FormatChecker(sheet.Cell("F3"), "設定値");
			}
			{ // バージョンシート
				var sheet = workbook.Worksheet(2);
				SheetNameChecker(sheet, "バージョン");
				FormatChecker(sheet.Cell("A1"), "名称");
				FormatChecker(sheet.Cell("A2"), "バージョン");
			}
			{ // "Master" シート
				var sheet = workbook.Worksheet(3);
				SheetNameChecker(sheet, "Master");
			}
			// The checkers return nothing, so the result depends only on whether FormatErrors has
			// gained entries.
			if (FormatErrors.Any()) return false;
			return true;
		}

		/// <summary>
		/// Excel読み込みメソッド
		/// </summary>
		/// <param name="workbook">Excelファイルのワークブック</param>
		private void ReadExcel(XLWorkbook workbook)
		{
			{ // 施工パッケージ - 補正シート
				var sheet = workbook.Worksheet("施工パッケージ - 補正");
				var lastCellAddress = sheet.LastCellUsed().Address;
				// Every row from 1 to the last used row is taken, header rows included, across
				// columns 1 to the last used cell's column. Check marks become 0 or 1, and commas
				// are dropped so each cell stays a single CSV field; for example, "1,250" becomes
				// "1250".
				Rows = sheet.Rows(1, lastCellAddress.RowNumber)
					.Select(row => string.Join(",", row.Cells(1, lastCellAddress.ColumnNumber)
						.Select(cell => cell.GetValue<string>().Replace("チェック無", "0").Replace("チェック有", "1").Replace(",", "")))
					).ToArray();
			}
		}
	}
}
