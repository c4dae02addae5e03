/*
 * Loads a common table workbook into three results: the table's code, number and title; a list of
 * formatted remarks; and one entry per cell of the table sheet with its address, a fill-based type
 * and its text. The constructor checks that four sheets carry the expected names and headers, then
 * reads the first three sheets by name in that order. After the workbook is closed it runs the
 * data check, and either check failing throws an Exception with the error text.
 */
using ClosedXML.Excel;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MasterMaintenance.Excels
{
  public class ExpenseKindCommonTableExcel : BaseExcel
  {
    public struct ExpenseKindCommonTableStruct
    {
      public string CommonTableCode;
      public string CommonTableNumber;
      public string CommonTableTitle;
      public string Remarks;
    }
    public struct ExpenseKindCommonTableRemarksStruct
    {
      public string Remarks;
    }
    public struct ExpenseKindCommonTableCellStruct
    {
      public string Cell;
      public Int16 CellType;
      public string CellValue;
    }
    public ExpenseKindCommonTableStruct ExpenseKindCommonTable { get; set; }
    public List<ExpenseKindCommonTableRemarksStruct> ExpenseKindCommonTableRemarks { get; set; } = new List<ExpenseKindCommonTableRemarksStruct>();
    public List<ExpenseKindCommonTableCellStruct> ExpenseKindCommonTableCells { get; set; } = new List<ExpenseKindCommonTableCellStruct>();

    public ExpenseKindCommonTableExcel(string filePath, ExpenseKindCommonTableExcelVersion excelVersion)
      : base(new FilePathElement(filePath), excelVersion)
    {
      using (var workbook = new XLWorkbook(ExcelFilePath.Value))
      {
        if (!IsValidFormat(workbook))
        {
          throw new Exception(GetFormatErrorString());
        }
        ReadCommonTableBaseInformationSheet(workbook);
        ReadCommonTableRemarksSheet(workbook);
        ReadCommonTableSheet(workbook);
      }

      if (!IsValidData())
      {
        throw new Exception(GetDataErrorString());
      }
    }

    /// <summary>
    /// A sheet count other than 4 returns false before any other check. The third sheet's name is
    /// checked, but none of its cells.
    /// </summary>
    private bool IsValidFormat(XLWorkbook workbook)
    {
      if (!IsValidSheetCount(workbook, 4)) return false;

      {
          var sheet = workbook.Worksheet(1);
        SheetNameChecker(sheet, "共通表基本情報");
        FormatChecker(sheet.Cell("A1"), "表コード（内部用）");
        FormatChecker(sheet.Cell("A2"), "表番");
        FormatChecker(sheet.Cell("A3"), "表題");
      }

      {
          var sheet = workbook.Worksheet(2);
        SheetNameChecker(sheet, "共通表備考");
        FormatChecker(sheet.Cell("A1"), "番号");
        FormatChecker(sheet.Cell("B1"), "備考");
      }

      {
          var sheet = workbook.Worksheet(3);
        SheetNameChecker(sheet, "共通表");
      }

      {
          var sheet = workbook.Worksheet(4);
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

    private void ReadCommonTableBaseInformationSheet(XLWorkbook workbook)
    {
      {
          var sheet = workbook.Worksheet("共通表基本情報");
        var expenseKindCommonTable = new ExpenseKindCommonTableStruct();

        // Labels sit in column A, rows 1–3, and each value is taken from column B of the same row.
        expenseKindCommonTable.CommonTableCode = sheet.Cell(1, 2).Value.ToString();
        expenseKindCommonTable.CommonTableNumber = sheet.Cell(2, 2).Value.ToString();
        expenseKindCommonTable.CommonTableTitle = sheet.Cell(3, 2).Value.ToString();

        ExpenseKindCommonTable = expenseKindCommonTable;
      }
    }

    private void ReadCommonTableRemarksSheet(XLWorkbook workbook)
    {
      {
          var sheet = workbook.Worksheet("共通表備考");
        for (var rowIndex = 1; rowIndex <= sheet.LastRowUsed().RowNumber(); rowIndex++)
        {
          if (rowIndex == 1) continue;

          // Rows whose number and remark are both blank after trimming are skipped and produce no
          // entry.
          if (sheet.Cell(rowIndex, 1).Value.ToString().Trim().Equals(string.Empty) && sheet.Cell(rowIndex, 2).Value.ToString().Trim().Equals(string.Empty)) continue;

          var remarksBuilder = new StringBuilder();
          // With a number, the remark reads "number. text", e.g. 3 and "Rate" give "3. Rate";
          // without one, only the text is kept. Either way the text is passed through
          // RemoveLineFeedCode. This test does not trim, so a number made only of spaces still
          // takes the numbered form.
          if (string.IsNullOrEmpty(sheet.Cell(rowIndex, 1).Value.ToString()))
          {
            remarksBuilder.Append(RemoveLineFeedCode(sheet.Cell(rowIndex, 2).Value.ToString()));
          }
          else
          {
            remarksBuilder.Append(sheet.Cell(rowIndex, 1).Value.ToString());
            remarksBuilder.Append(". ");
            remarksBuilder.Append(RemoveLineFeedCode(sheet.Cell(rowIndex, 2).Value.ToString()));
          }

          var commonTableCellRemark = new ExpenseKindCommonTableRemarksStruct();
          commonTableCellRemark.Remarks = remarksBuilder.ToString();
          ExpenseKindCommonTableRemarks.Add(commonTableCellRemark);
        }
      }
    }

    private void ReadCommonTableSheet(XLWorkbook workbook)
    {
      {
          var sheet = workbook.Worksheet("共通表");
        // Walks the full rectangle from A1 to the last used row and last used column, row by row,
        // and adds an entry even for empty cells. The last row and column are found separately, so
        // a sheet whose last used row is 2 and last used column is C gives six entries, A1 through
        // C2.
        for (var rowIndex = 1; rowIndex <= sheet.LastRowUsed().RowNumber(); rowIndex++)
        {
          for (var colIndex = 1; colIndex <= sheet.LastColumnUsed().ColumnNumber(); colIndex++)
          {
            var commonTableCell = new ExpenseKindCommonTableCellStruct();

            var cell = sheet.Cell(rowIndex, colIndex);
            commonTableCell.Cell = cell.Address.ToString();
            // The type comes from the fill alone: a theme fill of Accent6 at exactly this tint is
            // 1, and Accent1 at the same tint is 2. Any other fill is 3, including no fill, a
            // non-theme colour or a different tint.
            if (cell.Style.Fill.BackgroundColor.ColorType == XLColorType.Theme
             && cell.Style.Fill.BackgroundColor.ThemeColor == XLThemeColor.Accent6
             && cell.Style.Fill.BackgroundColor.ThemeTint == -0.249977111117893)
            {
              commonTableCell.CellType = 1;
            }
            else if (cell.Style.Fill.BackgroundColor.ColorType == XLColorType.Theme
             && cell.Style.Fill.BackgroundColor.ThemeColor == XLThemeColor.Accent1
             && cell.Style.Fill.BackgroundColor.ThemeTint == -0.249977111117893)
            {
              commonTableCell.CellType = 2;
            }
            else
            {
              commonTableCell.CellType = 3;
            }

            commonTableCell.CellValue = RemoveLineFeedCode(cell.Value.ToString());

            ExpenseKindCommonTableCells.Add(commonTableCell);
          }
        }
      }
    }
  }
}
