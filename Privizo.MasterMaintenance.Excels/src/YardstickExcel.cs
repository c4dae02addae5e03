/*
 * Loads one work-rate entry from a fixed 14-sheet workbook, using ClosedXML, into public structs
 * and lists. The constructor opens the file and runs IsValidFormat, which checks the sheet count,
 * each sheet's name by position and the header text of fixed cells; if any of these fail, it
 * throws with the format error text. It then calls one reader per sheet in a fixed sequence. Each
 * reader finds its sheet by name, skips header row 1, turns cell text into codes, flags and
 * formula strings, and fills its property. Rows that cannot be used go into DataErrors, and once
 * every reader has run the constructor throws if IsValidData reports a problem.
 */
#region Using...

using ClosedXML.Excel;
using Privizo.Common.Converter;
using Privizo.Common.Format;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

#endregion

namespace Privizo.MasterMaintenance.Excels
{
    /// <summary>
    /// 
    /// 目安EXCEL
    /// 
    /// </summary>
    public class YardstickExcel : BaseExcel
    {
        #region ■プロパティ

        // 歩掛基本情報
        public YardstickStruct Yardstick { get; set; } = new YardstickStruct();

        // 歩掛備考
        public List<YardstickRemarksStruct> YardstickRemarks { get; set; } = new List<YardstickRemarksStruct>();

        // 歩掛条件
        public List<YardstickConditionStruct> YardstickConditions { get; set; } = new List<YardstickConditionStruct>();

        // 歩掛条件非表示条件
        public List<YardstickConditionDisableConditionStruct> YardstickConditionDisableConditions { get; set; } = new List<YardstickConditionDisableConditionStruct>();

        // 歩掛条件継承条件
        public List<YardstickConditionInheritedConditionStruct> YardstickConditionInheritedConditions { get; set; } = new List<YardstickConditionInheritedConditionStruct>();

        // 歩掛条件材料選択
        public List<YardstickCondtionMaterialSelectionStruct> YardstickConditionMaterialSelections { get; set; } = new List<YardstickCondtionMaterialSelectionStruct>();

        // 歩掛補正条件
        public List<YardstickCorrectionConditionStruct> YardstickCorrectionConditions { get; set; } = new List<YardstickCorrectionConditionStruct>();

        // 歩掛単価表基本情報
        public YardstickUnitPriceTableStruct YardstickUnitPriceTable { get; set; } = new YardstickUnitPriceTableStruct();

        // 歩掛単価表
        public List<YardstickUnitPriceTableConstitutionStruct> YardstickUnitPriceTableConstitutions { get; set; } = new List<YardstickUnitPriceTableConstitutionStruct>();

        // 歩掛単価表備考
        public List<YardstickUnitPriceTableRemarksStruct> YardstickUnitPriceTableRemarks { get; set; } = new List<YardstickUnitPriceTableRemarksStruct>();

        // 歩掛支給品選択
        /// <summary>目安EXCELの支給品費</summary>
        public List<YardstickSuppliedGoodsSelectionStruct> YardstickSuppliedGoodsSelections { get; private set; } = new List<YardstickSuppliedGoodsSelectionStruct>();

        // 歩掛条件代入
        /// <summary>目安EXCELの条件代入</summary>
        public List<YardstickConditionDeploymentStruct> YardstickConditionDeployments { get; private set; } = new List<YardstickConditionDeploymentStruct>();

        #endregion

        #region ■構造体

        #region 歩掛

        /// <summary>
        /// Holds the single record read from the 基本情報 sheet. Every field comes from column B, rows
        /// 1 to 12. PriceTableType is reduced to 0, 1 or 2, and both dates go through
        /// DateTime.Parse.
        /// </summary>
        public struct YardstickStruct
        {
            /// <summary>歩掛コード（内部用）</summary>
            public string YardstickCode;
            /// <summary>歩掛コード（表示用）</summary>
            public string YardstickDisplayCode;
            /// <summary>歩掛名称</summary>
            public string YardstickName;
            /// <summary>歩掛名称カナ</summary>
            public string YardstickNameKana;
            /// <summary>歩掛名称別名</summary>
            public string YardstickNameAlias;
            /// <summary> 代価表タイプ</summary>
            public short PriceTableType;
            /// <summary> 単位計算式</summary>
            public string UnitFormula;
            /// <summary> 資料 </summary>
            public string Document;
            /// <summary> 更新日 </summary>
            public DateTime UpdateDate;
            /// <summary> 基準書年度月 </summary>
            public DateTime StatementYearMonth;
            /// <summary>単価端数計算式</summary>
            public string UnitPriceRoundFormula;
            /// <summary>備考</summary>
            public string Remarks;
        }

        #endregion

        #region 歩掛備考

        /// <summary>
        /// One display line built from a 備考 row. It is the column A text, a period and a space,
        /// then the column B text with RemoveLineFeedCode applied. When column A is empty, it is
        /// only the column B text.
        /// </summary>
        public struct YardstickRemarksStruct
        {
            /// <summary>備考</summary>
            public string Remarks;
        }

        #endregion

        #region 歩掛条件

        /// <summary>
        /// One row of the 条件 sheet, columns A to P. Every data row up to the last used row becomes
        /// an instance, blank rows included. InputType is a two-character code, and
        /// RecommendFormula is "1" when the cell held ○.
        /// </summary>
        public struct YardstickConditionStruct
        {
            /// <summary> 条件コード</summary>
            public string ConditionCode;
            /// <summary> 条件表示用コード</summary>
            public string ConditionItemDisplayCode;
            /// <summary> 条件項目コード</summary>
            public string ConditionItemCode;
            /// <summary> ノード</summary>
            public long Node;
            /// <summary> 親ノード</summary>
            public long ParentNode;
            /// <summary> 条件</summary>
            public string ConditionTitle;
            /// <summary> 条件（別名）</summary>
            public string ConditionTitleAlias;
            /// <summary> 入力タイプ</summary>
            public string InputType;
            /// <summary> 選択値</summary>
            public string SelectionValue;
            /// <summary> 条件変換データ</summary>
            public string ConditionConvertData;
            /// <summary> デフォルト入力値 計算式</summary>
            public string DefaultInputValueFormula;
            /// <summary> プレースホルダ値 計算式</summary>
            public string PlaceHolderValueFormula;
            /// <summary> 入力チェック 計算式</summary>
            public string InputCheckFormula;
            /// <summary> おすすめ 計算式</summary>
            public string RecommendFormula;
            /// <summary>PDF取込してない場合のみ非表示</summary>
            public bool CanNotPDFMatching;
            /// <summary> 注記</summary>
            public string Annotation;
        }

        #endregion

        #region 歩掛条件非表示条件

        /// <summary>
        /// One 非表示条件 row. Only the formula goes through RemoveLineFeedCode; both codes are kept as
        /// the raw cell text.
        /// </summary>
        public struct YardstickConditionDisableConditionStruct
        {
            /// <summary> 非表示条件 計算式</summary>
            public string DisableConditionFormula;
            /// <summary> 条件_コード</summary>
            public string DisableConditionCode;
            /// <summary> 条件項目_コード</summary>
            public string DisableConditionItemCode;
        }

        #endregion

        #region 歩掛条件継承条件

        /// <summary>
        /// One 継承条件 row linking a source condition to a condition in another table.
        /// InheritedPriceTableType is stored as "1", "2" or "3", or as "0" for any other text,
        /// including an empty cell.
        /// </summary>
        public struct YardstickConditionInheritedConditionStruct
        {
            /// <summary> 継承元条件_モジュールパーツ書式機械コード</summary>
            public string ConditionCode;
            /// <summary> 継承元条件項目_モジュールパーツ書式機械コード</summary>
            public string ConditionItemCode;
            /// <summary> 継承先_タイプ</summary>
            public string InheritedPriceTableType;
            /// <summary> 継承先_代価表コード</summary>
            public string InheritedPriceTableCode;
            /// <summary> 継承先_条件コード</summary>
            public string InheritedConditionCode;
            /// <summary> 継承先_条件項目コード</summary>
            public string InheritedConditionItemCode;
        }

        #endregion

        #region 歩掛条件材料選択

        /// <summary>
        /// One 材料選択 row tying a condition item to a basic unit price code. RecommendFormula becomes
        /// "1" when the cell held ○; otherwise it holds the cell text after RemoveLineFeedCode.
        /// </summary>
        public struct YardstickCondtionMaterialSelectionStruct
        {
            /// <summary>条件コード</summary>
            public string ConditionCode;
            /// <summary>条件項目コード</summary>
            public string ConditionItemCode;
            /// <summary>基礎単価コード</summary>
            public string BasicUnitPriceCode;
            /// <summary>おすすめ計算式</summary>
            public string RecommendFormula;
            /// <summary>備考</summary>
            public string Remarks;
        }

