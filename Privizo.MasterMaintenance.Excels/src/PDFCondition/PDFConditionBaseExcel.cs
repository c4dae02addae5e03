/*
 * Loads one PDF-condition mapping workbook in the constructor and exposes its code, update date
 * and condition rows. The constructor checks the three-sheet layout and header labels, reads the
 * basic-information and condition sheets, then checks the collected data, throwing on either
 * failure. The readers add to the inherited DataErrors list instead of throwing, so every bad cell
 * is gathered before the single data exception.
 */
using ClosedXML.Excel;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.Excels.PDFCondition.Entities;
using Privizo.MasterMaintenance.ExcelVersions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.MasterMaintenance.Excels.PDFCondition
{
    /// <summary>
    /// PDF条件マッピングのExcel（歩掛・機械運転・施工パッケージ共通、1ファイル1件）
    /// 基本情報（B1 コード（内部用）、B2 更新日）、PDF条件（2行目から 条件コード・条件項目コード・条件タイトル正規表現）、バージョン
    /// </summary>
    public abstract class PDFConditionBaseExcel : BaseExcel
    {
        /// <summary>
        /// コード（内部用）
        /// </summary>
        public string Code { get; private set; }

        /// <summary>
        /// 更新日
        /// </summary>
        public DateTime UpdateDate { get; private set; }

        /// <summary>
        /// PDF条件
        /// </summary>
        public List<PDFConditionDetailEntity> Details { get; } = new List<PDFConditionDetailEntity>();

        /// <param name="itemName">歩掛・機械運転・施工パッケージ</param>
        protected PDFConditionBaseExcel(FilePathElement excelFilePath, BaseExcelVersion excelVersion, string itemName) : base(excelFilePath, excelVersion)
        {
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (!IsValidFormat(workbook, itemName))
                {
                    throw new Exception(GetFormatErrorString());
                }

                // Reading runs only after the layout check, because both readers fetch worksheets
                // by name and assume the header rows are in place.
                ReadBasicInformationSheet(workbook, itemName);
                ReadPDFConditionSheet(workbook);

                if (!IsValidData())
                {
                    throw new Exception(GetDataErrorString());
                }
            }
        }

        private bool IsValidFormat(IXLWorkbook workbook, string itemName)
        {
            // A failed sheet-count check returns before any sheet is indexed by position.
            if (!IsValidSheetCount(workbook, 3))
            {
                return false;
            }

            {
                var sheet = workbook.Worksheet(1);
                SheetNameChecker(sheet, "基本情報");
                FormatChecker(sheet.Cell("A1"), $"{itemName}コード（内部用）");
                FormatChecker(sheet.Cell("A2"), "更新日");
            }

            {
                var sheet = workbook.Worksheet(2);
                SheetNameChecker(sheet, "PDF条件");
                FormatChecker(sheet.Cell("A1"), "条件コード");
                FormatChecker(sheet.Cell("B1"), "条件項目コード");
                FormatChecker(sheet.Cell("C1"), "条件タイトル正規表現");
            }

            {
                var sheet = workbook.Worksheet(3);
                SheetNameChecker(sheet, "バージョン");
                FormatChecker(sheet.Cell("A1"), "名称");
                FormatChecker(sheet.Cell("A2"), "バージョン");
            }

            // The checkers' results are not used directly; the format is valid only when
            // FormatErrors is empty after every check.
            return !FormatErrors.Any();
        }

        private void ReadBasicInformationSheet(IXLWorkbook workbook, string itemName)
        {
            var sheet = workbook.Worksheet("基本情報");

            // An empty B1 records a data error, but Code keeps the empty string.
            Code = sheet.Cell(1, 2).GetString();
            if (string.IsNullOrEmpty(Code))
            {
                DataErrors.Add($"{itemName}コード（内部用）が入力されていません：{sheet.Name} B1");
            }

            // When B2 does not convert to a date, UpdateDate keeps default(DateTime) and an error
            // is recorded.
            if (sheet.Cell(2, 2).TryGetValue(out DateTime updateDate))
            {
                UpdateDate = updateDate;
            }
            else
            {
                DataErrors.Add($"更新日の値が不正です：{sheet.Name} B2");
            }
        }

        private void ReadPDFConditionSheet(IXLWorkbook workbook)
        {
            var sheet = workbook.Worksheet("PDF条件");

            // Rows run from 2, after the header, to the last used row; a last used row of 5 reads
            // rows 2 to 5, giving four details, and blank rows in between are flagged as missing
            // codes.
            for (var row = 2; row <= sheet.LastRowUsed().RowNumber(); row++)
            {
                var conditionCode = sheet.Cell(row, 1).GetString();
                var conditionItemCode = sheet.Cell(row, 2).GetString();
                var conditionTitleRegex = sheet.Cell(row, 3).GetString();

                if (string.IsNullOrEmpty(conditionCode))
                {
                    DataErrors.Add($"条件コードが入力されていません：{sheet.Name} A{row}");
                }
                // An empty regex and one rejected by IsCheckRegexPattern share one message; the
                // condition item code is not checked.
                if (string.IsNullOrEmpty(conditionTitleRegex) || !IsCheckRegexPattern(conditionTitleRegex))
                {
                    DataErrors.Add($"条件タイトル正規表現が不正です：{sheet.Name} C{row}");
                }

                // Each row is added even when it produced errors, so Details stays aligned with
                // the sheet rows.
                Details.Add(new PDFConditionDetailEntity(conditionCode, conditionItemCode, conditionTitleRegex));
            }
        }
    }
}
