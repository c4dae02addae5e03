/*
 * Reads a correction-code workbook into one code plus its rounding, constant, input, selection and
 * table-selection settings. The constructor checks the layout first, then calls the per-sheet
 * readers, each of which fills one property. The table selection readers must run in order: the
 * icon setting sheet only updates entries already created from the table selection sheet. After
 * loading, GetAlertMessage compares the code against caller-supplied (id, shuruicode) pairs and
 * reports when the sheet that the code's kind relies on is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using Privizo.Elements;
using Privizo.Types;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels.RoundSetting.Entities;

namespace Privizo.MasterMaintenance.Excels
{
    public class CorrectionExcel : BaseExcel
    {
        #region メンバ構造体
        public struct CorrectionStruct
        {
            public string CorrectionCode;
        }
        /// <summary>
        /// Filled from row 3 of the 端数処理 sheet by ReadRoundSettingSheet.
        /// </summary>
        public struct CorrectionRoundSettingStruct
        {
            public YenStopEntity YenStop;
            public SignificantDigitsEntity SignificantDigits;
            public RoundEntity Round;
        }
        public struct CorrectionConstantValueStruct
        {
            public string ConstantValue;
        }
        public struct CorrectionInputValueStruct
        {
            public string DefaultInputValue;
            public string PlaceHolderValue;
            public string InputCheckFormula;
        }
        public struct CorrectionSelectionValueStruct
        {
            public string SelectionValue;
            public string SelectionDisplayValue;
            public string SelectionIconFileName;
        }
        /// <summary>
        /// One entry per cell of the 表選択値 sheet's used range. Cell holds the address text that the
        /// icon setting sheet is matched against.
        /// </summary>
        public struct CorrectionTableSelectionValueStruct
        {
            public string Cell;
            //'--バックグラウンドカラー
            //    '1:ThemeColor=9	ColorType=XLColorType.Theme
            //    '2:ThemeColor=4	ColorType=XLColorType.Theme
            //    '3:上記以外
            public short CellType;
            public string CellValue;
            /// <summary>
            /// Stays null unless a row of the 表選択値アイコン設定 sheet names this entry's cell.
            /// </summary>
            public string CellIconFileName;
        }
        #endregion
        #region プロパティ
        public CorrectionStruct Correction { get; set; }
        public CorrectionRoundSettingStruct CorrectionRoundSetting { get; set; }
        public CorrectionConstantValueStruct CorrectionConstantValue { get; set; }
        public CorrectionInputValueStruct CorrectionInputValue { get; set; }
        /// <summary>
        /// Created by the property initializers before the constructor body runs, so the readers
        /// can append to them. They stay empty when their sheets have no data rows.
        /// </summary>
        public List<CorrectionSelectionValueStruct> CorrectionSelectionValues { get; set; } = new List<CorrectionSelectionValueStruct>();
        public List<CorrectionTableSelectionValueStruct> CorrectionTableSelectionValues { get; set; } = new List<CorrectionTableSelectionValueStruct>();
        #endregion
        public CorrectionExcel(string filePath, CorrectionExcelVersion excelVersion) : base(new FilePathElement(filePath), excelVersion)
        {
            //宣言
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                // Layout is checked before any reader runs, so the readers can look sheets up by
                // name and assume the header cells are in place.
                if (IsValidFormat(workbook) == false)
                {
                    throw new Exception(GetFormatErrorString());
                }
                ReadBaseInformationSheet(workbook);
                ReadRoundSettingSheet(workbook);
                ReadConstantValueSheet(workbook);
                ReadInputValueSheet(workbook);
                ReadSelectionValueSheet(workbook);
                // Must come before the icon setting reader, which only replaces entries this call
                // has created.
                ReadTableSelectionValueSheet(workbook);
                ReadTableSelectionValueIconFileSettingSheet(workbook);
            }
            // Runs after the workbook has been disposed at the end of the using block.
            if (IsValidData() == false)
            {
                throw new Exception(GetDataErrorString());
            }
        }
        /// <summary>
        /// Checks for 9 sheets, then checks the names and header cells of sheets 1 to 8 in order.
        /// 表選択値 gets only a name check because its layout is free. The result is false if the count
        /// check fails or FormatErrors holds any entry.
        /// </summary>
        private bool IsValidFormat(XLWorkbook workbook)
        {
            if (IsValidSheetCount(workbook, 9) == false)
            {
                return false;
            }
            {
                var worksheet = workbook.Worksheet(1);
                //シート名の確認
                SheetNameChecker(worksheet,"基本情報");
                //フォーマットの確認
                FormatChecker(worksheet.Cell("A1"), "補正コード");
            }
            {
                var worksheet = workbook.Worksheet(2);
                //シート名の確認
                SheetNameChecker(worksheet,"端数処理");
                //フォーマットの確認
                FormatChecker(worksheet.Cell("B1"), "円止め");
                FormatChecker(worksheet.Cell("B2"), "有無");
                FormatChecker(worksheet.Cell("C2"), "桁数");
                FormatChecker(worksheet.Cell("D2"), "方法");
                FormatChecker(worksheet.Cell("E1"), "有効数字");
                FormatChecker(worksheet.Cell("E2"), "有無");
                FormatChecker(worksheet.Cell("F2"), "桁数");
                FormatChecker(worksheet.Cell("G2"), "方法");
                FormatChecker(worksheet.Cell("H1"), "丸め");
                FormatChecker(worksheet.Cell("H2"), "桁数");
                FormatChecker(worksheet.Cell("I2"), "方法");
            }
            {
                var worksheet = workbook.Worksheet(3);
                //シート名の確認
                SheetNameChecker(worksheet,"定数値");
                //フォーマットの確認
                FormatChecker(worksheet.Cell("A1"), "定数値");
            }
            {
                var worksheet = workbook.Worksheet(4);
                //シート名の確認
                SheetNameChecker(worksheet, "入力値");
                //フォーマットの確認
                FormatChecker(worksheet.Cell("A1"), "初期設定値");
                FormatChecker(worksheet.Cell("A2"), "参考値");
                FormatChecker(worksheet.Cell("A3"), "入力チェック計算式");
            }
            {
                var worksheet = workbook.Worksheet(5);
                //シート名の確認
                SheetNameChecker(worksheet,"選択値");
                //フォーマットの確認
                FormatChecker(worksheet.Cell("A1"), "選択値");
                FormatChecker(worksheet.Cell("B1"), "選択表示値");
                FormatChecker(worksheet.Cell("C1"), "選択時アイコンファイル名称");
            }
            {
                var worksheet = workbook.Worksheet(6);
                //シート名の確認
                SheetNameChecker(worksheet, "表選択値");
                //フォーマットの確認
                //※何もなし
            }
            {
                var worksheet = workbook.Worksheet(7);
                //シート名の確認
                SheetNameChecker(worksheet, "表選択値アイコン設定");
                //フォーマットの確認
                FormatChecker(worksheet.Cell("A1"), "選択セル");
                FormatChecker(worksheet.Cell("B1"), "選択時アイコンファイル名称");
            }
            {
                var worksheet = workbook.Worksheet(8);
                //シート名の確認
                SheetNameChecker(worksheet,"バージョン");
                //フォーマットの確認
                FormatChecker(worksheet.Cell("A1"), "名称");
                FormatChecker(worksheet.Cell("A2"), "バージョン");
            }
            if (FormatErrors.Any())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns an alert text ending with the file path, or an empty string when nothing is
        /// wrong. The loaded code must appear among the ids. Its shuruicode then picks which loaded
        /// data must be present: 10 needs ConstantValue, 20 needs at least one of the three input
        /// values, 30 or 40 need a selection row, and 50 needs a table selection entry.
        /// </summary>
        public string GetAlertMessage(IEnumerable<(string id, string shuruicode)> corrections)
        {
            //存在チェック
            (string id, string shuruicode) find = corrections.SingleOrDefault(x => x.id == Correction.CorrectionCode);
            // SingleOrDefault yields a tuple with both parts null when no id matches, and this
            // test detects that. More than one matching id throws InvalidOperationException
            // instead.
            if ((find.id == null) && (find.shuruicode == null))
            {
                return "入力された補正コードが補正コードマスタに登録されていません。\n →" + ExcelFilePath.Value;
            }

            //種類別(Shuruicode)存在チェック(ただし、補正コード区分が「名称」は除く)
            if (find.shuruicode == "10")
            {
                //定数
                if (string.IsNullOrEmpty(CorrectionConstantValue.ConstantValue))
                {
                    return "定数値シートに入力がありません。(補正コードは定数値型)\n →" + ExcelFilePath.Value;
                }
            }
            else if (find.shuruicode == "20")
            {
                //入力値
                if ((string.IsNullOrEmpty(CorrectionInputValue.DefaultInputValue)) &&
                    (string.IsNullOrEmpty(CorrectionInputValue.PlaceHolderValue)) &&
                    (string.IsNullOrEmpty(CorrectionInputValue.InputCheckFormula))) 
                {
                    return "入力値シートに入力がありません。(補正コードは入力値型)\n →" + ExcelFilePath.Value;
                }
            }
            else if (find.shuruicode == "30" || find.shuruicode == "40")
            {
                //入力値選択値or選択値
                if (CorrectionSelectionValues.Any() == false)
                {
                    return "選択値シートに入力がありません。(補正コードは選択値型or入力／選択値型)\n →" + ExcelFilePath.Value;
                }
            }
            else if (find.shuruicode == "50")
            {
                //表選択値
                if (CorrectionTableSelectionValues.Any() == false)
                {
                    return "表選択値シートに入力がありません。(補正コードは表選択値型)\n →" + ExcelFilePath.Value;
                }
            }
            // Kinds other than 10 to 50, and kinds whose sheet has content, end here with no
            // alert.
            return string.Empty;
        }
        private void ReadBaseInformationSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("基本情報");
                // The code sits in B1, beside the A1 label checked in IsValidFormat.
                Correction = new CorrectionStruct
                {
                    CorrectionCode = worksheet.Cell(1, 2).Value.ToString()
                };
            }
        }
        private void ReadRoundSettingSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("端数処理");
                CorrectionRoundSetting = new CorrectionRoundSettingStruct
                {
                    YenStop = new YenStopEntity
                    (
                        new IsYenStopElement(worksheet.Cell(3, 2).Value.ToString() == "有" ? true : false),
                        new YenStopLengthElement(ConvertStringToYenStopLengthType(worksheet.Cell(3, 3).Value.ToString())),
                        new YenStopMethodElement(ConvertStringToSignificantDigitsMethodType(worksheet.Cell(3, 4).Value.ToString()))
                    ),
                    SignificantDigits = new SignificantDigitsEntity
                    (
                        new IsSignificantDigitsElement(worksheet.Cell(3, 5).Value.ToString() == "有" ? true : false),
                        new SignificantDigitsLengthElement(ConvertStringToInt(worksheet.Cell(3, 6).Value.ToString())),
                        new SignificantDigitsMethodElement(ConvertStringToRoundMethodType(worksheet.Cell(3, 7).Value.ToString()))
                    ),
                    Round = new RoundEntity
                    (
                        new RoundLengthElement(ConvertStringToInt(worksheet.Cell(3, 8).Value.ToString())),
                        new RoundMethodElement(ConvertStringToRoundMethodType(worksheet.Cell(3, 9).Value.ToString()))
                    )
                };
            }
        }
        /// <summary>
        /// Blank and non-numeric text both give 0. For example, "3" gives 3, while "3.5" or "abc"
        /// gives 0. int.TryParse also accepts surrounding spaces.
        /// </summary>
        private int ConvertStringToInt(string value)
        {
            if (value == "")
            {
                return 0;
            }
            if (int.TryParse(value, out int result) == false)
            {
                return 0;
            }
            return result;
        }
        /// <summary>
        /// Matches the exact text only: "10円止め" gives TenYen, while any other text, including a
        /// blank one or one with spaces, gives None.
        /// </summary>
        private YenStopLengthType ConvertStringToYenStopLengthType(string value)
        {
            switch (value)
            {
                case "1円止め":
                    return YenStopLengthType.OneYen;
                case "10円止め":
                    return YenStopLengthType.TenYen;
                case "100円止め":
                    return YenStopLengthType.OneHandredYen;
                case "1000円止め":
                    return YenStopLengthType.OneThousandYen;
                case "10000円止め":
                    return YenStopLengthType.TenThousandYen;
                default:
                    return YenStopLengthType.None;
            }
        }
        /// <summary>
        /// Used for the yen stop method in column D. It maps the five method names to
        /// RoundMethodType and anything else to None.
        /// </summary>
        private RoundMethodType ConvertStringToSignificantDigitsMethodType(string value)
        {
            switch (value)
            {
                case "四捨五入":
                    return RoundMethodType.Round;
                case "五捨六入":
                    return RoundMethodType.Round56;
                case "切り捨て":
                    return RoundMethodType.Floor;
                case "切り上げ":
                    return RoundMethodType.Ceiling;
                case "銀行丸め":
                    return RoundMethodType.Banker;
                default:
                    return RoundMethodType.None;
            }
        }
        private RoundMethodType ConvertStringToRoundMethodType(string value)
        {
            switch (value)
            {
                case "四捨五入":
                    return RoundMethodType.Round;
                case "五捨六入":
                    return RoundMethodType.Round56;
                case "切り捨て":
                    return RoundMethodType.Floor;
                case "切り上げ":
                    return RoundMethodType.Ceiling;
                case "銀行丸め":
                    return RoundMethodType.Banker;
                default:
                    return RoundMethodType.None;
            }
        }
        private void ReadConstantValueSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("定数値");
                // GetAlertMessage treats an empty ConstantValue as missing when the code's kind is
                // 10.
                CorrectionConstantValue = new CorrectionConstantValueStruct
                {
                    ConstantValue = worksheet.Cell(1, 2).Value.ToString()
                };
            }
        }
        private void ReadInputValueSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("入力値");
                // Column B of rows 1 to 3 holds the values beside the three labels checked in
                // column A.
                CorrectionInputValue = new CorrectionInputValueStruct
                {
                    DefaultInputValue = worksheet.Cell(1, 2).Value.ToString(),
                    PlaceHolderValue = worksheet.Cell(2, 2).Value.ToString(),
                    InputCheckFormula = worksheet.Cell(3, 2).Value.ToString()
                };
            }
        }
        private void ReadSelectionValueSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("選択値");
                for (int r = 1; r <= worksheet.LastRowUsed().RowNumber(); r++)
                {
                    if (r == 1)
                    {
                        continue;                                //--項目名行は対象外(読み飛ばし)
                    }
                    // A row counts only if A or B has text after trimming, so a row with only an
                    // icon name in C is dropped. The stored values keep their original spacing.
                    if ((worksheet.Cell(r, 1).Value.ToString().Trim().Equals(string.Empty)) && 
                        (worksheet.Cell(r, 2).Value.ToString().Trim().Equals(string.Empty)))
                    {
                        continue;                               //--空白行は対象外(読み飛ばし)
                    }
                    CorrectionSelectionValues.Add(new CorrectionSelectionValueStruct
                    {
                        SelectionValue = worksheet.Cell(r, 1).Value.ToString(),
                        SelectionDisplayValue = worksheet.Cell(r, 2).Value.ToString(),
                        SelectionIconFileName = worksheet.Cell(r, 3).Value.ToString()
                    }
                    );
                }
            }
        }
        private void ReadTableSelectionValueSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("表選択値");
                // An empty sheet has no used row or column, and the loops below would dereference
                // null. The list stays empty, which GetAlertMessage reports for kind 50.
                if ((worksheet.LastRowUsed() == null) || (worksheet.LastColumnUsed() == null))
                {
                    //--表選択なしの場合は読み込まない(ここで終了)
                    return;                     
                }
                // Every cell of the rectangle from A1 to the last used row and column is added in
                // row-major order, blank cells included. A used range ending at D3 yields 12
                // entries.
                for (int r = 1; r <= worksheet.LastRowUsed().RowNumber(); r++)
                {
                    for (int c = 1; c <= worksheet.LastColumnUsed().ColumnNumber(); c++)
                    {
                        var cell = worksheet.Cell(r, c);
                        // The fill decides CellType. An Accent6 or Accent1 theme color with
                        // exactly this tint gives 1 or 2. Any other tint, theme color or non-theme
                        // color gives 3. The tint is compared with exact double equality.
                        var backgroundColor = cell.Style.Fill.BackgroundColor;
                        short cellType;
                        if ((backgroundColor.ColorType == XLColorType.Theme) &&
                            (backgroundColor.ThemeColor == XLThemeColor.Accent6) &&
                            (backgroundColor.ThemeTint == -0.249977111117893))
                        {
                            cellType = 1;
                        }
                        else if ((backgroundColor.ColorType == XLColorType.Theme) &&
                            (backgroundColor.ThemeColor == XLThemeColor.Accent1) &&
                            (backgroundColor.ThemeTint == -0.249977111117893))
                        {
                            cellType = 2;
                        }
                        else
                        {
                            cellType = 3;
                        }
                        CorrectionTableSelectionValues.Add(new CorrectionTableSelectionValueStruct
                        {
                            Cell = cell.Address.ToString(),
                            CellType = cellType,
                            CellValue = cell.Value.ToString()
                        }
                        );
                    }
                }
            }
        }
        private void ReadTableSelectionValueIconFileSettingSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("表選択値アイコン設定");
                for (int r = 1; r <= worksheet.LastRowUsed().RowNumber(); r++)
                {
                    if (r == 1)
                    {
                        continue;   //--項目名行は対象外(読み飛ばし)
                    }
                    // Rows blank in both A and B are skipped, just like the header row above.
                    if ((worksheet.Cell(r, 1).Value.ToString().Trim().Equals(string.Empty)) &&
                        (worksheet.Cell(r, 2).Value.ToString().Trim().Equals(string.Empty)))
                    {
                        continue;   //--空白行は対象外(読み飛ばし)
                    }
                    // Column A must equal an address text stored by ReadTableSelectionValueSheet;
                    // rows naming no scanned cell are skipped. The query is lazy, but Any, Count
                    // and First all run before the list is modified.
                    var findTableSelectionValues = CorrectionTableSelectionValues.Where(x => x.Cell == worksheet.Cell(r, 1).Value.ToString());
                    if ((findTableSelectionValues == null) ||
                        (findTableSelectionValues.Any() == false) ||
                        (findTableSelectionValues.Count() != 1))
                    {
                        continue;   //--元情報が見つからなければ読み飛ばし
                    }            

                    var findTableSelectionValue = findTableSelectionValues.First();
                    // The entry is a struct copy, so a new value carrying the icon name is built
                    // rather than editing the list entry in place.
                    var newCorrectionTableSelectionValueStruct = new CorrectionTableSelectionValueStruct()
                    {
                        Cell = findTableSelectionValue.Cell,
                        CellType = findTableSelectionValue.CellType,
                        CellValue = findTableSelectionValue.CellValue,
                        CellIconFileName= worksheet.Cell(r, 2).Value.ToString()
                    };
                    //--Cellで紐づけて同じ位置に差し替える
                    var index = CorrectionTableSelectionValues.IndexOf(findTableSelectionValue);
                    // IndexOf and Remove use field-wise struct equality. Each address occurs once,
                    // so they hit the matched entry, and inserting at the same index keeps the
                    // row-major order. If two rows name the same cell, the later row's icon wins.
                    CorrectionTableSelectionValues.Remove(findTableSelectionValue);
                    CorrectionTableSelectionValues.Insert(index, newCorrectionTableSelectionValueStruct);
                }
            }
        }
    }
}
