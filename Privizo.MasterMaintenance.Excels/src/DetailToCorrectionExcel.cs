/*
 * Converts a three-sheet correction-handling workbook into comma-separated rows and validates
 * them. ToCSV sets the order: the layout is checked first, and only a passing workbook is read
 * into the inherited Rows. The workbook is closed before ConvertExcelToCSV and IsValidData run, so
 * those steps work from Rows alone. Either failed check ends the call with an Exception carrying
 * the matching error text.
 */
using ClosedXML.Excel;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using System;
using System.Linq;

namespace Privizo.MasterMaintenance.Excels {
    /// <summary>
    /// 内訳-補正授受
    /// </summary>
    public class DetailToCorrectionExcel : DetailToCorrectionBaseExcel {
        /// <summary>
        /// コンストラクタ。
        /// <para>
        /// 新規作成時はこのコンストラクタを用いて、指定したエクセルのパスにあるファイルを読み取りが前提。※新規時のパスは省略可
        /// </para>
        /// </summary>
        public DetailToCorrectionExcel(FilePathElement excelFilePath, DetailToCorrectionExcelVersion excelVersion)
            : base(excelFilePath, excelVersion) { }

        /// <summary>
        /// エクセルファイルをCVS形式に変換
        /// </summary>
        public void ToCSV() {
            using (var workbook = new XLWorkbook(ExcelFilePath.Value)) {
                // Reading happens only after the layout check passes.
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
            // A wrong sheet count returns at once, before the sheets are fetched by position 1 to
            // 3.
            if (IsValidSheetCount(workbook, 3) == false) {
                return false;
            }

            {
                var sheetDetail = workbook.Worksheet(1);
                SheetNameChecker(sheetDetail, "内訳 - 補正");
                FormatChecker(sheetDetail.Cell("A3"), "設定");
                FormatChecker(sheetDetail.Cell("B3"), "設定値");
            }

            {
                var sheetVer = workbook.Worksheet(2);
                SheetNameChecker(sheetVer, "バージョン");
                FormatChecker(sheetVer.Cell("A1"), "名称");
                FormatChecker(sheetVer.Cell("A2"), "バージョン");
            }

            {
                var sheetMeta = workbook.Worksheet(3);
                SheetNameChecker(sheetMeta, "Master");
            }

            // FormatErrors is read only after all three sheets are checked, so the result covers
            // every checker call above.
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
                IXLWorksheet worksheet = workbook.Worksheet("内訳 - 補正");
                // The last used cell fixes both spans, so every line has the same field count,
                // with blank cells as empty strings.
                var lastCellAddress = worksheet.LastCellUsed().Address;

                // Check marks become 0 and 1 and commas are dropped so a value cannot split a
                // field; cells 設定 and チェック有 give "設定,1", and 1,000 gives 1000.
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
