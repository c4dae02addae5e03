/*
 * Loads the site-closing correction master workbook, which must hold four sheets in the order
 * 現場閉所区分, 現場閉所補正, バージョン and Master. After the header layout is confirmed, one reader takes the
 * section code and display settings from column B of 現場閉所区分, and a second walks the 現場閉所補正 grid:
 * accomplish codes across row 1 from column H, one correction item per row from row 6, and a rate
 * in every cell where those meet. Items and rates are linked by a sequence number derived from the
 * row, and rates are linked to accomplish entries by their column's code. Problems are gathered in
 * DataErrors while reading continues, and the constructor throws if IsValidData then returns
 * false.
 */
using Privizo.MasterMaintenance.Excels.Bases;
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.Elements;

namespace Privizo.MasterMaintenance.Excels
{
    /// <summary>
    /// 現場閉所補正マスタExcelファイルクラス
    /// </summary>
    public class SiteClosingCorrectionExcel : BaseExcel
    {
        #region プロパティ

        /// <summary>
        /// 現場閉所補正
        /// </summary>
        public SiteClosingCorrectionStruct SiteClosingCorrection { get; private set; }

        /// <summary>
        /// 現場閉所補正達成種別
        /// </summary>
        public List<SiteClosingCorrectionAccomplishStruct> SiteClosingCorrectionAccomplishes { get; } = new List<SiteClosingCorrectionAccomplishStruct>();

        /// <summary>
        /// 現場閉所補正区分
        /// </summary>
        public List<SiteClosingCorrectionKindStruct> SiteClosingCorrectionKinds { get; } = new List<SiteClosingCorrectionKindStruct>();

        /// <summary>
        /// 現場閉所補正率
        /// </summary>
        public List<SiteClosingCorrectionRateStruct> SiteClosingCorrectionRates { get; } = new List<SiteClosingCorrectionRateStruct>();

        /// <summary>
        /// 現場閉所基礎単価補正
        /// </summary>
        public List<SiteClosingBasicUnitPriceCorrectionStruct> SiteClosingBasicUnitPriceCorrections { get; } = new List<SiteClosingBasicUnitPriceCorrectionStruct>();

        /// <summary>
        /// 現場閉所経費補正
        /// </summary>
        public List<SiteClosingExpenseCorrectionStruct> SiteClosingExpenseCorrections { get; } = new List<SiteClosingExpenseCorrectionStruct>();

        #endregion プロパティ

        #region コンストラクタ

        /// <summary>
        /// ファイルパスを指定して初期化
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="excelVersion">Excelバージョン</param>
        public SiteClosingCorrectionExcel(string filePath, SiteClosingCorrectionExcelVersion excelVersion)
            : base(new FilePathElement(filePath), excelVersion)
        {
            // The workbook is open only while checking and reading; results stay in
            // SiteClosingCorrection and the public lists.
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                //Excelの書式が正しいかどうか判定
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                //「現場閉所区分」シート情報取得
                ReadSiteClosingSectionSheet(workbook);

                //「現場閉所補正」シート情報取得
                ReadSiteClosingCorrectionSheet(workbook);

                //Excelのデータが正しいかどうか判定
                if (!IsValidData())
                {
                    // The data check runs only after both readers have filled their properties.
                    throw new Exception(GetDataErrorString());
                }
            }
        }