        #endregion

        #region 歩掛補正条件

        /// <summary>
        /// One 補正条件 row. CorrectionTargetConstitutionSequence is 0 when column A was empty. A row
        /// whose column A is not a short is never stored; it produces a data error instead.
        /// </summary>
        public struct YardstickCorrectionConditionStruct
        {
            /// <summary>対象単価表番号</summary>
            public short CorrectionTargetConstitutionSequence;
            /// <summary> 対象基礎単価コード 計算式</summary>
            public string CorrectionTargetBasicUnitPriceCodeFormula;
            /// <summary> 補正対象補正コード 計算式</summary>
            public string CorrectionCodeFormula;
            /// <summary> 補正対象補正値 計算式</summary>
            public string CorrectionValueFormula;
        }

        #endregion

        #region 歩掛単価表基本情報

        /// <summary>
        /// The single record from column B, rows 1 to 3, of the 単価表基本情報 sheet, stored as raw cell
        /// text.
        /// </summary>
        public struct YardstickUnitPriceTableStruct
        {
            /// <summary> 単価表名称</summary>
            public string UnitPriceTableName;
            /// <summary> 算定数量 計算式</summary>
            public string QuantitySurveyFormula;
            /// <summary> 施工単位</summary>
            public string Unit;
        }

        #endregion

        #region 歩掛単価表

        /// <summary>
        /// One row of the 単価表 sheet. Stored rows carry ConstitutionSequence 1, 2, 3… in sheet
        /// order, because the reader stops at the first row that breaks that run. The nested
        /// structs group columns M to AC in blocks of three or five, and the aggregate flags come
        /// from columns AE to AJ.
        /// </summary>
        public struct YardstickUnitPriceTableConstitutionStruct
        {
            /// <summary> No</summary>
            public short ConstitutionSequence;
            /// <summary> 名称</summary>
            public string ConstitutionName;
            /// <summary> 規格</summary>
            public string ConstitutionStandardName;
            /// <summary> 単位</summary>
            public string Unit;
            /// <summary> 数量</summary>
            public string Quantity;
            /// <summary> 摘要</summary>
            public string Summary;
            /// <summary> 参照タイプ</summary>
            public string ReferenceType;
            /// <summary> 参照コード 計算式</summary>
            public string ReferenceCodeFormula;
            /// <summary> 名称 計算式</summary>
            public string ConstitutionNameFormula;
            /// <summary> 規格 計算式</summary>
            public string ConstitutionStandardNameFormula;
            /// <summary> 単位 計算式</summary>
            public string UnitFormula;
            /// <summary> 非表示 計算式</summary>
            public string HiddenFormula;
            /// <summary> 数量</summary>
            public YardstickUnitPriceTableConstitutionQuantityStruct YardstickUnitPriceTableConstitutionQuantity;
            /// <summary> 単価</summary>
            public YardstickUnitPriceTableConstitutionUnitPriceStruct YardstickUnitPriceTableConstitutionUnitPrice;
            /// <summary> 金額</summary>
            public YardstickUnitPriceTableConstitutionPriceStruct YardstickUnitPriceTableConstitutionPrice;
            /// <summary> 率</summary>
            public YardstickUnitPriceTableConstitutionRateStruct YardstickUnitPriceTableConstitutionRate;
            /// <summary> 無償貸付機械等損料額</summary>
            public YardstickFreeLoanMachinePriceStruct YardstickFreeLoanMachinePrice;
            /// <summary> 集計1～6</summary>
            public YardstickUnitPriceTableConstitutionAggregateStruct YardstickUnitPriceTableConstitutionAggregate;
        }

        /// <summary>
        /// Columns M to O of a 単価表 row. InputType is the ParsePriceTableInputType result for column
        /// M, and both formulas go through RemoveLineFeedCode.
        /// </summary>
        public struct YardstickUnitPriceTableConstitutionQuantityStruct
        {
            /// <summary> 入力タイプ</summary>
            public string InputType;
            /// <summary> 計算式</summary>
            public string Formula;
            /// <summary> 端数処理 計算式</summary>
            public string RoundFormula;
        }

        /// <summary>
        /// Columns P to R of a 単価表 row, filled the same way as the quantity block.
        /// </summary>
        public struct YardstickUnitPriceTableConstitutionUnitPriceStruct
        {
            /// <summary> 入力タイプ</summary>
            public string InputType;
            /// <summary> 計算式</summary>
            public string Formula;
            /// <summary> 端数処理 計算式</summary>
            public string RoundFormula;
        }

        /// <summary>
        /// Columns S to U of a 単価表 row, filled the same way as the quantity block.
        /// </summary>
        public struct YardstickUnitPriceTableConstitutionPriceStruct
        {
            /// <summary> 入力タイプ</summary>
            public string InputType;
            /// <summary> 計算式</summary>
            public string Formula;
            /// <summary> 端数処理 計算式</summary>
            public string RoundFormula;
        }

        /// <summary>
        /// Columns V to X of a 単価表 row, filled the same way as the quantity block.
        /// </summary>
        public struct YardstickUnitPriceTableConstitutionRateStruct
        {
            /// <summary> 入力タイプ</summary>
            public string InputType;
            /// <summary> 計算式</summary>
            public string Formula;
            /// <summary> 端数処理 計算式</summary>
            public string RoundFormula;
        }

        /// <summary>
        /// Columns Y to AC of a 単価表 row. Unlike the other blocks, it also carries an aggregate code
        /// and a selection formula, and both of these go through RemoveLineFeedCode as well.
        /// </summary>
        public struct YardstickFreeLoanMachinePriceStruct
        {
            /// <summary> 経費区分集計コード</summary>
            public string ExpenseKindAggregateCode;
            /// <summary> 選択状態 計算式</summary>
            public string SelectionFormula;
            /// <summary> 入力タイプ</summary>
            public string InputType;
            /// <summary> 計算式</summary>
            public string Formula;
            /// <summary> 端数処理 計算式</summary>
            public string RoundFormula;
        }

        /// <summary>
        /// Six flags from columns AE to AJ. Each is true only when its cell text is exactly ○.
        /// </summary>
        public struct YardstickUnitPriceTableConstitutionAggregateStruct
        {
            /// <summary> 集計1選択状態</summary>
            public bool Aggregate1;
            /// <summary> 集計2選択状態</summary>
            public bool Aggregate2;
            /// <summary> 集計3選択状態</summary>
            public bool Aggregate3;
            /// <summary> 集計4選択状態</summary>
            public bool Aggregate4;
            /// <summary> 集計5選択状態</summary>
            public bool Aggregate5;
            /// <summary> 集計6選択状態</summary>
            public bool Aggregate6;

        }

        #endregion

        #region 歩掛単価表備考

        /// <summary>
        /// One 単価表備考 line, built the same way as a YardstickRemarksStruct line.
        /// </summary>
        public struct YardstickUnitPriceTableRemarksStruct
        {
            /// <summary>備考</summary>
            public string Remarks;
        }

        #endregion

        #region 目安EXCELの支給品費

        /// <summary>
        /// One 支給品費 row. The reader has no blank-row test, so every row from 2 to the last used row
        /// becomes an instance.
        /// </summary>
        public struct YardstickSuppliedGoodsSelectionStruct
        {
            /// <summary>単価表番号</summary>
            public short ConstitutionSequence;
            /// <summary>支給品費 経費区分集計コード</summary>
            public string ExpenseKindAggregateCode;
            /// <summary>支給品費 選択状態 計算式</summary>
            public string SelectionFormula;
        }

        #endregion

        #region 目安EXCELの条件代入

        /// <summary>
        /// One 子代価表条件 row. Quantity and UnitPrice are decimals converted from columns J and K.
        /// TargetPriceTableType is "1", "2", "3" or empty. An empty type or an empty key code is
        /// reported as a data error, but the row is still stored.
        /// </summary>
        public struct YardstickConditionDeploymentStruct
        {
            /// <summary>子代価表_代価表コード</summary>
            public string TargetPriceTableCode;
            /// <summary>子代価表_タイプ</summary>
            public string TargetPriceTableType;
            /// <summary>子代価表_条件コード</summary>
            public string TargetConditionCode;
            /// <summary>子代価表_条件項目コード</summary>
            public string TargetConditionItemCode;
            /// <summary>入力値</summary>
            public string TextInputValue;
            /// <summary>基礎単価_コード</summary>
            public string BasicUnitPriceCode;
            /// <summary>基礎単価_名称</summary>
            public string Name;
            /// <summary>基礎単価_規格</summary>
            public string StandardName;
            /// <summary>基礎単価_単位</summary>
            public string Unit;
            /// <summary>基礎単価_数量</summary>
            public decimal Quantity;
            /// <summary>基礎単価_単価</summary>
            public decimal UnitPrice;
        }

