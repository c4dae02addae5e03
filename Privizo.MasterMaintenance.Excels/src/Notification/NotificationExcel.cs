/*
 * Reads a four-sheet notice workbook into a basic-information entity and a contents entity. Read
 * opens the file and checks sheet names and header labels. It then validates the values before any
 * parsing, and fills BasicInformation and then Contents only after both checks pass. Values sit in
 * column B of the first sheet and in column A of the second sheet, below its header row. Each
 * failure throws with the text from the base error-string helpers.
 */
using ClosedXML.Excel;
using Privizo.Common;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.Excels.Notification.Entities;
using Privizo.MasterMaintenance.ExcelVersions;
using System;
using System.Linq;
using System.Text;

namespace Privizo.MasterMaintenance.Excels.Notification
{
    public sealed class NotificationExcel : BaseExcel
    {
        #region Properties
        /// <summary>
        /// Both properties are set only after both checks pass, so a Read that throws leaves them
        /// unchanged.
        /// </summary>
        public BasicInformationEntity BasicInformation { get; private set; }
        public ContentsEntity Contents { get; private set; }
        #endregion

        #region Constractor
        public NotificationExcel(FilePathElement excelFilePath, NotificationExcelVersion excelVersion) :
            base(excelFilePath, excelVersion)
        {

        }
        #endregion

        #region Public Method
        public void Read()
        {
            using (XLWorkbook workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }
                // Data is checked before reading because ReadBasicInformationSheet calls
                // DateTime.Parse, which would throw on a blank or malformed date.
                if (!IsValidData(workbook))
                {
                    throw new Exception(GetDataErrorString());
                }
                ReadBasicInformationSheet(workbook);
                ReadContentsSheet(workbook);
            }
        }
        #endregion


        #region Private Method
        private bool IsValidFormat(XLWorkbook workbook)
        {
            // Four sheets are required, but the fourth is only checked by name.
            if (!IsValidSheetCount(workbook, 4))
            {
                return false;
            }

            {
                var sheet = workbook.Worksheet(1);
                SheetNameChecker(sheet, "基本情報");
                FormatChecker(sheet.Cell("A1"), "お知らせコード");
                FormatChecker(sheet.Cell("A2"), "表示日付");
                FormatChecker(sheet.Cell("A3"), "掲載開始日");
                FormatChecker(sheet.Cell("A4"), "掲載終了日");
                FormatChecker(sheet.Cell("A5"), "件名");
            }

            {
                var sheet = workbook.Worksheet(2);
                SheetNameChecker(sheet, "内容");
                FormatChecker(sheet.Cell("A1"), "内容");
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

            return true;
        }

        /// <summary>
        /// Collects every problem instead of stopping at the first, so one run can report a missing
        /// code and several bad dates together. The subject in B5 is not checked, so an empty
        /// subject passes.
        /// </summary>
        private bool IsValidData(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("基本情報");
                if (string.IsNullOrEmpty(sheet.Cell(1, 2).Value.ToString()))
                {
                    DataErrors.Add("お知らせコードを入力してください。");
                }

                string date = sheet.Cell(2, 2).Value.ToString();
                // A blank cell yields an empty string and gets the missing-value message. Anything
                // else must pass DateTime.TryParse under the current culture, the same culture
                // DateTime.Parse uses later.
                if (string.IsNullOrEmpty(date))
                {
                    DataErrors.Add("表示日付を入力してください。");
                }
                else if (!DateTime.TryParse(date, out DateTime value))
                {
                    DataErrors.Add($"正しい日付を指定してください。項目：表示日付 値：{date}");
                }

                string startDate = sheet.Cell(3, 2).Value.ToString();
                if (string.IsNullOrEmpty(startDate))
                {
                    DataErrors.Add("掲載開始日を入力してください。");
                }
                else if (!DateTime.TryParse(startDate, out DateTime value))
                {
                    DataErrors.Add($"正しい日付を指定してください。項目：掲載開始日 値：{startDate}");
                }

                // The three dates are never compared with one another, so an end date earlier than
                // the start date passes.
                string endDate = sheet.Cell(4, 2).Value.ToString();
                if (string.IsNullOrEmpty(endDate))
                {
                    DataErrors.Add("掲載終了日を入力してください。");
                }
                else if (!DateTime.TryParse(endDate, out DateTime value))
                {
                    DataErrors.Add($"正しい日付を指定してください。項目：掲載終了日 値：{endDate}");
                }
            }

            {
                var sheet = workbook.Worksheet("内容");
                StringBuilder sb = new StringBuilder();
                for (int row = 1; row <= sheet.LastRowUsed().RowNumber(); row++)
                {
                    // Row 1 holds the header, so only rows from 2 to the last used row count.
                    // Their trimmed values are joined without a separator only to test whether any
                    // text exists.
                    if (row > 1)
                    {
                        sb.Append(sheet.Cell(row, 1).Value.ToString().Trim());
                    }
                }

                // A contents sheet holding only the header, or only whitespace below it, fails
                // here.
                if (string.IsNullOrEmpty(sb.ToString().Trim()))
                {
                    DataErrors.Add("内容を入力してください。");
                }
            }

            if (DataErrors.Any())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parses the dates with no fallback, relying on IsValidData having already accepted the
        /// same three cells.
        /// </summary>
        private void ReadBasicInformationSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("基本情報");
                BasicInformation = new BasicInformationEntity(
                    sheet.Cell(1, 2).Value.ToString(),
                    DateTime.Parse(sheet.Cell(2, 2).Value.ToString()),
                    DateTime.Parse(sheet.Cell(3, 2).Value.ToString()),
                    DateTime.Parse(sheet.Cell(4, 2).Value.ToString()),
                    sheet.Cell(5, 2).Value.ToString());
            }
        }

        private void ReadContentsSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("内容");
                StringBuilder sb = new StringBuilder();
                // isFirst places a newline between rows, never before the first or after the last.
                // Blank rows inside the range still add an empty line, so rows 2 to 4 holding "a",
                // blank and "b" give "a", two newlines, then "b".
                bool isFirst = true;
                for (int row = 1; row <= sheet.LastRowUsed().RowNumber(); row++)
                {
                    if (row > 1)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                        }
                        else
                        {
                            sb.Append("\n");
                        }
                        // Each row is trimmed, so leading and trailing spaces on every line are
                        // dropped.
                        sb.Append(sheet.Cell(row, 1).Value.ToString().Trim());
                    }
                }

                Contents = new ContentsEntity(
                    sb.ToString());
            }
        }
        #endregion
    }
}
