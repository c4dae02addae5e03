/*
 * Loads a two-sheet Excel workbook of basic unit price categories into a list of code and name
 * pairs. The constructor opens the workbook and checks its sheet count, sheet names and header
 * cells. It then reads the category rows and closes the workbook. After that it validates the
 * data. If either check fails, it throws with the base class's error text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;

namespace Privizo.MasterMaintenance.Excels
{
	public class BasicUnitPriceCategoryExcel : BaseExcel
	{
		#region メンバ.

		public List<BasicUnitPriceCategoryStruct> BasicUnitPriceCategories { get; private set; }

		#endregion メンバ.

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="filePath"></param>
		/// <param name="excelVersion"></param>
		public BasicUnitPriceCategoryExcel(string filePath, BasicUnitPriceCategoryExcelVersion excelVersion)
			: base(new FilePathElement(filePath), excelVersion)
		{
			BasicUnitPriceCategories = new List<BasicUnitPriceCategoryStruct>();

			using (var workbook = new XLWorkbook(ExcelFilePath.Value))
			{
				// The format must pass before any rows are read.
				if (!IsValidFormat(workbook))
				{
					throw new Exception(GetFormatErrorString());
				}

				ReadBasicUnitPriceCategorySheet(workbook);
			}

			if (!IsValidData())
			{
				throw new Exception(GetDataErrorString());
			}
		}

		private bool IsValidFormat(XLWorkbook workbook)
		{
			// 各エクセルにおいて最小限の書式チェック.
			bool hasSheet = IsValidSheetCount(workbook, 2);
			if (!hasSheet)
			{
				return false;
			}

			{
				var ws = workbook.Worksheet(1);
				SheetNameChecker(ws, "基礎単価分類");

				FormatChecker(ws.Cell("A1"), "基礎単価分類コード");
				FormatChecker(ws.Cell("B1"), "基礎単価分類名称");
			}
			{
				var ws = workbook.Worksheet(2);
				SheetNameChecker(ws, "バージョン");

				FormatChecker(ws.Cell("A1"), "名称");
				FormatChecker(ws.Cell("A2"), "バージョン");
			}

			// The checker calls return nothing used here, so any entry in FormatErrors makes the
			// format invalid.
			if (FormatErrors.Any())
			{
				return false;
			}

			return true;
		}

		private void ReadBasicUnitPriceCategorySheet(XLWorkbook workbook)
		{
			{
				// The sheet is looked up by the same name that was checked for the first sheet.
				var ws = workbook.Worksheet("基礎単価分類");
				for (int i = 1; i <= ws.LastRowUsed().RowNumber(); i++)
				{
					// Row 1 holds the headers checked in IsValidFormat, so data starts at row 2;
					// blank rows up to the last used row still add entries.
					if (i == 1)
						continue;

					var basicUnitPriceCategory = new BasicUnitPriceCategoryStruct();

					basicUnitPriceCategory.BasicUnitPriceCategoryCode = ws.Cell(i, 1).Value.ToString();
					basicUnitPriceCategory.BasicUnitPriceCategoryName = ws.Cell(i, 2).Value.ToString();

					BasicUnitPriceCategories.Add(basicUnitPriceCategory);
				}
			}
		}
		public struct BasicUnitPriceCategoryStruct
		{
			public string BasicUnitPriceCategoryCode;
			public string BasicUnitPriceCategoryName;
		}
	}
}