        #endregion

        #endregion

        #region ■コンストラクタ

        /// <summary>
        /// Reads the whole workbook in one pass. The workbook is disposed when the using block
        /// ends, so every value must be copied into the properties before the constructor returns.
        /// The order matters: the format check runs before any reader, so readers can address cells
        /// by fixed row and column, and the data check runs only after every reader has had its
        /// chance to add errors. Exceptions raised inside a reader, such as a date DateTime.Parse
        /// rejects, leave the constructor directly.
        /// </summary>
        public YardstickExcel(String filePath, YardstickExcelVersion excelVersion) : base(new FilePathElement(filePath), excelVersion)
        {

            // Excel読込
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                // Stops before any data is read when the sheet count, sheet names or header cells
                // differ from the expected layout. The message text comes from
                // GetFormatErrorString.
                if (!this.IsValidFormat(workbook))
                {
                    // Format failures and data failures both throw a plain Exception, so a caller
                    // can tell them apart only by the message text.
                    throw new Exception(GetFormatErrorString());
                }

                // 基本情報の取得
                ReadBaseInformationSheet(workbook);

                // 備考の取得
                ReadRemarksSheet(workbook);

                // 条件の取得
                ReadConditionSheet(workbook);

                // 非表示条件の取得
                ReadConditionDisableConditionSheet(workbook);

                // 継承条件の取得
                ReadInheritedConditionSheet(workbook);

                // 材料選択の取得
                ReadMaterialSelectionSheet(workbook);

                // 補正条件の取得
                ReadCorrectionConditionSheet(workbook);

                // 単価表基本情報の取得
                ReadUnitPriceTableBaseInformationSheet(workbook);

                // 単価表の取得
                ReadUnitPriceTableSheet(workbook);

                // 単価表備考の取得
                ReadUnitPriceTableRemarksSheet(workbook);

                // 支給品費の取得
                ReadSuppliedGoodsSelectionSheet(workbook);

                // 条件代入の取得
                ReadConditionDeploymentSheet(workbook);

                // IsValidData is consulted once, after all twelve readers have run. A bad 補正条件 row
                // and a gap in the 単価表 numbers are therefore both already in DataErrors when this
                // check is made.
                if (!IsValidData())
                {
                    // Thrown inside the using block, so the workbook is still disposed as the
                    // exception leaves the constructor.
                    throw new Exception(GetDataErrorString());
                }

            }



        }

        #endregion

        #region ■メソッド（private）

        #region フォーマットチェック

