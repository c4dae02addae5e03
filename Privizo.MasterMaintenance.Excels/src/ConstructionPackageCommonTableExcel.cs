/*
 * Loads a four-sheet Excel workbook describing a construction package's common table into three
 * public properties: a header struct, a list of formatted remark lines and a list of per-cell
 * records. The constructor opens the workbook and checks the sheet count, sheet names and header
 * labels. It then reads the base-information, remarks and table sheets in that order. A data check
 * runs only after the workbook is closed, and both format and data failures throw an Exception
 * whose text comes from the base class's error strings.
 */
using ClosedXML.Excel;
using Privizo.Elements;
using Privizo.MasterMaintenance.ExcelVersions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MasterMaintenance.Excels
{
    /// <summary>
    /// 工事件名・共通表用のExcelクラス。
    /// </summary>
    public class ConstructionPackageCommonTableExcel : Bases.BaseExcel
    {
        /// <summary>
        /// 共通表情報構造体
        /// </summary>
        public struct ConstructionPackageCommonTableStruct
        {
            public string CommonTableCode;
            public string CommonTableNumber;
            public string CommonTableTitle;
            public string Remarks;
        }

        /// <summary>
        /// 共通表情報の備考構造体
        /// </summary>
        public struct ConstructionPackageCommonTableRemarksStruct
        {
            public string Remarks;
        }

        /// <summary>
        /// 共通表情報のセル構造体
        /// </summary>
        public struct ConstructionPackageCommonTableCellStruct
        {
            /// <summary>
            /// Address text as produced by ClosedXML for the source cell, for example "B3".
            /// </summary>
            public string Cell;
            /// <summary>
            /// Set by ReadCommonTableSheet to 1 for an Accent6 theme fill, 2 for an Accent1 theme
            /// fill (both at the same exact tint) and 3 for every other cell.
            /// </summary>
            public short CellType;
            public string CellValue;
        }

        #region プロパティ

        public ConstructionPackageCommonTableStruct ConstructionPackageCommonTable { get; set; }

        /// <summary>
        /// Starts empty and is only appended to while the remarks sheet is read, one entry per
        /// non-blank data row.
        /// </summary>
        public List<ConstructionPackageCommonTableRemarksStruct> ConstructionPackageCommonTableRemarks { get; set; } = new List<ConstructionPackageCommonTableRemarksStruct>();

        /// <summary>
        /// Starts empty and receives one entry per cell in the table sheet's used rectangle, in
        /// row-major order.
        /// </summary>
        public List<ConstructionPackageCommonTableCellStruct> ConstructionPackageCommonTableCells { get; set; } = new List<ConstructionPackageCommonTableCellStruct>();

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ。
        /// Excelのフォーマットチェック、存在チェックのみを実施
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="excelVersion">バージョン</param>
        public ConstructionPackageCommonTableExcel(string filePath, ConstructionPackageCommonTableExcelVersion excelVersion) :
            base(new FilePathElement(filePath), excelVersion)
        {
            // All sheet reading happens inside this using block, so the workbook is disposed
            // before IsValidData runs; the data check can only see what the three read methods
            // stored in the properties.
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                // フォーマットチェック
                if (!IsValidFormat(workbook))
                {
                    // Thrown before any sheet is read, so the properties keep their default values
                    // when the format is wrong.
                    throw new Exception(GetFormatErrorString());
                }

                // 共通表情報
                ReadCommonTableBaseInformationSheet(workbook);

                // 共通表備考
                ReadCommonTableRemarksSheet(workbook);

                // 共通表
                ReadCommonTableSheet(workbook);
            }

            // データチェック
            if (!IsValidData())
            {
                // Reached only after all three sheets have been read, so the object is fully
                // populated when this check fails.
                throw new Exception(GetDataErrorString());
            }
        }

        /// <summary>
        /// 共通表情報のフォーマットチェック
        /// </summary>
        /// <param name="workbook"></param>
        /// <returns></returns>
        private bool IsValidFormat(XLWorkbook workbook)
        {
            // If the sheet-count check fails, the method returns at once and skips every name and
            // label check below.
            if (!IsValidSheetCount(workbook, 4)) return false;

            {
                var ws = workbook.Worksheet(1);
                // The checker results are not used here; failure is judged afterwards from
                // FormatErrors.
                SheetNameChecker(ws, "共通表基本情報");
                FormatChecker(ws.Cell("A1"), "表コード（内部用）");
                FormatChecker(ws.Cell("A2"), "表番");
                FormatChecker(ws.Cell("A3"), "表題");
            }

            {
                var ws = workbook.Worksheet(2);
                SheetNameChecker(ws, "共通表備考");
                FormatChecker(ws.Cell("A1"), "番号");
                FormatChecker(ws.Cell("B1"), "備考");
            }

            {
                var ws = workbook.Worksheet(3);
                SheetNameChecker(ws, "共通表");
            }

            {
                var ws = workbook.Worksheet(4);
                SheetNameChecker(ws, "バージョン");
                FormatChecker(ws.Cell("A1"), "名称");
                FormatChecker(ws.Cell("A2"), "バージョン");
            }

            // エラー判定
            if (FormatErrors.Any()) return false;

            return true;
        }


        /// <summary>
        /// 共通表情報の基本情報を読み込む
        /// </summary>
        /// <param name="workbook"></param>
        private void ReadCommonTableBaseInformationSheet(XLWorkbook workbook)
        {
            {
                // Sheets are read by name rather than position. The values come from column B,
                // next to the labels that IsValidFormat checks in column A.
                var ws = workbook.Worksheet("共通表基本情報");
                var commonTable = new ConstructionPackageCommonTableStruct
                {
                    CommonTableCode = ws.Cell(1, 2).Value.ToString(),
                    CommonTableNumber = ws.Cell(2, 2).Value.ToString(),
                    CommonTableTitle = ws.Cell(3, 2).Value.ToString()
                };
                this.ConstructionPackageCommonTable = commonTable;
            }
        }

        /// <summary>
        /// 共通表情報の備考を読み込む
        /// </summary>
        /// <param name="workbook"></param>
        private void ReadCommonTableRemarksSheet(XLWorkbook workbook)
        {
            {
                var ws = workbook.Worksheet("共通表備考");
                // Row 1 holds the "番号"/"備考" header and is skipped. A row is kept when either its
                // number or its remark is non-blank after trimming.
                for (int row = 1; row <= ws.LastRowUsed().RowNumber(); row++)
                {
                    // ヘッダーの場合は次の行へ
                    if (row == 1) continue;

                    // 備考が空の行であればスルー
                    if (!ws.Cell(row, 1).Value.ToString().Trim().Equals(string.Empty) ||
                        !ws.Cell(row, 2).Value.ToString().Trim().Equals(string.Empty))
                    {
                        var str = new StringBuilder();
                        // The number is tested without trimming. For example, number "1" with
                        // remark "foo" gives "1. foo", while an empty number with remark "foo"
                        // gives just "foo".
                        if (string.IsNullOrEmpty(ws.Cell(row, 1).Value.ToString()))
                        {
                            // 番号が空の場合は左に寄せて、備考のみを表記
                            str.Append(RemoveLineFeedCode(ws.Cell(row, 2).Value.ToString()));
                        }
                        else
                        {
                            // 番号 + ". " + 備考
                            str.Append(ws.Cell(row, 1).Value.ToString());
                            str.Append(". ");
                            // Line breaks are removed only from the remark text, not from the
                            // number.
                            str.Append(RemoveLineFeedCode(ws.Cell(row, 2).Value.ToString()));
                        }

                        var r = new ConstructionPackageCommonTableRemarksStruct
                        {
                            Remarks = str.ToString()
                        };
                        ConstructionPackageCommonTableRemarks.Add(r);
                    }
                }
            }
        }

        /// <summary>
        /// 共通表情報の共通表を読み込む
        /// </summary>
        /// <param name="workbook"></param>
        private void ReadCommonTableSheet(XLWorkbook workbook)
        {
            {
                var ws = workbook.Worksheet("共通表");
                // Every cell from A1 to the last used row and column is visited, including blank
                // ones. For example, if the last used row is 3 and the last used column is 4, this
                // produces 12 entries, A1 through D3.
                for (int row = 1; row <= ws.LastRowUsed().RowNumber(); row++)
                {
                    for (int column = 1; column <= ws.LastColumnUsed().ColumnNumber(); column++)
                    {
                        var tableCell = new ConstructionPackageCommonTableCellStruct();

                        // アドレスを指定
                        var wsc = ws.Cell(row, column);
                        tableCell.Cell = wsc.Address.ToString();

                        // 発注者情報の場合
                        if (wsc.Style.Fill.BackgroundColor.ColorType == XLColorType.Theme &&
                            wsc.Style.Fill.BackgroundColor.ThemeColor == XLThemeColor.Accent6 &&
                            wsc.Style.Fill.BackgroundColor.ThemeTint == -0.249977111117893)
                        {
                            // The tint must match exactly, so an Accent6 cell with any other tint
                            // falls through to type 3.
                            tableCell.CellType = 1;
                        }
                        // 受注者情報の場合
                        else if (wsc.Style.Fill.BackgroundColor.ColorType == XLColorType.Theme &&
                             wsc.Style.Fill.BackgroundColor.ThemeColor == XLThemeColor.Accent1 &&
                             wsc.Style.Fill.BackgroundColor.ThemeTint == -0.249977111117893)
                        {
                            // Uses the same exact-tint rule as above, with Accent1 instead of
                            // Accent6.
                            tableCell.CellType = 2;
                        }
                        // 説明情報の場合
                        else
                        {
                            // Covers non-theme colours, cells with no fill, and theme colours
                            // other than the two above.
                            tableCell.CellType = 3;
                        }

                        // The value is stored as text with line breaks removed, in the same way as
                        // the remarks.
                        tableCell.CellValue = RemoveLineFeedCode(wsc.Value.ToString());

                        ConstructionPackageCommonTableCells.Add(tableCell);
                    }
                }
            }
        }

        #endregion
    }
}
