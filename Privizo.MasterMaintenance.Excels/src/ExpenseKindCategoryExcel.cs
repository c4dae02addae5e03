/*
 * Loads an expense-kind category master workbook into a list of code and name pairs. The
 * constructor wraps the path and checks that there are 2 sheets with the expected names and
 * headers. It then reads the first sheet and, after the workbook is closed, runs the data check.
 * Either check failing throws an Exception with the collected error text.
 */
using ClosedXML.Excel;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.MasterMaintenance.Excels
{
  public class ExpenseKindCategoryExcel : BaseExcel
  {
    public struct ExpenseKindCategoryStruct
    {
      public string ExpenseKindCategoryCode;
      public string ExpenseKindCategoryName;
    }

    public List<ExpenseKindCategoryStruct> ExpenseKindCategories { get; private set; }

    public ExpenseKindCategoryExcel(string filePath, ExpenseKindCategoryExcelVersion excelVersion)
      : base(new FilePathElement(filePath), excelVersion)
    {
      ExpenseKindCategories = new List<ExpenseKindCategoryStruct>();

      using (var workbook = new XLWorkbook(ExcelFilePath.Value))
      {
        if (!IsValidFormat(workbook))
        {
          throw new Exception(GetFormatErrorString());
        }
        ReadExpenseKindCategorySheet(workbook);
      }

      if (!IsValidData())
      {
        throw new Exception(GetDataErrorString());
      }
    }

    /// <summary>
    /// A sheet count other than 2 returns false before any name or header check. Otherwise the
    /// result is whether FormatErrors holds any entry.
    /// </summary>
    private bool IsValidFormat(XLWorkbook workbook)
    {
      if (!IsValidSheetCount(workbook, 2)) return false;

      {
          var sheet = workbook.Worksheet(1);
        SheetNameChecker(sheet, "経費区分分類");
        FormatChecker(sheet.Cell("A1"), "経費区分分類コード");
        FormatChecker(sheet.Cell("B1"), "経費区分分類名称");
      }

      {
          var sheet = workbook.Worksheet(2);
        SheetNameChecker(sheet, "バージョン");
        FormatChecker(sheet.Cell("A1"), "名称");
        FormatChecker(sheet.Cell("A2"), "バージョン");
      }

      if (FormatErrors.Any())
      {
        return false;
      }
      else
      {
        return true;
      }
    }

    private void ReadExpenseKindCategorySheet(XLWorkbook workbook)
    {
      {
          var sheet = workbook.Worksheet("経費区分分類");

        // Row 1 is skipped as the header. Every later row up to the last used one becomes an
        // entry, so a blank row in the middle gives an empty code and name.
        for (var rowIndex = 1; rowIndex <= sheet.LastRowUsed().RowNumber(); rowIndex++)
        {
          if (rowIndex <= 1) continue;

          var expenseKindCategory = new ExpenseKindCategoryStruct();

          expenseKindCategory.ExpenseKindCategoryCode = sheet.Cell(rowIndex, 1).Value.ToString();
          expenseKindCategory.ExpenseKindCategoryName = sheet.Cell(rowIndex, 2).Value.ToString();

          ExpenseKindCategories.Add(expenseKindCategory);
        }
      }
    }
  }
}
