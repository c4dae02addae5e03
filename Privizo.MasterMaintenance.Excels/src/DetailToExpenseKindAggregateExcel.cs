/*
 * Converts a two-sheet expense-category totals workbook into comma-separated rows and validates
 * them. ToCSV checks the sheet count, sheet names and header cells before reading anything into
 * the inherited Rows. The workbook is closed before ConvertExcelToCSV and IsValidData run on Rows.
 * A layout or data failure throws an Exception whose message comes from the matching error string.
 */
using ClosedXML.Excel;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using System;
using System.Linq;

namespace Privizo.MasterMaintenance.Excels {
    /// <summary>
    /// 内訳-経費区分の集計
    /// </summary>
    public class DetailToExpenseKindAggregateExcel : DetailToExpenseKindAggregateBaseExcel {
        /// <summary>
        /// コンストラクタ。
        /// <para>
        /// 新規作成時はこのコンストラクタを用いて、指定したエクセルのパスにあるファイルを読み取りが前提。※新規時のパスは省略可
        /// </para>
        /// </summary>
        public DetailToExpenseKindAggregateExcel(FilePathElement excelFilePath, DetailToExpenseKindAggregateExcelVersion excelVersion)
            : base(excelFilePath, excelVersion) { }

        /// <summary>
        /// エクセルファイルをCVS形式に変換
        /// </summary>
        public void ToCSV() {
            using (var workbook = new XLWorkbook(ExcelFilePath.Value)) {
                // Rows is filled only when the layout check passes.
                if (IsValidFormat(workbook) == false) {
                    throw new Exception(GetFormatErrorString());
                }

                ReadExcel(workbook);
            }

            ConvertExcelToCSV();

            if (IsValidData() == false) {
                throw new Exception(GetDataErrorString());
            }
        }

        /// <summary>
        /// エクセルファイルが正しい形式かチェック
        /// </summary>
        private bool IsValidFormat(XLWorkbook workbook) {
            // Two sheets are required here; a different count returns false before any name or
            // header check runs.
            if (IsValidSheetCount(workbook, 2) == false) {
                return false;
            }

            {
                var sheetDetail = workbook.Worksheet(1);
                SheetNameChecker(sheetDetail, "内訳 - 経費区分集計");
                // Only A3 is checked on this sheet; B3 is not compared.
                FormatChecker(sheetDetail.Cell("A3"), "設定");
            }

            {
                var sheetVer = workbook.Worksheet(2);
                SheetNameChecker(sheetVer, "バージョン");
                FormatChecker(sheetVer.Cell("A1"), "名称");
                FormatChecker(sheetVer.Cell("A2"), "バージョン");
            }

            // Read after both sheets are checked, so one call covers every mismatch the checkers
            // left.
            if (FormatErrors.Any()) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// エクセルファイルの読み取り
        /// </summary>
        private void ReadExcel(XLWorkbook workbook) {
            {
                IXLWorksheet worksheet = workbook.Worksheet("内訳 - 経費区分集計");
                // Row span and column span both end at the last used cell, so rows shorter than
                // that span are padded with empty fields.
                var lastCellAddress = worksheet.LastCellUsed().Address;

                // Each row joins its cells with commas after turning check marks into 0 or 1 and
                // removing commas inside values, so 2,500 becomes 2500.
                Rows = worksheet.Rows(1, lastCellAddress.RowNumber)
                    .Select(row => string.Join(
                        ",",
                        row.Cells(1, lastCellAddress.ColumnNumber)
                            .Select(cell => cell.GetValue<string>()
                                .Replace("チェック無", "0")
                                .Replace("チェック有", "1")
                                .Replace(",", "")))
                    ).ToArray();
            }
        }
    }
}