        /// <summary>
        /// Compares the workbook against the expected layout: the sheet count, each sheet's name by
        /// position, and the header text of fixed cells. The checker calls return nothing here. The
        /// result depends only on whether FormatErrors is empty afterwards, so every remaining
        /// checker still runs after the first mismatch.
        /// </summary>
        private bool IsValidFormat(XLWorkbook workbook)
        {

            // The sheet count is the only check that returns early. Every positional Worksheet(n)
            // lookup below assumes all 14 sheets exist.
            if (!IsValidSheetCount(workbook, 14)) { return false; }

            // This check addresses sheets by position, while the readers later look them up by
            // name. This step is what pairs each expected name with its place in the workbook.
            {
                var sheet = workbook.Worksheet(1);// 1つ目のワークシート
                this.SheetNameChecker(sheet, "基本情報");                           // シート名
                // The 基本情報 sheet is a vertical form: labels run down column A, rows 1 to 12, and
                // the reader takes the values beside them in column B.
                this.FormatChecker(sheet.Cell("A1"), "歩掛コード（内部用）");
                this.FormatChecker(sheet.Cell("A2"), "歩掛コード（表示用）");
                this.FormatChecker(sheet.Cell("A3"), "歩掛名称");
                this.FormatChecker(sheet.Cell("A4"), "歩掛名称カナ");
                this.FormatChecker(sheet.Cell("A5"), "歩掛名称別名");
                this.FormatChecker(sheet.Cell("A6"), "代価表タイプ");
                this.FormatChecker(sheet.Cell("A7"), "単位計算式");
                this.FormatChecker(sheet.Cell("A8"), "資料");
                this.FormatChecker(sheet.Cell("A9"), "更新日");
                this.FormatChecker(sheet.Cell("A10"), "基準書年度月");
                this.FormatChecker(sheet.Cell("A11"), "単価端数計算式");
                this.FormatChecker(sheet.Cell("A12"), "備考");
            }

            // A two-column list sheet. Row 1 holds the headers checked here, and the reader takes
            // data from row 2 down.
            {
                var sheet = workbook.Worksheet(2);// 2つ目のワークシート
                this.SheetNameChecker(sheet, "備考");                           // シート名
                this.FormatChecker(sheet.Cell("A1"), "番号");
                this.FormatChecker(sheet.Cell("B1"), "備考");
            }

            {
                var sheet = workbook.Worksheet(3);// 3つ目のワークシート
                this.SheetNameChecker(sheet, "条件");                          　// シート名
                // Several header strings contain \n, so the cell must hold that exact line break
                // to match. A header typed on one line differs from the expected text.
                this.FormatChecker(sheet.Cell("A1"), "条件\nコード");
                this.FormatChecker(sheet.Cell("B1"), "条件項目\nコード");
                this.FormatChecker(sheet.Cell("C1"), "ノード");
                this.FormatChecker(sheet.Cell("D1"), "親\nノード");
                this.FormatChecker(sheet.Cell("E1"), "条件表示用コード");
                this.FormatChecker(sheet.Cell("F1"), "条件");
                this.FormatChecker(sheet.Cell("G1"), "条件別名");
                this.FormatChecker(sheet.Cell("H1"), "入力タイプ");
                this.FormatChecker(sheet.Cell("I1"), "選択値");
                this.FormatChecker(sheet.Cell("J1"), "条件変換データ");
                this.FormatChecker(sheet.Cell("K1"), "デフォルト入力値\n計算式");
                this.FormatChecker(sheet.Cell("L1"), "プレースホルダ値\n計算式");
                this.FormatChecker(sheet.Cell("M1"), "入力チェック\n計算式");
                this.FormatChecker(sheet.Cell("N1"), "おすすめ\n計算式");
                this.FormatChecker(sheet.Cell("O1"), "PDF取込マッチングしない");
                this.FormatChecker(sheet.Cell("P1"), "注記");
            }

            {
                var sheet = workbook.Worksheet(4);// 4つ目のワークシート
                // Only columns A to C carry headers, matching the three fields the reader takes
                // from each row.
                this.SheetNameChecker(sheet, "非表示条件");                      // シート名
                this.FormatChecker(sheet.Cell("A1"), "条件\nコード");
                this.FormatChecker(sheet.Cell("B1"), "条件項目\nコード");
                this.FormatChecker(sheet.Cell("C1"), "条件式");
            }

            {
                var sheet = workbook.Worksheet(5);// 5つ目のワークシート
                this.SheetNameChecker(sheet, "継承条件");                      // シート名
                // The source code pair comes first, then the destination type, table code and
                // condition codes, in the column order the reader uses.
                this.FormatChecker(sheet.Cell("A1"), "継承元\n条件コード");
                this.FormatChecker(sheet.Cell("B1"), "継承元\n条件項目コード");
                this.FormatChecker(sheet.Cell("C1"), "継承先\nタイプ");
                this.FormatChecker(sheet.Cell("D1"), "継承先\n代価表コード");
                this.FormatChecker(sheet.Cell("E1"), "継承先\n条件コード");
                this.FormatChecker(sheet.Cell("F1"), "継承先\n条件項目コード");
            }

            {
                var sheet = workbook.Worksheet(6);// 6つ目のワークシート
                this.SheetNameChecker(sheet, "材料選択");                      // シート名
                this.FormatChecker(sheet.Cell("A1"), "条件\nコード");
                this.FormatChecker(sheet.Cell("B1"), "条件項目\nコード");
                this.FormatChecker(sheet.Cell("C1"), "基礎単価コード");
                this.FormatChecker(sheet.Cell("D1"), "おすすめ\n計算式");
                this.FormatChecker(sheet.Cell("E1"), "備考");
            }

            {
                var sheet = workbook.Worksheet(7);// 7つ目のワークシート
                this.SheetNameChecker(sheet, "補正条件");                      // シート名
                // Column A holds a 単価表 row number, which the reader parses as a short; the formula
                // columns B to D are kept as raw text.
                this.FormatChecker(sheet.Cell("A1"), "補正対象単価表番号");
                this.FormatChecker(sheet.Cell("B1"), "補正対象基礎単価コード計算式");
                this.FormatChecker(sheet.Cell("C1"), "補正コード計算式");
                this.FormatChecker(sheet.Cell("D1"), "補正値計算式");
            }

            {
                var sheet = workbook.Worksheet(8);// 8つ目のワークシート
                // Another vertical form like 基本情報: labels in A1 to A3, with the values read from
                // column B.
                this.SheetNameChecker(sheet, "単価表基本情報");                      // シート名
                this.FormatChecker(sheet.Cell("A1"), "単価表名称");
                this.FormatChecker(sheet.Cell("A2"), "算定数量計算式");
                this.FormatChecker(sheet.Cell("A3"), "施工単位");
            }

            {
                var sheet = workbook.Worksheet(9);// 9つ目のワークシート
                this.SheetNameChecker(sheet, "単価表");                      // シート名
                // The widest sheet. It has 35 headed columns from A to AJ, mapped onto
                // YardstickUnitPriceTableConstitutionStruct and its nested blocks.
                this.FormatChecker(sheet.Cell("A1"), "単価表番号");
                this.FormatChecker(sheet.Cell("B1"), "名称");
                this.FormatChecker(sheet.Cell("C1"), "規格");
                this.FormatChecker(sheet.Cell("D1"), "単位");
                this.FormatChecker(sheet.Cell("E1"), "数量");
                this.FormatChecker(sheet.Cell("F1"), "摘要");
                this.FormatChecker(sheet.Cell("G1"), "参照タイプ");
                this.FormatChecker(sheet.Cell("H1"), "参照コード\n計算式");
                this.FormatChecker(sheet.Cell("I1"), "名称\n計算式");
                this.FormatChecker(sheet.Cell("J1"), "規格\n計算式");
                this.FormatChecker(sheet.Cell("K1"), "単位\n計算式");
                this.FormatChecker(sheet.Cell("L1"), "非表示\n計算式");
                this.FormatChecker(sheet.Cell("M1"), "数量\n入力タイプ");
                this.FormatChecker(sheet.Cell("N1"), "数量\n計算式");
                this.FormatChecker(sheet.Cell("O1"), "数値 端数処理\n計算式");
                this.FormatChecker(sheet.Cell("P1"), "単価\n入力タイプ");
                this.FormatChecker(sheet.Cell("Q1"), "単価\n計算式");
                this.FormatChecker(sheet.Cell("R1"), "単価 端数処理\n計算式");
                this.FormatChecker(sheet.Cell("S1"), "金額\n入力タイプ");
                this.FormatChecker(sheet.Cell("T1"), "金額\n計算式");
                this.FormatChecker(sheet.Cell("U1"), "金額 端数処理\n計算式");
                this.FormatChecker(sheet.Cell("V1"), "率\n入力タイプ");
                this.FormatChecker(sheet.Cell("W1"), "率\n計算式");
                this.FormatChecker(sheet.Cell("X1"), "率 端数処理\n計算式");
                this.FormatChecker(sheet.Cell("Y1"), "無償貸付機械等損料額\n経費区分集計コード");
                this.FormatChecker(sheet.Cell("Z1"), "無償貸付機械等損料額\n選択状態計算式");
                this.FormatChecker(sheet.Cell("AA1"), "無償貸付機械等損料額\n入力タイプ");
                this.FormatChecker(sheet.Cell("AB1"), "無償貸付機械等損料額\n計算式");
                this.FormatChecker(sheet.Cell("AC1"), "無償貸付機械等損料額\n端数処理 計算式");
                // The headers jump from AC to AE. Column AD is neither checked here nor read by
                // the reader, which moves from column 29 straight to column 31.
                this.FormatChecker(sheet.Cell("AE1"), "集計1\n対象");
                this.FormatChecker(sheet.Cell("AF1"), "集計2\n対象");
                this.FormatChecker(sheet.Cell("AG1"), "集計3\n対象");
                this.FormatChecker(sheet.Cell("AH1"), "集計4\n対象");
                this.FormatChecker(sheet.Cell("AI1"), "集計5\n対象");
                this.FormatChecker(sheet.Cell("AJ1"), "集計6\n対象");
            }

            {
                var sheet = workbook.Worksheet(10);// 10つ目のワークシート
                this.SheetNameChecker(sheet, "単価表備考");                      // シート名
                this.FormatChecker(sheet.Cell("A1"), "番号");
                this.FormatChecker(sheet.Cell("B1"), "備考");
            }

            {
                var sheet = workbook.Worksheet(11);// 11つ目のワークシート
                this.SheetNameChecker(sheet, "支給品費");                      // シート名
                // Column A holds a 単価表 row number, stored as ConstitutionSequence in the
                // supplied-goods entries.
                this.FormatChecker(sheet.Cell("A1"), "単価表番号");
                this.FormatChecker(sheet.Cell("B1"), "支給品費\n経費区分集計コード");
                this.FormatChecker(sheet.Cell("C1"), "支給品費\n選択状態計算式");
            }

            {
                var sheet = workbook.Worksheet(12);// 12つ目のワークシート
                // The 子代価表条件 sheet is checked here by position, and its reader also looks for it
                // by name before reading.
                this.SheetNameChecker(sheet, "子代価表条件");                      // シート名
                this.FormatChecker(sheet.Cell("A1"), "子代価表\n代価表コード");
                this.FormatChecker(sheet.Cell("B1"), "子代価表\nタイプ");
                this.FormatChecker(sheet.Cell("C1"), "子代価表\n条件コード");
                this.FormatChecker(sheet.Cell("D1"), "子代価表\n条件項目コード");
                this.FormatChecker(sheet.Cell("E1"), "入力値");
                this.FormatChecker(sheet.Cell("F1"), "基礎単価\nコード");
                this.FormatChecker(sheet.Cell("G1"), "基礎単価\n名称");
                this.FormatChecker(sheet.Cell("H1"), "基礎単価\n規格");
                this.FormatChecker(sheet.Cell("I1"), "基礎単価\n単位");
                this.FormatChecker(sheet.Cell("J1"), "基礎単価\n数量");
                this.FormatChecker(sheet.Cell("K1"), "基礎単価\n単価");
            }

            {
                var sheet = workbook.Worksheet(13);// 13つ目のワークシート
                // The バージョン sheet is checked for layout only; none of the readers takes values
                // from it.
                this.SheetNameChecker(sheet, "バージョン");                      // シート名
                this.FormatChecker(sheet.Cell("A1"), "名称");
                this.FormatChecker(sheet.Cell("A2"), "バージョン");
            }

            {
                var sheet = workbook.Worksheet(14);// 14つ目のワークシート
                // The last sheet is checked for its name only, with no header cells, and no reader
                // uses it.
                this.SheetNameChecker(sheet, "Master");
            }

            // True only when no checker has added an entry to FormatErrors.
            return (!FormatErrors.Any()); // エラーが1つもなければtrue

        }

        #endregion

        #region データの取得

        #region "基本情報"

        /// <summary>
        /// Builds Yardstick from column B of the 基本情報 sheet, replacing the empty instance assigned
        /// when the object was created.
        /// </summary>
        private void ReadBaseInformationSheet(XLWorkbook workbook)
        {
            // The sheet is found by name; the format check has already compared this name with the
            // first sheet.
            {
                var sheet = workbook.Worksheet("基本情報");// 1つ目のワークシートを取得する
                // Cell text is taken as it stands, except for the type row, the rounding formula
                // and the two dates. PriceTableType is 1 for exactly 農水, 2 for exactly 上水, and 0
                // for anything else, including an empty cell or extra spaces. B9 and B10 go
                // through DateTime.Parse, so text it cannot parse throws out of the constructor
                // instead of being collected in DataErrors.
                Yardstick = new YardstickStruct
                {
                    YardstickCode = sheet.Cell(1, 2).Value.ToString(),                                                                         // B1 歩掛コード（内部用）
                    YardstickDisplayCode = sheet.Cell(2, 2).Value.ToString(),                                                                  // B2 歩掛コード（表示用）
                    YardstickName = sheet.Cell(3, 2).Value.ToString(),                                                                         // B3 歩掛名称
                    YardstickNameKana = sheet.Cell(4, 2).Value.ToString(),                                                                     // B4 歩掛名称カナ
                    YardstickNameAlias = sheet.Cell(5, 2).Value.ToString(),                                                                    // B5 歩掛名称別名
                    PriceTableType = sheet.Cell(6, 2).Value.ToString() == "農水" ? (short)1 : sheet.Cell(6, 2).Value.ToString() == "上水" ? (short)2 : (short)0,    // B6 代価表タイプ
                    UnitFormula = sheet.Cell(7, 2).Value.ToString(),                                                                           // B7 単位計算式
                    Document = sheet.Cell(8, 2).Value.ToString(),                                                                             // B8 資料
                    UpdateDate = DateTime.Parse(sheet.Cell(9, 2).Value.ToString()),                                                            // B9 更新日
                    StatementYearMonth = DateTime.Parse(sheet.Cell(10, 2).Value.ToString()),                                                   // B10 基準書年度月
                    UnitPriceRoundFormula = RemoveLineFeedCode(sheet.Cell(11, 2).Value.ToString()),                                            // B11 単価端数計算式
                    Remarks = sheet.Cell(12, 2).Value.ToString(),                                                                             // B12 備考
                };
            }
        }

