/*
 * Loads an expense-kind aggregate master workbook into two lists: aggregate rows and PDF matching
 * regex rows. The constructor opens the file from the base class's path, checks sheet layout and
 * headers, reads the first two sheets by name, and then runs the data check. Whichever stage fails
 * first throws an Exception carrying the format or data error text. The lists are filled only
 * during construction.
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
  public class ExpenseKindAggregateExcel : BaseExcel
  {
    public struct ExpenseKindAggregateStruct
    {
      public string ExpenseKindAggregateCode;
      public string ExpenseKindAggregateName;
      public string Remarks;
      public Int16 ExpenseKindAggregateType;

    }
    public struct ExpenseKindAggregatePDFMatchingRegularExpressionStruct
    {
      public Int16 ExpenseKindAggregateRegexSequence;
      public string ExpenseKindAggregateRegex;
      public string ExpenseKindAggregateCode;
    }

    public List<ExpenseKindAggregateStruct> ExpenseKindAggregates { get; private set; } = new List<ExpenseKindAggregateStruct>();
    public List<ExpenseKindAggregatePDFMatchingRegularExpressionStruct> ExpenseKindAggregatePDFMatchingRegularExpressions { get; private set; } = new List<ExpenseKindAggregatePDFMatchingRegularExpressionStruct>();

    public ExpenseKindAggregateExcel(FilePathElement excelFilePath, ExpenseKindAggregateExcelVersion excelVersion)
      : base(excelFilePath, excelVersion)
    {
      using (var workbook = new XLWorkbook(ExcelFilePath.Value))
      {
        if (!IsValidFormat(workbook))
        {
          throw new Exception(GetFormatErrorString());
        }
        ReadExpenseKindAggregateSheet(workbook);
        ReadExpenseKindAggregatePDFMatchingRegularExpressionSheet(workbook);

        if (!IsValidData())
        {
          throw new Exception(GetDataErrorString());
        }
      }
    }

    /// <summary>
    /// Returns false at once if the workbook does not have 4 sheets, before any name check.
    /// Otherwise it runs every name and header check on all four sheets and returns false if
    /// FormatErrors holds any entry afterwards.
    /// </summary>
    private bool IsValidFormat(XLWorkbook workbook)
    {
      if (!IsValidSheetCount(workbook, 4)) return false;

      {
          var sheet = workbook.Worksheet(1);
        SheetNameChecker(sheet, "経費区分集計");
        FormatChecker(sheet.Cell("A1"), "経費区分集計コード");
        FormatChecker(sheet.Cell("B1"), "経費区分集計名称");
        FormatChecker(sheet.Cell("C1"), "備考");
        FormatChecker(sheet.Cell("D1"), "経費区分集計種別");
      }

      {
          var sheet = workbook.Worksheet(2);
        SheetNameChecker(sheet, "PDF照合正規表現");
        FormatChecker(sheet.Cell("A1"), "照合正規表現");
        FormatChecker(sheet.Cell("B1"), "経費区分集計コード");
      }

      {
          var sheet = workbook.Worksheet(3);
        SheetNameChecker(sheet, "バージョン");
        FormatChecker(sheet.Cell("A1"), "名称");
        FormatChecker(sheet.Cell("A2"), "バージョン");
      }

      {
          var sheet = workbook.Worksheet(4);
        SheetNameChecker(sheet, "Master");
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

    private void ReadExpenseKindAggregateSheet(XLWorkbook workbook)
    {
      {
          // Reading by name relies on IsValidFormat having already matched this name on the first
          // sheet.
          var sheet = workbook.Worksheet("経費区分集計");

        for (var rowIndex = 1; rowIndex <= sheet.LastRowUsed().RowNumber(); rowIndex++)
        {
          // Row 1 is the header checked in IsValidFormat, so data starts at row 2. Every row up to
          // the last used one is added, blank rows included.
          if (rowIndex <= 1) continue;

          var expenseKindAggregate = new ExpenseKindAggregateStruct();

          expenseKindAggregate.ExpenseKindAggregateCode = sheet.Cell(rowIndex, 1).Value.ToString();
          expenseKindAggregate.ExpenseKindAggregateName = sheet.Cell(rowIndex, 2).Value.ToString();
          expenseKindAggregate.Remarks = sheet.Cell(rowIndex, 3).Value.ToString();
          // The type column is matched as exact text: the first listed label maps to 1, the second
          // to 2, and anything else, blank included, to 0.
          switch (sheet.Cell(rowIndex, 4).Value.ToString())
          {
            case "無償貸付機械等評価額":
              expenseKindAggregate.ExpenseKindAggregateType = 1;
              break;
            case "支給品費":
              expenseKindAggregate.ExpenseKindAggregateType = 2;
              break;

            default:
              expenseKindAggregate.ExpenseKindAggregateType = 0;
              break;
          }

          ExpenseKindAggregates.Add(expenseKindAggregate);
        }
      }
    }

    private void ReadExpenseKindAggregatePDFMatchingRegularExpressionSheet(XLWorkbook workbook)
    {
      {
          var sheet = workbook.Worksheet("PDF照合正規表現");
        // Sequence numbers count appended rows from 1 in sheet order, so the third data row, sheet
        // row 4, gets 3.
        short index = 0;
        for (var rowIndex = 2; rowIndex <= sheet.LastRowUsed().RowNumber(); rowIndex++)
        {
          var expenseKindAggregateRegex = sheet.Cell(rowIndex, 1).Value.ToString();
          var expenseKindAggregateCode = sheet.Cell(rowIndex, 2).Value.ToString();

          // Problems are added to DataErrors instead of thrown, so one row can record several
          // messages and is still appended. An empty pattern both gets the missing-input message
          // and goes through IsCheckRegexPattern.
          if(string.IsNullOrEmpty(expenseKindAggregateRegex))
          {
            DataErrors.Add(string.Format("照合正規表現が入力されていません PDF照合正規表現シート {0}行目", rowIndex));
          }
          if(!IsCheckRegexPattern(expenseKindAggregateRegex))
          {
            DataErrors.Add(string.Format("照合正規表現エラー：{0}  PDF照合正規表現シート {1}行目", expenseKindAggregateRegex, rowIndex));
          }
          if(string.IsNullOrEmpty(expenseKindAggregateCode))
          {
            DataErrors.Add(string.Format("経費区分集計コードが入力されていません PDF照合正規表現シート {0}行目", rowIndex));
          }

          var pdfMatchingRegularExpression = new ExpenseKindAggregatePDFMatchingRegularExpressionStruct()
          {
            ExpenseKindAggregateRegexSequence = ++index,
            ExpenseKindAggregateRegex = expenseKindAggregateRegex,
            ExpenseKindAggregateCode = expenseKindAggregateCode
          };

          ExpenseKindAggregatePDFMatchingRegularExpressions.Add(pdfMatchingRegularExpression);
        }
      }
    }
  }
}
