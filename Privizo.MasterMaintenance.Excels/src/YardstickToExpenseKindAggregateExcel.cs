/*
 * Reads a two-sheet expense-category workbook into comma-joined text rows and turns them into CSV,
 * throwing with the collected messages when the layout or the data is invalid. It keeps the same
 * order as the correction reader: format check, then the row read while the workbook is open, then
 * conversion and data validation.
 */
using ClosedXML.Excel;
using Privizo.Elements;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels.Bases;
using System;
using System.Linq;

namespace Privizo.MasterMaintenance.Excels
{
	/// <summary>
	/// Excelファイル(経費区分集計)のクラス
	/// </summary>
	public class YardstickToExpenseKindAggregateExcel : ExpenseKindAggregateBaseExcel
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="excelFilePath">ファイルパス要素</param>
		/// <param name="excelVersion">Excelの書式のバージョン</param>
		public YardstickToExpenseKindAggregateExcel(FilePathElement excelFilePath, YardstickToExpenseKindAggregateExcelVersion excelVersion)
			: base(excelFilePath, excelVersion)
		{
		}

		/// <summary>
		/// Excelファイルを読み込み、CSVに変換します。
		/// </summary>
		public void ToCSV()
		{
			using (var workbook = new XLWorkbook(ExcelFilePath.Value))
			{
				// 書式のチェック
				if (!this.IsValidFormat(workbook))
				{
					// Nothing is read from a workbook that fails the layout check.
					throw new Exception(this.GetFormatErrorString());
				}

				this.ReadExcel(workbook);
			}

			// Runs after the workbook is closed, once Rows has been assigned.
			this.ConvertExcelToCSV();

			// データの妥当
			// 妥当である
			if (IsValidData())
			{

			}
			// 妥当ではない
			else
			{
				throw new Exception(this.GetDataErrorString());
			}
		}

		/// <summary>
		/// Excelの書式に妥当であるか
		/// </summary>
		/// <param name="workbook">Workbook</param>
		/// <returns>妥当であるか</returns>
		private bool IsValidFormat(XLWorkbook workbook)
		{
			// Only two sheets are expected here, with no Master sheet, and the early return keeps
			// the Worksheet(1) and Worksheet(2) lookups from missing.
			if (!IsValidSheetCount(workbook, 2))
			{
				return false;
			}


			{
				var worksheet = workbook.Worksheet(1);
				// The checkers' results are unused here and FormatErrors is tested at the end, so
				// every mismatch is gathered before the method decides.
				this.SheetNameChecker(worksheet, "歩掛 - 経費区分集計");

				this.FormatChecker(worksheet.Cell("A1"), "歩掛コード");
				this.FormatChecker(worksheet.Cell("B1"), "歩掛名称");
				this.FormatChecker(worksheet.Cell("C1"), "歩掛規格名称");

				this.FormatChecker(worksheet.Cell("A2"), "16桁");
				this.FormatChecker(worksheet.Cell("B2"), "64桁");
				this.FormatChecker(worksheet.Cell("C2"), "64桁");

				// Unlike the correction layout, only E3 is checked in the third header row.
				this.FormatChecker(worksheet.Cell("E3"), "設定");
			}

			{
				var worksheet = workbook.Worksheet(2);
				this.SheetNameChecker(worksheet, "バージョン");

				this.FormatChecker(worksheet.Cell("A1"), "名称");
				this.FormatChecker(worksheet.Cell("A2"), "バージョン");
			}

			// エラーがある
			if (this.FormatErrors.Any())
			{
				return false;
			}

			return true;
		}

		#region データ抽出
		/// <summary>
		/// Excelから行をコピーします
		/// </summary>
		/// <param name="workbook">Excel</param>
		private void ReadExcel(XLWorkbook workbook)
		{
			{
				var worksheet = workbook.Worksheet("歩掛 - 経費区分集計");
				var lastCellAddress = worksheet.LastCellUsed().Address;

				this.Rows = worksheet.Rows(1, lastCellAddress.RowNumber)
					.Select(row =>
					{
						// Every row is read to the width of the last used cell, so short rows
						// still give one field per column; cells "B02", "チェック無" and an empty cell
						// become "B02,0,".
						return string.Join(",", row.Cells(1, lastCellAddress.ColumnNumber)
							.Select(cell => cell.GetValue<string>().Replace("チェック無", "0").Replace("チェック有", "1").Replace(",", ""))
						);
					}).ToArray();
			}
		}
		#endregion
	}
}