        #endregion

        #region "備考"

        /// <summary>
        /// Turns each non-blank 備考 row into one line of text. A row is kept when either column has
        /// text after trimming; fully blank rows are skipped. For example, A2 = 3 with a note in B2
        /// gives "3. " followed by the note after RemoveLineFeedCode, and an empty A2 gives just
        /// the note. Column A is copied as written, never renumbered.
        /// </summary>
        private void ReadRemarksSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("備考");// 2つ目のワークシートを取得する
                // LastRowUsed is read once per sheet. When only the header is filled, rowsUsed is
                // 1 and no row is read.
                var rowsUsed = sheet.LastRowUsed().RowNumber();　// 最終行取得
                for (int i = 1; i <= rowsUsed; i++) // 2行目から最終行まで
                {
                    // Row 1 holds the headers compared by IsValidFormat and is never read as data.
                    if (i != 1) // １行目以外
                    {
                        // データを保持する
                        if (!sheet.Cell(i, 1).Value.ToString().Trim().Equals(string.Empty) ||
                            !sheet.Cell(i, 2).Value.ToString().Trim().Equals(string.Empty))
                        {
                            var sb = new StringBuilder();
                            // Unlike the keep test above, this test does not trim. A column A
                            // holding only spaces therefore still gets the ". " separator, giving
                            // text that starts with those spaces.
                            if (string.IsNullOrEmpty(sheet.Cell(i, 1).Value.ToString()))
                            {
                                sb.Append(RemoveLineFeedCode(sheet.Cell(i, 2).Value.ToString()));
                            }
                            else
                            {
                                sb.Append(sheet.Cell(i, 1).Value.ToString());
                                sb.Append(". ");
                                sb.Append(RemoveLineFeedCode(sheet.Cell(i, 2).Value.ToString()));
                            }

                            var yardstickRemarks = new YardstickRemarksStruct
                            {
                                Remarks = sb.ToString()
                            };

                            YardstickRemarks.Add(yardstickRemarks);
                        }
                    }
                }
            }
        }

        #endregion

        #region "条件"

        /// <summary>
        /// Reads every row from 2 to the last used row of the 条件 sheet. Unlike most list sheets,
        /// there is no blank-row test, so an empty row in the middle still becomes a condition,
        /// with empty codes and input type "00". Text choices are matched exactly, without
        /// trimming, so a trailing space in column H also turns the input type into "00".
        /// </summary>
        private void ReadConditionSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("条件");// 3つ目のワークシートを取得する
                var rowsUsed = sheet.LastRowUsed().RowNumber();　// 最終行取得
                for (int i = 1; i <= rowsUsed; i++) // 2行目から最終行まで
                {
                    if (i != 1) // １行目以外
                    {
                        YardstickConditionStruct yardstickCondition;

                        // Node and ParentNode go through ConvertStringToShort, so although the
                        // fields are long they receive short values. Column J is passed through
                        // VBReplaceNarrow, and columns K to M keep their formula text after
                        // RemoveLineFeedCode. In column N a lone ○ stands for the formula "1" and
                        // other text is kept as a formula, whereas column O becomes a bool that is
                        // true only for ○.
                        yardstickCondition = new YardstickConditionStruct
                        {
                            ConditionCode = sheet.Cell(i, 1).Value.ToString(),                                                      // A1 条件コード
                            ConditionItemCode = sheet.Cell(i, 2).Value.ToString(),                                                     // B1 条件項目コード
                            Node = TypeConverter.ConvertStringToShort(sheet.Cell(i, 3).Value.ToString()),                              // C1 ノード
                            ParentNode = TypeConverter.ConvertStringToShort(sheet.Cell(i, 4).Value.ToString()),                        // D1 親ノード
                            ConditionItemDisplayCode = sheet.Cell(i, 5).Value.ToString(),                                              // E1 条件表示用コード
                            ConditionTitle = sheet.Cell(i, 6).Value.ToString(),                                                        // F1 条件
                            ConditionTitleAlias = sheet.Cell(i, 7).Value.ToString(),                                                   // G1 条件別名
                            InputType = sheet.Cell(i, 8).Value.ToString() == "入力値" ? "10" :                                        // H1 入力タイプ　"10" 入力値
                                         sheet.Cell(i, 8).Value.ToString() == "参照値" ? "30" :                                        //　　　　　　　"30" 参照値
                                         sheet.Cell(i, 8).Value.ToString() == "参照値／数量入力" ? "31" : "00",                        //　　　　　　　"31" 参照値/数量入力　"00" その他
                            SelectionValue = sheet.Cell(i, 9).Value.ToString(),                                                        // I1 選択値
                            ConditionConvertData = sheet.Cell(i, 10).Value == null ? String.Empty : PrivizoFormating.VBReplaceNarrow(sheet.Cell(i, 10).Value.ToString()), // J1 条件変換データ
                            DefaultInputValueFormula = RemoveLineFeedCode(sheet.Cell(i, 11).Value.ToString()),                         // K1 デフォルト入力値 計算式
                            PlaceHolderValueFormula = RemoveLineFeedCode(sheet.Cell(i, 12).Value.ToString()),                          // L1 プレースホルダ値 計算式
                            InputCheckFormula = RemoveLineFeedCode(sheet.Cell(i, 13).Value.ToString()),                                // M1 入力チェック 計算式
                            RecommendFormula = sheet.Cell(i, 14).Value.ToString() == "○" ? "1" : RemoveLineFeedCode(sheet.Cell(i, 14).Value.ToString()),                                    // N1 おすすめ 計算式
                            CanNotPDFMatching = sheet.Cell(i, 15).Value.ToString() == "○" ? true : false,                              // O1 PDF取込してない場合は非表示
                            Annotation = sheet.Cell(i, 16).Value.ToString(),                                                            // P1 注記
                        };

                        // Conditions are kept in sheet order. The node and parent node values are
                        // stored as read, without checking that each parent exists.
                        YardstickConditions.Add(yardstickCondition);
                    }
                }
            }
        }

        #endregion

        #region "非表示条件"

        /// <summary>
        /// Adds one entry per 非表示条件 row in which any of columns A to C has text after trimming;
        /// fully blank rows are skipped without an error. Only the formula goes through
        /// RemoveLineFeedCode; the code cells are stored exactly as read.
        /// </summary>
        private void ReadConditionDisableConditionSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("非表示条件");// 4つ目のワークシートを取得する
                var rowsUsed = sheet.LastRowUsed().RowNumber();　// 最終行取得
                for (int i = 1; i <= rowsUsed; i++) // 2行目から最終行まで
                {
                    if (i != 1) // １行目以外
                    {
                        // データを保持する
                        if (!sheet.Cell(i, 1).Value.ToString().Trim().Equals(string.Empty) ||
                            !sheet.Cell(i, 2).Value.ToString().Trim().Equals(string.Empty) ||
                            !sheet.Cell(i, 3).Value.ToString().Trim().Equals(string.Empty))
                        {

                            var conditionDisableCondition = new YardstickConditionDisableConditionStruct
                            {
                                DisableConditionCode = sheet.Cell(i, 1).Value.ToString(),                 // A1 条件コード
                                DisableConditionItemCode = sheet.Cell(i, 2).Value.ToString(),              // B1 条件項目コード
                                DisableConditionFormula = RemoveLineFeedCode(sheet.Cell(i, 3).Value.ToString())      // C1 条件式
                            };

                            YardstickConditionDisableConditions.Add(conditionDisableCondition);
                        }
                    }
                }
            }
        }

        #endregion

        #region "継承条件"

        /// <summary>
        /// Keeps any row in which at least one of columns A to F has text, so a row holding only a
        /// destination code is still stored with empty source codes. Column C is matched exactly:
        /// 歩掛 gives "1", 機械運転単価表 "2" and 施工パッケージ "3". Any other text, including an empty cell, is
        /// stored as "0" with no data error, unlike the 子代価表条件 reader, which reports an unknown
        /// type.
        /// </summary>
        private void ReadInheritedConditionSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("継承条件");// 5つ目のワークシートを取得する
                var rowsUsed = sheet.LastRowUsed().RowNumber();　// 最終行取得
                for (int i = 1; i <= rowsUsed; i++) // 2行目から最終行まで
                {
                    if (i != 1) // １行目以外
                    {
                        // データを保持する
                        if (!sheet.Cell(i, 1).Value.ToString().Trim().Equals(string.Empty) ||
                            !sheet.Cell(i, 2).Value.ToString().Trim().Equals(string.Empty) ||
                            !sheet.Cell(i, 3).Value.ToString().Trim().Equals(string.Empty) ||
                            !sheet.Cell(i, 4).Value.ToString().Trim().Equals(string.Empty) ||
                            !sheet.Cell(i, 5).Value.ToString().Trim().Equals(string.Empty) ||
                            !sheet.Cell(i, 6).Value.ToString().Trim().Equals(string.Empty))
                        {
                            var yardstickconditionInheritedCondition = new YardstickConditionInheritedConditionStruct
                            {
                                ConditionCode = sheet.Cell(i, 1).Value.ToString(),                  // A1 継承元_条件コード
                                ConditionItemCode = sheet.Cell(i, 2).Value.ToString(),                 // B1 継承元_条件項目コード
                                InheritedPriceTableType = sheet.Cell(i, 3).Value.ToString() == "歩掛" ? "1" : // 継承先_タイプ   "0" それ以外 "1" 歩掛 "2" 
                                                        sheet.Cell(i, 3).Value.ToString() == "機械運転単価表" ? "2" : // 継承先_タイプ   "0" それ以外 "1" 歩掛 "2" 
                                                        sheet.Cell(i, 3).Value.ToString() == "施工パッケージ" ? "3" : "0",// 継承先_タイプ   "0" それ以外 "1" 歩掛 "2" 
                                InheritedPriceTableCode = sheet.Cell(i, 4).Value.ToString(),           // D1 継承先_代価表コード
                                InheritedConditionCode = sheet.Cell(i, 5).Value.ToString(),            // E1 継承先_条件コード
                                InheritedConditionItemCode = sheet.Cell(i, 6).Value.ToString() // F1 継承先_条件項目コード
                            };

                            YardstickConditionInheritedConditions.Add(yardstickconditionInheritedCondition);

                        }
                    }
                }
            }
        }

        #endregion

        #region "材料選択"

        /// <summary>
        /// Keeps a 材料選択 row when any of columns A to C has text after trimming. A row whose only
        /// text is in column D or E is dropped without an error. As on the 条件 sheet, a lone ○ in
        /// column D becomes the formula "1", and any other text goes through RemoveLineFeedCode.
        /// </summary>
        private void ReadMaterialSelectionSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("材料選択");// 6つ目のワークシートを取得する
                var rowsUsed = sheet.LastRowUsed().RowNumber();　// 最終行取得
                for (int i = 1; i <= rowsUsed; i++) // 2行目から最終行まで
                {
                    if (i != 1) // １行目以外
                    {
                        // データを保持する
                        if (!sheet.Cell(i, 1).Value.ToString().Trim().Equals(string.Empty) ||
                            !sheet.Cell(i, 2).Value.ToString().Trim().Equals(string.Empty) ||
                            !sheet.Cell(i, 3).Value.ToString().Trim().Equals(string.Empty))
                        {

                            var yardstickConditionMaterialSelection = new YardstickCondtionMaterialSelectionStruct
                            {
                                ConditionCode = sheet.Cell(i, 1).Value.ToString(),                 // A1 条件コード
                                ConditionItemCode = sheet.Cell(i, 2).Value.ToString(),            // B1 条件項目コード
                                BasicUnitPriceCode = sheet.Cell(i, 3).Value.ToString(),           // C1 基礎単価コード
                                RecommendFormula = sheet.Cell(i, 4).Value.ToString() == "○" ? "1" : RemoveLineFeedCode(sheet.Cell(i, 4).Value.ToString()),     // D1 おすすめ 計算式
                                Remarks = sheet.Cell(i, 5).Value.ToString()                    // E1 備考
                            };

                            YardstickConditionMaterialSelections.Add(yardstickConditionMaterialSelection);
                        }
                    }
                }
            }
        }

        #endregion

        #region "補正条件"

        /// <summary>
        /// Reads 補正条件 rows that have text in any of columns A to D. Column A decides whether a row
        /// is kept: a short value is stored, an empty cell gives 0, and anything else adds a data
        /// error naming the sheet row. In that last case the row is skipped and reading continues
        /// with the next row. Columns B to D are stored as raw text, line breaks included.
        /// </summary>
        private void ReadCorrectionConditionSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("補正条件");// 7つ目のワークシートを取得する
                var rowsUsed = sheet.LastRowUsed().RowNumber();　// 最終行取得
                for (int i = 1; i <= rowsUsed; i++) // 2行目から最終行まで
                {
                    if (i != 1) // １行目以外
                    {
                        // データを保持する
                        if (!sheet.Cell(i, 1).Value.ToString().Trim().Equals(string.Empty) ||
                            !sheet.Cell(i, 2).Value.ToString().Trim().Equals(string.Empty) ||
                            !sheet.Cell(i, 3).Value.ToString().Trim().Equals(string.Empty) ||
                            !sheet.Cell(i, 4).Value.ToString().Trim().Equals(string.Empty))
                        {
                            YardstickCorrectionConditionStruct yardstickCorrectionCondition;

                            // short.TryParse accepts surrounding spaces and a leading sign, so " 3
                            // " gives 3 and "-2" gives -2. Text such as 3.5, abc or 40000 fails
                            // and is reported, and so does a cell of spaces only, because it is
                            // not an empty string.
                            var str = sheet.Cell(i, 1).Value.ToString();
                            short num;
                            if (short.TryParse(str, out num))
                            {
                                yardstickCorrectionCondition = new YardstickCorrectionConditionStruct
                                {
                                    CorrectionTargetConstitutionSequence = num
                                };
                            }
                            else if (string.IsNullOrEmpty(str))
                            {
                                // 未入力の場合は0
                                yardstickCorrectionCondition = new YardstickCorrectionConditionStruct
                                {
                                    CorrectionTargetConstitutionSequence = 0   // A1 補正対象単価表番号
                                };
                            }
                            else
                            {
                                //数値じゃないから、エラー
                                DataErrors.Add($"補正条件シート{i}行目：補正対象単価表番号に数値が入力されていません。");
                                // Moves to the next row without reaching the assignments below, so
                                // a rejected row leaves nothing in YardstickCorrectionConditions.
                                continue;
                            }

                            // Reached only after one of the two accepted branches has created the
                            // struct, which C# requires before these field writes on the local
                            // variable.
                            yardstickCorrectionCondition.CorrectionTargetBasicUnitPriceCodeFormula = sheet.Cell(i, 2).Value.ToString();   // B1 対象基礎単価コード計算式
                            yardstickCorrectionCondition.CorrectionCodeFormula = sheet.Cell(i, 3).Value.ToString();                        // C1 補正コード計算式
                            yardstickCorrectionCondition.CorrectionValueFormula = sheet.Cell(i, 4).Value.ToString();                       // D1 補正値計算式

                            YardstickCorrectionConditions.Add(yardstickCorrectionCondition);

                        }
                    }
                }
            }
        }

        #endregion

        #region "歩掛単価表基本情報"

        /// <summary>
        /// Builds YardstickUnitPriceTable from B1 to B3 of the 単価表基本情報 sheet. The values are raw
        /// text, so the quantity formula keeps any line breaks, unlike the formulas on the 単価表
        /// sheet.
        /// </summary>
        private void ReadUnitPriceTableBaseInformationSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("単価表基本情報");// 8つ目のワークシートを取得する
                YardstickUnitPriceTable = new YardstickUnitPriceTableStruct
                {
                    UnitPriceTableName = sheet.Cell(1, 2).Value.ToString(),                                 // B1 単価表名称
                    QuantitySurveyFormula = sheet.Cell(2, 2).Value.ToString(),                              // B2 算定数量計算式
                    Unit = sheet.Cell(3, 2).Value.ToString()                                               // B3 施工単位
                };
            }
        }

        #endregion

        #region "歩掛単価表"

        /// <summary>
        /// Reads every row of the 単価表 sheet from row 2, with no blank-row test. Column A must
        /// therefore count 1, 2, 3 and so on, with no gaps and no blank rows. For each row the
        /// method fills the main fields, the four numeric blocks and the free-loan machine block,
        /// then the six aggregate flags, and appends the result. Text choices and ○ marks are
        /// matched exactly, without trimming.
        /// </summary>
        private void ReadUnitPriceTableSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("単価表");// 9つ目のワークシートを取得する
                // Holds the last accepted number. It is incremented before each comparison, so row
                // 2 must hold 1, row 3 must hold 2, and so on.
                short num = 0;　// 連番チェック用
                var rowsUsed = sheet.LastRowUsed().RowNumber();　// 最終行取得
                for (int i = 1; i <= rowsUsed; i++) // 2行目から最終行まで
                {
                    if (i != 1) // １行目以外
                    {

                        YardstickUnitPriceTableConstitutionStruct yardstickUnitPriceTableConstitution;

                        short constitutionSequence = TypeConverter.ConvertStringToShort(sheet.Cell(i, 1).Value.ToString()); // A1 代価表番号

                        //連番チェック
                        if (constitutionSequence != ++num)
                        {
                            // For example, with 1, 2, 4 in rows 2 to 4, the third comparison
                            // expects 3. The message names row 4, and the rows holding 1 and 2
                            // stay in the list.
                            DataErrors.Add($"単価表シート{i}行目：単価表番号が連番ではありません。");
                            // This return ends reading of the whole sheet. Later rows, even
                            // correctly numbered ones, are not read, and only this one gap is
                            // reported.
                            return;
                        }

                        // Column G is matched exactly: 基礎単価 and 見積単価 both give "10", 歩掛 gives
                        // "20", 機械運転単価表 "30", 施工パッケージ "40", and any other text "00". Column E is
                        // kept as plain text, while the formula columns go through
                        // RemoveLineFeedCode. In column L a lone ○ becomes the formula "1".
                        yardstickUnitPriceTableConstitution = new YardstickUnitPriceTableConstitutionStruct
                        {
                            ConstitutionSequence = constitutionSequence,
                            ConstitutionName = sheet.Cell(i, 2).Value.ToString(),                                  // B1 名称
                            ConstitutionStandardName = sheet.Cell(i, 3).Value.ToString(),                          // C1 規格
                            Unit = sheet.Cell(i, 4).Value.ToString(),                                              // D1 単位
                            Quantity = sheet.Cell(i, 5).Value.ToString(),                                          // E1 数量
                            Summary = sheet.Cell(i, 6).Value.ToString(),                                           // F1 摘要
                            ReferenceType = sheet.Cell(i, 7).Value.ToString() == "基礎単価" ? "10" :               // G1 参照タイプ
                                              sheet.Cell(i, 7).Value.ToString() == "歩掛" ? "20" :                //   00:その他
                                              sheet.Cell(i, 7).Value.ToString() == "機械運転単価表" ? "30" :      //   10:基礎単価
                                              sheet.Cell(i, 7).Value.ToString() == "施工パッケージ" ? "40" :      //   20:歩掛
                                              sheet.Cell(i, 7).Value.ToString() == "見積単価" ? "10" : "00",      //   30:機械運転単価表
                                                                                                     //   40:施工パッケージ
                            ReferenceCodeFormula = RemoveLineFeedCode(sheet.Cell(i, 8).Value.ToString()),          // H1 参照コード 計算式
                            ConstitutionNameFormula = RemoveLineFeedCode(sheet.Cell(i, 9).Value.ToString()),       // I1 名称 計算式
                            ConstitutionStandardNameFormula = RemoveLineFeedCode(sheet.Cell(i, 10).Value.ToString()), // J1 規格 計算式
                            UnitFormula = RemoveLineFeedCode(sheet.Cell(i, 11).Value.ToString()),                  // K1 単位 計算式
                            HiddenFormula = sheet.Cell(i, 12).Value.ToString() == "○" ? "1" : RemoveLineFeedCode(sheet.Cell(i, 12).Value.ToString()),              // L1 非表示 計算式
                            YardstickUnitPriceTableConstitutionQuantity = new YardstickUnitPriceTableConstitutionQuantityStruct // 単価表構成 数量
                            {
                                InputType = ParsePriceTableInputType(sheet.Cell(i, 13).Value.ToString()),          // M1 数量 入力タイプ
                                Formula = RemoveLineFeedCode(sheet.Cell(i, 14).Value.ToString()),                  // N1 数量 計算式
                                RoundFormula = RemoveLineFeedCode(sheet.Cell(i, 15).Value.ToString())              // O1 数量 端数処理計算式
                            },
                            YardstickUnitPriceTableConstitutionUnitPrice = new YardstickUnitPriceTableConstitutionUnitPriceStruct// 単価表構成 単価
                            {
                                InputType = ParsePriceTableInputType(sheet.Cell(i, 16).Value.ToString()),          // P1 単価 入力タイプ
                                Formula = RemoveLineFeedCode(sheet.Cell(i, 17).Value.ToString()),                  // Q1 単価 計算式
                                RoundFormula = RemoveLineFeedCode(sheet.Cell(i, 18).Value.ToString())              // R1 単価 端数処理 計算式
                            },
                            YardstickUnitPriceTableConstitutionPrice = new YardstickUnitPriceTableConstitutionPriceStruct// 単価表構成 金額
                            {
                                InputType = ParsePriceTableInputType(sheet.Cell(i, 19).Value.ToString()),          // S1 金額 入力タイプ
                                Formula = RemoveLineFeedCode(sheet.Cell(i, 20).Value.ToString()),                  // T1 金額 計算式
                                RoundFormula = RemoveLineFeedCode(sheet.Cell(i, 21).Value.ToString())              // U1 金額 端数処理 計算式
                            },
                            YardstickUnitPriceTableConstitutionRate = new YardstickUnitPriceTableConstitutionRateStruct// 単価表構成 率
                            {
                                InputType = ParsePriceTableInputType(sheet.Cell(i, 22).Value.ToString()),          // V1 率 入力タイプ
                                Formula = RemoveLineFeedCode(sheet.Cell(i, 23).Value.ToString()),                  // W1 率 計算式
                                RoundFormula = RemoveLineFeedCode(sheet.Cell(i, 24).Value.ToString())              // X1 率 端数処理 計算式
                            },
                            YardstickFreeLoanMachinePrice = new YardstickFreeLoanMachinePriceStruct // 単価表構成 無償貸付機械等損料額
                            {
                                ExpenseKindAggregateCode = RemoveLineFeedCode(sheet.Cell(i, 25).Value.ToString()),  // Y1 無償貸付機械等損料額 経費区分集計コード
                                SelectionFormula = RemoveLineFeedCode(sheet.Cell(i, 26).Value.ToString()),          // Z1 無償貸付機械等損料額 選択状態計算式
                                InputType = ParsePriceTableInputType(sheet.Cell(i, 27).Value.ToString()),          // AA1 無償貸付機械等損料額 入力タイプ
                                Formula = RemoveLineFeedCode(sheet.Cell(i, 28).Value.ToString()),                  // AB1 無償貸付機械等損料額 計算式
                                RoundFormula = RemoveLineFeedCode(sheet.Cell(i, 29).Value.ToString())              // AC1 無償貸付機械等損料額 金額 端数処理 計算式
                            }
                        };

                        // Built as a separate value and assigned to the local row before Add. Both
                        // are structs, so Add stores a copy, and the assignment has to happen
                        // first to be included.
                        YardstickUnitPriceTableConstitutionAggregateStruct yardstickUnitPriceTableConstitutionAggregate = new YardstickUnitPriceTableConstitutionAggregateStruct();

                        // Columns 31 to 36 are AE to AJ. Each flag is true only for exactly ○, so
                        // any other text, such as 1 or ○ with a trailing space, gives false.
                        yardstickUnitPriceTableConstitutionAggregate.Aggregate1 = sheet.Cell(i, 31).Value.ToString() == "○" ? true : false; // AE1 集計1 対象
                        yardstickUnitPriceTableConstitutionAggregate.Aggregate2 = sheet.Cell(i, 32).Value.ToString() == "○" ? true : false; // AF1 集計2 対象
                        yardstickUnitPriceTableConstitutionAggregate.Aggregate3 = sheet.Cell(i, 33).Value.ToString() == "○" ? true : false; // AG1 集計3 対象
                        yardstickUnitPriceTableConstitutionAggregate.Aggregate4 = sheet.Cell(i, 34).Value.ToString() == "○" ? true : false; // AH1 集計4 対象
                        yardstickUnitPriceTableConstitutionAggregate.Aggregate5 = sheet.Cell(i, 35).Value.ToString() == "○" ? true : false; // AI1 集計5 対象
                        yardstickUnitPriceTableConstitutionAggregate.Aggregate6 = sheet.Cell(i, 36).Value.ToString() == "○" ? true : false; // AJ1 集計6 対象

                        yardstickUnitPriceTableConstitution.YardstickUnitPriceTableConstitutionAggregate = 
                            yardstickUnitPriceTableConstitutionAggregate;

                        YardstickUnitPriceTableConstitutions.Add(yardstickUnitPriceTableConstitution);

                    }

                }
            }
        }

        #endregion

        #region "歩掛単価表備考"

        /// <summary>
        /// Repeats the steps of ReadRemarksSheet on the 単価表備考 sheet. Each row with text in column A
        /// or B after trimming becomes one line. Column A and ". " form the prefix when column A is
        /// not empty, and column B goes through RemoveLineFeedCode.
        /// </summary>
        private void ReadUnitPriceTableRemarksSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("単価表備考");// 10つ目のワークシートを取得する
                var rowsUsed = sheet.LastRowUsed().RowNumber();　// 最終行取得
                for (int i = 1; i <= rowsUsed; i++) // 2行目から最終行まで
                {
                    if (i != 1) // １行目以外
                    {
                        // データを保持する
                        if (!sheet.Cell(i, 1).Value.ToString().Trim().Equals(string.Empty) ||
                            !sheet.Cell(i, 2).Value.ToString().Trim().Equals(string.Empty))
                        {
                            var sb = new StringBuilder();
                            // Untrimmed test, as on the 備考 sheet. A column A holding only spaces
                            // is still prefixed as if it held a number.
                            if (string.IsNullOrEmpty(sheet.Cell(i, 1).Value.ToString()))
                            {
                                sb.Append(RemoveLineFeedCode(sheet.Cell(i, 2).Value.ToString()));
                            }
                            else
                            {
                                sb.Append(sheet.Cell(i, 1).Value.ToString());
                                sb.Append(". ");
                                sb.Append(RemoveLineFeedCode(sheet.Cell(i, 2).Value.ToString()));
                            }

                            var yardstickUnitPriceTableRemarks = new YardstickUnitPriceTableRemarksStruct
                            {
                                Remarks = sb.ToString()
                            };

                            YardstickUnitPriceTableRemarks.Add(yardstickUnitPriceTableRemarks);
                        }
                    }
                }
            }
        }

        #endregion

        #region "支給品費"

        /// <summary>
        /// Appends one entry for every row from 2 to the last used row of the 支給品費 sheet. There is
        /// no blank-row test, so blank rows in between become entries with empty codes and
        /// formulas. Column A goes through ConvertStringToShort and is not compared here with the
        /// numbers read from the 単価表 sheet.
        /// </summary>
        private void ReadSuppliedGoodsSelectionSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("支給品費");// 11つ目のワークシートを取得する
                var rowsUsed = sheet.LastRowUsed().RowNumber();　// 最終行取得
                for (int i = 1; i <= rowsUsed; i++) // 2行目から最終行まで
                {
                    if (i != 1) // １行目以外
                    {
                        // データを保持する
                        var suppliedGoodsSelection = new YardstickSuppliedGoodsSelectionStruct
                        {
                            ConstitutionSequence = TypeConverter.ConvertStringToShort(sheet.Cell(i, 1).Value.ToString()),                       // A1 代価表番号
                            ExpenseKindAggregateCode = RemoveLineFeedCode(sheet.Cell(i, 2).Value.ToString()),      // B1 支給品費 経費区分集計コード
                            SelectionFormula = RemoveLineFeedCode(sheet.Cell(i, 3).Value.ToString())               　// C1 支給品費 選択状態 計算式        
                        };

                        YardstickSuppliedGoodsSelections.Add(suppliedGoodsSelection);
                    }
                }
            }
        }

        #endregion

        #region "条件代入"

        /// <summary>
        /// Reads the 子代価表条件 sheet when it is present. Unlike the other readers, it checks each key
        /// cell and records one data error per problem, yet still appends the row. A single row can
        /// therefore add up to four errors: one each for the table code, the type, the condition
        /// code and the item code.
        /// </summary>
        private void ReadConditionDeploymentSheet(XLWorkbook workbook)
        {

            //シートの存在をチェック
            var cnt = 0;
            // Counts sheets named exactly 子代価表条件; only zero versus non-zero matters below.
            foreach (var s in workbook.Worksheets)
            {
                if (s.Name == "子代価表条件")
                {
                    cnt++;
                }
            }

            // When the sheet is absent, the method returns at once. YardstickConditionDeployments
            // then stays empty and no error is added.
            if (cnt == 0)
            {
                // 子代価表条件シートがない場合は読み込まない
                return;
            }

            {
                var sheet = workbook.Worksheet("子代価表条件");
                var rowsUsed = sheet.LastRowUsed().RowNumber();　// 最終行取得
                for (int i = 1; i <= rowsUsed; i++) // 2行目から最終行まで
                {
                    if (i != 1) // １行目以外
                    {

                        // Keys are tested after RemoveLineFeedCode, with IsNullOrEmpty and no
                        // trimming, so a cell holding only spaces passes as present.
                        string targetPriceTableCode = RemoveLineFeedCode(sheet.Cell(i, 1).Value.ToString());
                        if (string.IsNullOrEmpty(targetPriceTableCode))
                        {
                            DataErrors.Add($"子代価表条件シート{i}行目：代価表コードがありません。");
                        }

                        // Only 歩掛, 機械運転単価表 and 施工パッケージ map to "1", "2" and "3". Any other text,
                        // including an empty cell, leaves the type empty and is reported, whereas
                        // the 継承条件 reader stores unknown text as "0" without an error.
                        string targetPriceTableType = sheet.Cell(i, 2).Value.ToString() == "歩掛" ? "1" :
                                                     sheet.Cell(i, 2).Value.ToString() == "機械運転単価表" ? "2" :
                                                     sheet.Cell(i, 2).Value.ToString() == "施工パッケージ" ? "3" : string.Empty;
                        if (string.IsNullOrEmpty(targetPriceTableType))
                        {
                            DataErrors.Add($"子代価表条件シート{i}行目：代価表タイプが不正です。");

                        }

                        string targetConditionCode = RemoveLineFeedCode(sheet.Cell(i, 3).Value.ToString());
                        if (string.IsNullOrEmpty(targetConditionCode))
                        {
                            DataErrors.Add($"子代価表条件シート{i}行目：条件コードがありません。");
                        }

                        string targetConditionItemCode = RemoveLineFeedCode(sheet.Cell(i, 4).Value.ToString());
                        if (string.IsNullOrEmpty(targetConditionItemCode))
                        {
                            DataErrors.Add($"子代価表条件シート{i}行目：条件項目コードがありません。");
                        }

                        // 一時保存
                        var yardstickConditionDeployment = new YardstickConditionDeploymentStruct
                        {
                            TargetPriceTableCode = targetPriceTableCode,                       // A1 子代価表_代価表コード
                            TargetPriceTableType = targetPriceTableType,                       // B1 子代価表_タイプ
                            TargetConditionCode = targetConditionCode,                         // C1 子代価表_条件コード
                            TargetConditionItemCode = targetConditionItemCode,                 // D1 子代価表_条件項目コード
                            TextInputValue = sheet.Cell(i, 5).Value.ToString(),                // E1 入力値
                            BasicUnitPriceCode = RemoveLineFeedCode(sheet.Cell(i, 6).Value.ToString()),  // F1 基礎単価_コード
                            Name = sheet.Cell(i, 7).Value.ToString(),                          // G1 基礎単価_名称
                            StandardName = sheet.Cell(i, 8).Value.ToString(),                  // H1 基礎単価_規格
                            Unit = sheet.Cell(i, 9).Value.ToString(),                          // I1 基礎単価_単位
                            Quantity = TypeConverter.ConvertStringToDecimal(sheet.Cell(i, 10).Value.ToString()), // J1 基礎単価_数量
                            UnitPrice = TypeConverter.ConvertStringToDecimal(sheet.Cell(i, 11).Value.ToString())  // K1 基礎単価_単価
                        };

                        // Added even when errors were recorded above. Columns J and K have already
                        // gone through ConvertStringToDecimal, and the constructor's IsValidData
                        // step runs after this last reader returns.
                        YardstickConditionDeployments.Add(yardstickConditionDeployment);
                    }
                }
            }
        }
        #endregion
        #endregion

        #endregion


    }

}