        /// <summary>
        /// Excelフォーマットチェック(バージョンチェック含む)
        /// </summary>
        /// <param name="workbook">ワークブック</param>
        /// <returns>Excelの書式が正しいかどうか判定</returns>
        private bool IsValidFormat(XLWorkbook workbook)
        {
            //シート数チェック:4シート期待
            if (!IsValidSheetCount(workbook, sheetExpected: 4))
            {
                // Returning here keeps the positional Worksheet(1..4) calls from running on a
                // workbook with a different sheet count.
                return false;
            }

            //1.現場閉所区分シートチェック
            {
                // Column A labels rows 1 to 5; the reader takes the matching values from column B
                // of the same rows.
                IXLWorksheet worksheet = workbook.Worksheet(1);
                SheetNameChecker(worksheet, "現場閉所区分");
                FormatChecker(worksheet.Cell("A1"), "現場閉所区分");
                FormatChecker(worksheet.Cell("A2"), "市場単価補正表示名称 64文字");
                FormatChecker(worksheet.Cell("A3"), "市場単価補正アイコンファイル名称 64文字");
                FormatChecker(worksheet.Cell("A4"), "土木工事標準単価補正表示名称 64文字");
                FormatChecker(worksheet.Cell("A5"), "土木工事標準単価補正アイコンファイル名称 64文字");
            }

            //2.現場閉所補正シートチェック
            {
                IXLWorksheet worksheet = workbook.Worksheet(2);
                SheetNameChecker(worksheet, "現場閉所補正");

                // The labels in G1 to G3 point right: from column H, each column's rows 1 to 3
                // hold its accomplish code, local name and default marker.
                FormatChecker(worksheet.Cell("G1"), "達成種別コード→");
                FormatChecker(worksheet.Cell("G2"), "地域準拠名称→");
                FormatChecker(worksheet.Cell("G3"), "デフォルト→");

                // Row 4 groups the columns: B starts the basic unit price part, G the expense
                // part, and H to J are rate columns; the reader itself takes rate columns from H
                // to the last used column.
                FormatChecker(worksheet.Cell("B4"), "基礎単価");
                FormatChecker(worksheet.Cell("G4"), "経費");
                FormatChecker(worksheet.Cell("H4"), "補正率");
                FormatChecker(worksheet.Cell("I4"), "補正率");
                FormatChecker(worksheet.Cell("J4"), "補正率");

                // Row 5 names columns A to G in the order the reader uses: item name, target basic
                // unit price type, display name, icon, target, rounding formula and formula
                // parameter.
                FormatChecker(worksheet.Cell("A5"), "補正対象項目名");
                FormatChecker(worksheet.Cell("B5"), "対象基礎単価タイプ");
                FormatChecker(worksheet.Cell("C5"), "補正表示名称");
                FormatChecker(worksheet.Cell("D5"), "補正アイコン");
                FormatChecker(worksheet.Cell("E5"), "補正対象");
                FormatChecker(worksheet.Cell("F5"), "単価端数計算式");
                FormatChecker(worksheet.Cell("G5"), "計算式パラメーター");
            }

            //3.バージョンシートチェック
            {
                IXLWorksheet worksheet = workbook.Worksheet(3);
                SheetNameChecker(worksheet, "バージョン");
                FormatChecker(worksheet.Cell("A1"), "名称");
                FormatChecker(worksheet.Cell("A2"), "バージョン");
            }

            //4.Masterシートチェック
            {
                IXLWorksheet worksheet = workbook.Worksheet(4);
                // Only the Master sheet's name is checked; none of its cells are read here.
                SheetNameChecker(worksheet, "Master");
            }

            //エラーなし
            if (!FormatErrors.Any())
            {
                // Success means FormatErrors is empty after all four sheet checks ran.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 現場閉所補正達成種別コードチェック
        /// </summary>
        /// <param name="accomplishCodes">検索する達成種別コード</param>
        /// <returns>エラーメッセージ</returns>
        public string GetAlertMessage(IEnumerable<string> accomplishCodes)
        {
            // An empty result means every accomplish code from row 1 of the correction sheet was
            // found in accomplishCodes.
            string message = string.Empty;

            foreach (var accomplish in SiteClosingCorrectionAccomplishes)
            {
                // SingleOrDefault throws InvalidOperationException when more than one element
                // matches, so accomplishCodes must not repeat a code that appears in the sheet. A
                // null result means no match. accomplishCodes is enumerated once per accomplish
                // entry.
                var codeMatch = accomplishCodes.SingleOrDefault(x => x == accomplish.AccomplishCode);
                if (codeMatch == null)
                {
                    // One line per missing code, each ending in a newline; two unknown column
                    // codes give a two-line message.
                    message += "入力された達成種別コードが現場閉所補正達成種別コードマスタに登録されていません。 →" +
                        accomplish.AccomplishCode + "\n";
                }
            }
            return message;
        }

        /// <summary>
        /// 「現場閉所区分」シート情報取得
        /// </summary>
        /// <param name="workbook">ワークブック</param>
        private void ReadSiteClosingSectionSheet(XLWorkbook workbook)
        {
            {
                IXLWorksheet worksheet = workbook.Worksheet("現場閉所区分");
                short CorrectionKindSequence()
                {
                    // B1 holds the section; only the exact texts 通常 and 交替制 are accepted, giving 0
                    // and 1, and anything else yields -1.
                    var section = worksheet.Cell(1, 2).Value.ToString();
                    switch (section)
                    {
                        case "通常":
                            return 0;
                        case "交替制":
                            return 1;
                        default:
                            return -1;
                    }
                }

                var siteClosingSection = CorrectionKindSequence();
                if (siteClosingSection == -1)
                {
                    DataErrors.Add("現場閉所区分の設定値が不正です。 シート：現場閉所区分, セル：B1");
                    // Returning here leaves SiteClosingCorrection at its default value and skips
                    // B2 to B5; the constructor still goes on to read the correction sheet.
                    return;
                }

                // B2 to B5 hold the two display names and two icon file names whose labels were
                // checked in A2 to A5.
                var siteClosingCorrection = new SiteClosingCorrectionStruct
                {
                    SiteClosingSection = siteClosingSection,
                    MarketUnitPriceCorrectionDisplayName = worksheet.Cell(2, 2).Value.ToString(),
                    MarketUnitPriceCorrectionIconFileName = worksheet.Cell(3, 2).Value.ToString(),
                    StandardUnitPriceCorrectionDisplayName = worksheet.Cell(4, 2).Value.ToString(),
                    StandardUnitPriceCorrectionIconFileName = worksheet.Cell(5, 2).Value.ToString()
                };
                SiteClosingCorrection = siteClosingCorrection;
            }
        }

        /// <summary>
        /// 「現場閉所補正」シート情報取得
        /// </summary>
        /// <param name="workbook">ワークブック</param>
        private void ReadSiteClosingCorrectionSheet(XLWorkbook workbook)
        {
            // Holds the raw formula-parameter texts of the expense rows seen so far, for the
            // duplicate check.
            var formulaParameters = new List<string>();

            //対象のシート
            IXLWorksheet worksheet = workbook.Worksheet("現場閉所補正");
            {
                // Both limits come from the whole sheet, so any value below or to the right of the
                // grid extends the loops.
                var lastRowNumber = worksheet.LastRowUsed().RowNumber();
                var lastColNumber = worksheet.LastColumnUsed().ColumnNumber();

                //補正対象項目行のチェック
                if (lastRowNumber < 6)
                {
                    // Row 6 is the first item row. Without one, this error is recorded and the
                    // item and rate loops do nothing.
                    DataErrors.Add("補正対象項目、補正率が入力されていません。");
                }
                if (lastColNumber < 8)
                {
                    // Column H (8) is the first rate column; without it no accomplish entries or
                    // rates are produced.
                    DataErrors.Add("各達成基準名称、補正率が入力されていません。");
                }

                //現場閉所補正達成種別データの取得
                for (var colNumber = 8; colNumber <= lastColNumber; colNumber++)
                {
                    //列の達成種別コード
                    string accomplishCode = worksheet.Cell(1, colNumber).Value.ToString();

                    // One entry per rate column, in column order; its code also tags every rate
                    // read from that column further down.
                    SiteClosingCorrectionAccomplishes.Add(new SiteClosingCorrectionAccomplishStruct
                    {
                        AccomplishCode = accomplishCode,
                        LocalAccomplishName = worksheet.Cell(2, colNumber).Value.ToString(),

                        //"〇"であればtrue,それ以外であればfalse
                        DefaultSetting = worksheet.Cell(3, colNumber).Value.ToString() == "〇"
                    });
                }

                // エラーチェック：デフォルト列の設定チェック
                if (!SiteClosingCorrectionAccomplishes.Any(x => x.DefaultSetting))
                {
                    // Exactly one column may be marked 〇 in row 3: none triggers this error and
                    // more than one triggers the next. With no rate columns at all, this one also
                    // fires.
                    DataErrors.Add("デフォルト列が設定されていません。 シート：現場閉所補正");
                }

                // エラーチェック：デフォルト列の複数設定チェック
                if (SiteClosingCorrectionAccomplishes.Count(x => x.DefaultSetting) > 1)
                {
                    DataErrors.Add("デフォルト列が複数設定されています。 シート：現場閉所補正");
                }

                //現場閉所補正区分データの取得
                for (var rowNumber = 6; rowNumber <= lastRowNumber; rowNumber++)
                {
                    //基礎単価基本情報の順序
                    short kindSequence = GetCorrectionKindSequence(rowNumber);

                    //基礎単価基本情報の項目名
                    var correctionKindName = worksheet.Cell(rowNumber, 1).Value.ToString();

                    //補正区分のための変数は、後の補正率の算出にも使用
                    SiteClosingCorrectionKinds.Add(new SiteClosingCorrectionKindStruct()
                    {
                        CorrectionKindSequence = kindSequence,
                        CorrectionKindName = correctionKindName
                    });

                    //行の種別
                    var rowKind = GetRowKind(rowNumber);

                    //行の種別が"1"の場合
                    if (rowKind == 1)
                    {
                        //現場閉所補正基礎単価のための変数
                        int correctionTarget = 0;
                        // Column E selects what the correction applies to: 単価 gives 0, 数量 1 and 金額
                        // 2. Any other text becomes -1 and is reported below, while the row is
                        // still stored.
                        var correctionTargetDisplayName = worksheet.Cell(rowNumber, 5).Value.ToString();
                        switch (correctionTargetDisplayName)
                        {
                            case "単価":
                                correctionTarget = 0;
                                break;
                            case "数量":
                                correctionTarget = 1;
                                break;
                            case "金額":
                                correctionTarget = 2;
                                break;
                            default:
                                correctionTarget = -1;
                                break;
                        }

                        if (correctionTarget == -1)
                        {
                            DataErrors.Add($"補正対象の設定値が不正です。 シート：{"現場閉所補正"}, 行：{rowNumber}");
                        }

                        var targetBasicUnitPriceTypeDisplayName = worksheet.Cell(rowNumber, 2).Value.ToString();
                        if (string.IsNullOrEmpty(targetBasicUnitPriceTypeDisplayName))
                        {
                            DataErrors.Add($"対象基礎単価タイプを指定してください。 [現場閉所補正]シート, {rowNumber}行目");
                        }

                        // CorrectionKindSequence ties this record to the kind added for the same
                        // row; the type name from column B is handed to
                        // ParseBasicUnitPriceTypeShort.
                        SiteClosingBasicUnitPriceCorrections.Add(new SiteClosingBasicUnitPriceCorrectionStruct()
                        {
                            CorrectionKindSequence = kindSequence,
                            TargetBasicUnitPriceType = ParseBasicUnitPriceTypeShort(targetBasicUnitPriceTypeDisplayName),
                            CorrectionDisplayName = worksheet.Cell(rowNumber, 3).Value.ToString(),
                            CorrectionIconFileName = worksheet.Cell(rowNumber, 4).Value.ToString(),
                            CorrectionTarget = correctionTarget,
                            UnitPriceRoundFormula = worksheet.Cell(rowNumber, 6).Value.ToString()
                        });
                    }
                    //行の種別が"2"の場合
                    else if (rowKind == 2)
                    {
                        // Column G must hold a whole number from 1 to 9999; texts such as 0, 10000
                        // or 1.5 are reported.
                        var formulaParameter = worksheet.Cell(rowNumber, 7).Value.ToString();
                        if (!int.TryParse(formulaParameter, out int parameter) || parameter < 1 || parameter > 9999)
                        {
                            DataErrors.Add($"計算式パラメーターの値が有効ではありません。 シート：{"現場閉所補正"}, 行：{rowNumber}");
                        }

                        // Duplicates are found by comparing the raw cell text with earlier expense
                        // rows, so two rows both holding 5 are reported. The value is added even
                        // when invalid, so a repeated invalid value is reported as a duplicate
                        // too.
                        if (formulaParameters.Contains(formulaParameter))
                        {
                            DataErrors.Add("計算式パラメーターの値が重複しています。 シート：現場閉所補正, 値：" + formulaParameter);
                        }
                        formulaParameters.Add(formulaParameter);

                        // The parameter is stored as text whether or not it passed the range
                        // check.
                        SiteClosingExpenseCorrections.Add(new SiteClosingExpenseCorrectionStruct()
                        {
                            CorrectionKindSequence = kindSequence,
                            FormulaParameter = formulaParameter
                        });
                    }
                    else
                    {
                        // A row of kind 0 gets no basic unit price or expense record, but it is
                        // already in SiteClosingCorrectionKinds and still receives rates in the
                        // next loop; GetRowKind recorded why.
                        continue;
                    }
                }

                //現場閉所補正率データの取得
                for (var colNumber = 8; colNumber <= lastColNumber; colNumber++)
                {
                    //ヘッダ部に現場閉所適応条件を設定
                    var accomplishCode = worksheet.Cell(1, colNumber).Value.ToString();

                    //現場閉所補正サブテーブルと紐づける情報を生成
                    for (var rowNumber = 6; rowNumber <= lastRowNumber; rowNumber++)
                    {
                        //その要素の補正キーを生成
                        short correctionKindSequence = GetCorrectionKindSequence(rowNumber);

                        //対象セル
                        var correctionRateString = worksheet.Cell(rowNumber, colNumber).Value.ToString();

                        //数値かどうかのチェック
                        if (!decimal.TryParse(correctionRateString, out decimal correctionRate))
                        {
                            // After a failed parse, decimal.TryParse leaves correctionRate at 0,
                            // and the rate is still added below with that value.
                            DataErrors.Add($"補正率の入力値が不正です。 シート：{"現場閉所補正"}, 行：{rowNumber}, 列：{colNumber}, 入力値：{correctionRateString}");
                        }

                        // One rate per column and item row. With columns H to J and rows 6 to 9
                        // the list gets 3 × 4 = 12 entries, ordered column by column.
                        // AccomplishCode matches that column's accomplish entry and
                        // CorrectionKindSequence that row's kind.
                        SiteClosingCorrectionRates.Add(new SiteClosingCorrectionRateStruct()
                        {
                            AccomplishCode = accomplishCode,
                            CorrectionKindSequence = correctionKindSequence,
                            CorrectionRate = correctionRate
                        });
                    }
                }
            }

            //該当する現場閉所補正区分を取得
            short GetCorrectionKindSequence(int rowNumber)
            {
                // Row 6 gives 1, row 7 gives 2, and so on. Kinds, sub-records and rates all use
                // this, so one row always maps to one number.
                return (short)(rowNumber - 6 + 1);
            }

            //行の種別を判別
            int GetRowKind(int rowNumber)
            {
                // Text in column B marks a basic unit price row and text in column G an expense
                // row; exactly one of the two must be present.
                var hasBasicUnitPriceInfo = !string.IsNullOrEmpty(worksheet.Cell(rowNumber, 2).Value.ToString());
                var hasExpenseInfo = !string.IsNullOrEmpty(worksheet.Cell(rowNumber, 7).Value.ToString());

                if (hasBasicUnitPriceInfo)
                {
                    if (hasExpenseInfo)
                    {
                        // Both columns filled: the error is recorded and kind 0 is returned, which
                        // the caller skips.
                        DataErrors.Add($"基礎単価項目と経費項目の両方が入力されています。 シート：{"現場閉所補正"}, 行：{rowNumber}");
                        return 0;
                    }
                    return 1;
                }
                else
                {
                    if (hasExpenseInfo)
                    {
                        return 2;
                    }
                }
                // Reached only when both B and G are empty.
                DataErrors.Add($"基礎単価項目、経費項目いずれかの入力値が不足しています。 シート：{"現場閉所補正"}, 行：{rowNumber}");
                return 0;
            }
        }

        #endregion コンストラクタ

        #region 構造体

        /// <summary>
        /// 現場閉所基礎単価補正
        /// </summary>
        public struct SiteClosingBasicUnitPriceCorrectionStruct
        {
            public short CorrectionKindSequence;
            public short TargetBasicUnitPriceType;
            public string CorrectionDisplayName;
            public string CorrectionIconFileName;
            /// <summary>
            /// 0 for 単価, 1 for 数量, 2 for 金額, or -1 when column E held anything else.
            /// </summary>
            public int CorrectionTarget;
            public string UnitPriceRoundFormula;
        }

        /// <summary>
        /// 現場閉所補正達成種別
        /// </summary>
        public struct SiteClosingCorrectionAccomplishStruct
        {
            public string AccomplishCode;
            public string LocalAccomplishName;
            /// <summary>
            /// True only for the column whose row-3 cell is exactly 〇.
            /// </summary>
            public bool DefaultSetting;
        }

        /// <summary>
        /// 現場閉所補正区分
        /// </summary>
        public struct SiteClosingCorrectionKindStruct
        {
            /// <summary>
            /// One-based and derived from the item's row: row 6 is 1.
            /// </summary>
            public short CorrectionKindSequence;
            public string CorrectionKindName;
        }

        /// <summary>
        /// 現場閉所補正率
        /// </summary>
        public struct SiteClosingCorrectionRateStruct
        {
            public string AccomplishCode;
            public short CorrectionKindSequence;
            /// <summary>
            /// 0 when the cell did not parse as a decimal.
            /// </summary>
            public decimal CorrectionRate;
        }

        /// <summary>
        /// 現場閉所補正
        /// </summary>
        public struct SiteClosingCorrectionStruct
        {
            /// <summary>
            /// 0 for 通常, 1 for 交替制; left at the default when B1 was not accepted.
            /// </summary>
            public short SiteClosingSection;
            public string MarketUnitPriceCorrectionDisplayName;
            public string MarketUnitPriceCorrectionIconFileName;
            public string StandardUnitPriceCorrectionDisplayName;
            public string StandardUnitPriceCorrectionIconFileName;
        }

        /// <summary>
        /// 現場閉所経費補正
        /// </summary>
        public struct SiteClosingExpenseCorrectionStruct
        {
            public short CorrectionKindSequence;
            /// <summary>
            /// Raw text of column G, kept as a string.
            /// </summary>
            public string FormulaParameter;
        }

        #endregion 構造体
    }
}
