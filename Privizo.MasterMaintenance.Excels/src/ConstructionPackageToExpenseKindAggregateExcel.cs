/*
 * Checks that an expense category total workbook has two sheets with the expected names and header
 * cells, then flattens its first sheet into comma-joined row strings in Rows. ToCSV runs the
 * format check, the read, the conversion and the data check in that order. Each failure throws an
 * exception that carries the collected error text.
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
	/// 施工パッケージ - 経費区分集計Excelクラス
	/// </summary>
	public class ConstructionPackageToExpenseKindAggregateExcel : ExpenseKindAggregateBaseExcel
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="excelFilePath">Excelファイルパス</param>
		/// <param name="excelVersion">Excelバージョン(施工パッケージ - 経費区分集計Excel)</param>
		public ConstructionPackageToExpenseKindAggregateExcel(FilePathElement excelFilePath, ConstructionPackageToExpenseKindAggregateExcelVersion excelVersion) : base(excelFilePath, excelVersion) { }

		/// <summary>
		/// Excel -> CSV 変換メソッド
		/// </summary>
		public void ToCSV()
		{
			using (var workbook = new XLWorkbook(ExcelFilePath.Value))
			{
				// Reading happens only after the format has passed.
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
			// Returns before any indexed sheet lookup, so a workbook with the wrong sheet count
			// never reaches Worksheet(2).
			if (!IsValidSheetCount(workbook, 2)) return false;
			{ // 施工パッケージ - 経費区分集計シート
				var sheet = workbook.Worksheet(1);
				SheetNameChecker(sheet, "施工パッケージ - 経費区分集計");
				FormatChecker(sheet.Cell("A1"), "施工パッケージコード");
				FormatChecker(sheet.Cell("B1"), "施工パッケージ名称");
				FormatChecker(sheet.Cell("C1"), "施工パッケージ規格名称");
				FormatChecker(sheet.Cell("A2"), "16桁");
				FormatChecker(sheet.Cell("B2"), "64桁");
				FormatChecker(sheet.Cell("C2"), "64桁");
				FormatChecker(sheet.Cell("E3"), "設定");
			}
			{ // バージョンシート
				var sheet = workbook.Worksheet(2);
				SheetNameChecker(sheet, "バージョン");
				FormatChecker(sheet.Cell("A1"), "名称");
				FormatChecker(sheet.Cell("A2"), "バージョン");
			}
			// The checkers only record problems, so FormatErrors alone decides the result.
			if (FormatErrors.Any()) return false;
			return true;
		}

		/// <summary>
		/// Excel読み込みメソッド
		/// </summary>
		/// <param name="workbook">Excelファイルのワークブック</param>
		private void ReadExcel(XLWorkbook workbook)
		{
			{ // 施工パッケージ - 経費区分集計シート
				var sheet = workbook.Worksheet("施工パッケージ - 経費区分集計");
				var lastCellAddress = sheet.LastCellUsed().Address;
				// Takes rows 1 through the last used row, header rows included, limited to the
				// last used cell's column. Check marks become 0 or 1 and commas are removed, so
				// "チェック有" gives "1" and "3,000" gives "3000".
				Rows = sheet.Rows(1, lastCellAddress.RowNumber)
					.Select(row => string.Join(",", row.Cells(1, lastCellAddress.ColumnNumber)
						.Select(cell => cell.GetValue<string>().Replace("チェック無", "0").Replace("チェック有", "1").Replace(",", "")))
					).ToArray();
			}
		}
	}
}
