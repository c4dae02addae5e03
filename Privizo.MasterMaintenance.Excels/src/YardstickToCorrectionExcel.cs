/*
 * Reads a three-sheet correction workbook into comma-joined text rows and turns them into CSV,
 * throwing with the collected messages when the layout or the data is invalid. ToCSV checks the
 * sheet count, sheet names and fixed header cells, then fills the inherited Rows while the
 * workbook is still open, and converts and validates the rows after the workbook is closed.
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
	/// Excelファイル(補正歩掛)のクラス
	/// </summary>
	public class YardstickToCorrectionExcel : CorrectionBaseExcel
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="excelFilePath">ファイルパス要素</param>
		/// <param name="excelVersion">Excelの書式のバージョン</param>
		public YardstickToCorrectionExcel(FilePathElement excelFilePath, YardstickToCorrectionExcelVersion excelVersion)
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
					// Stops before any rows are read, and the message gathers every recorded
					// format error.
					throw new Exception(this.GetFormatErrorString());
				}

				this.ReadExcel(workbook);
			}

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
			// Returning early on a wrong sheet count keeps the Worksheet(1) to Worksheet(3)
			// lookups below from addressing absent sheets.
			if (!IsValidSheetCount(workbook, 3))
			{
				return false;
			}


			{
				var worksheet = workbook.Worksheet(1);
				// The checkers' results are unused here and FormatErrors is tested at the end, so
				// every wrong sheet name or header is collected before the method decides.
				this.SheetNameChecker(worksheet, "歩掛 - 補正");

				this.FormatChecker(worksheet.Cell("A1"), "歩掛コード");
				this.FormatChecker(worksheet.Cell("B1"), "歩掛名称");
				this.FormatChecker(worksheet.Cell("C1"), "歩掛規格名称");

				this.FormatChecker(worksheet.Cell("A2"), "16桁");
				this.FormatChecker(worksheet.Cell("B2"), "64桁");
				this.FormatChecker(worksheet.Cell("C2"), "64桁");

				this.FormatChecker(worksheet.Cell("E3"), "設定");
				this.FormatChecker(worksheet.Cell("F3"), "設定値");
			}

			{
				var worksheet = workbook.Worksheet(2);
				this.SheetNameChecker(worksheet, "バージョン");

				this.FormatChecker(worksheet.Cell("A1"), "名称");
				this.FormatChecker(worksheet.Cell("A2"), "バージョン");
			}

			{
				var worksheet = workbook.Worksheet(3);
				this.SheetNameChecker(worksheet, "Master");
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
				var worksheet = workbook.Worksheet("歩掛 - 補正");
				// The last used cell sets both the range of rows and the number of columns read
				// for every row.
				var lastCellAddress = worksheet.LastCellUsed().Address;

				this.Rows = worksheet.Rows(1, lastCellAddress.RowNumber)
					.Select(row =>
					{
						// Check marks become 0 or 1, and commas are dropped so they cannot split a
						// field; cells "A01", "チェック有" and "1,200" give "A01,1,1200".
						return string.Join(",",row.Cells(1, lastCellAddress.ColumnNumber)
							.Select(cell => cell.GetValue<string>().Replace("チェック無", "0").Replace("チェック有", "1").Replace(",", ""))
						);
					}).ToArray();
			}
		}
		#endregion
	}
}
