/*
 * Turns one worksheet into a CSV file in the temp folder and returns that file's path. The two
 * path-based overloads open the workbook, pick a sheet by 1-based position or by name, and pass it
 * to the worksheet overload, which does the writing.
 */
using ClosedXML.Excel;
using Privizo.Common;
using System.IO;
using System.Linq;
using System.Text;

namespace Privizo.MasterMaintenance.Excels
{
  public static class ExcelHelper
  {
    public static string ConvertToCSV(string excelFilePath, int sheetPosition, int headerCount = 0)
    {
      using (var workbook = new XLWorkbook(excelFilePath))
      {
        {
            var sheet = workbook.Worksheet(sheetPosition);
          return ConvertToCSV(sheet, headerCount);
        }
      }
    }
    public static string ConvertToCSV(string excelFilePath, string sheetName, int headerCount = 0)
    {
      using (var workbook = new XLWorkbook(excelFilePath))
      {
        {
            var sheet = workbook.Worksheet(sheetName);
          return ConvertToCSV(sheet, headerCount);
        }
      }
    }

    /// <summary>
    /// The last used cell bounds both loops: rows 1 through its row, minus rows numbered up to
    /// headerCount, and columns 1 through its column. Each row is written as double-quoted cell
    /// texts joined by commas, in Shift_JIS with CRLF line ends; e.g. last cell C5 and headerCount
    /// 1 give rows 2–5 with three fields each. The caller owns the returned file.
    /// </summary>
    public static string ConvertToCSV(IXLWorksheet sheet, int headerCount = 0)
    {
      var lastCellAddress = sheet.LastCellUsed().Address;

      var tempPath = System.IO.Path.GetTempFileName();
      try
      {
        using (var writer = new StreamWriter(tempPath, false, Encoding.GetEncoding("Shift_JIS")))
        {
          writer.NewLine = "\r\n";
          foreach (var row in sheet.Rows(1, lastCellAddress.RowNumber))
          {
            if (row.RowNumber() > headerCount)
            {
              var rowValues = row.Cells(1, lastCellAddress.ColumnNumber).Select(c => "\"" + c.GetString() + "\"");
              var rowString = string.Join(",", rowValues);
              writer.WriteLine(rowString);
            }
          }
        }
      }
      catch
      {
        // On any failure the partial temp file is removed, with delete errors ignored, and the
        // original exception is rethrown.
        try
        {
          File.Delete(tempPath);
        }
        catch
        {
        }
        throw;
      }

      return tempPath;
    }
  }
}
