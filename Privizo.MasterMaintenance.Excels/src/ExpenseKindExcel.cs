/*
 * Loads one expense-kind master workbook with ClosedXML into this object's struct property, its
 * lists and its nullable rounding-formula property. The constructor first checks the layout of all
 * twelve sheets by position, sheet name and fixed header text, and throws with the format error
 * text if any check fails. Only then does it run the sheet readers in a fixed order, each filling
 * its own property. Readers do not stop on bad cell data but append messages to the shared
 * DataErrors list, and the constructor throws with the data error text once the workbook is
 * closed. The construction-cost type sheet is not stored: the constitution reader uses it to map
 * type names to codes and to limit how many rows may use each type.
 */
using ClosedXML.Excel;
using Privizo.Common.Converter;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MasterMaintenance.Excels
{
    /// <summary>
    /// 経費区分Excel情報を保持するクラス
    /// </summary>
    public class ExpenseKindExcel : BaseExcel
    {
        /// <summary>
        /// 経費区分情報
        /// </summary>
        public struct ExpenseKindStruct
        {
            /// <summary> 経費区分コード（内部用） </summary>
            public string ExpenseKindCode;

            /// <summary>経費区分コード（表示用）</summary>
            public string ExpenseKindDisplayCode;

            /// <summary>経費区分名称</summary>
            public string ExpenseKindName;

            /// <summary>経費区分名称カナ</summary>
            public string ExpenseKindNameKana;

            /// <summary>経費区分名称別名</summary>
            public string ExpenseKindNameAlias;

            /// <summary>経費区分名称正規表現(PDF)</summary>
            public string ExpenseKindNameRegex;

            /// <summary>経費区分規格名称</summary>
            public string ExpenseKindStandardName;

            /// <summary>工期計算方法</summary>
            public short WorkPeriodCalculationMethod;

            /// <summary>資料</summary>
            public string Document;

            /// <summary>適用年版開始(PDF)</summary>
            public DateTime ApplicableYearVersionStartDate;

            /// <summary>適用年版終了(PDF)</summary>
            public DateTime ApplicableYearVersionEndDate;

            /// <summary>更新日</summary>
            public DateTime UpdateDate;

            /// <summary>コメント</summary>
            public string Remarks;

            /// <summary> 発注元付随情報特定文字列 </summary>
            public string OrderingSourceAncillaryInformation;
        }

        /// <summary>経費区分備考情報</summary>
        public struct ExpenseKindRemarksStruct
        {
            /// <summary>備考</summary>
            public string Remarks;
        }

        /// <summary>経費区分条件情報</summary>
        public struct ExpenseKindConditionStruct
        {
            /// <summary>条件コード</summary>
            public string ConditionCode;

            /// <summary>条件項目コード</summary>
            public string ConditionItemCode;

            /// <summary>ノード</summary>
            public long Node;

            /// <summary>親ノード</summary>
            public long ParentNode;

            /// <summary>条件</summary>
            public string ConditionTitle;

            /// <summary>条件別名</summary>
            public string ConditionTitleAlias;

            /// <summary> 条件正規表現</summary>
            public string ConditionTitleRegex;

            /// <summary>入力タイプ</summary>
            public string InputType;

            /// <summary>選択値</summary>
            public string SelectionValue;

            /// <summary>デフォルト入力値</summary>
            public string DefaultInputValueFormula;

            /// <summary>プレースホルダ値</summary>
            public string PlaceHolderValueFormula;

            /// <summary>入力チェック計算式</summary>
            public string InputCheckFormula;

            /// <summary>おすすめ</summary>
            public string RecommendFormula;

            /// <summary>PDF取込マッチングしない</summary>
            public bool CanNotPDFMatching;

            /// <summary>注記</summary>
            public string Annotation;
        }

        /// <summary>経費区分条件非表示条件情報を参照するクラス</summary>
        public struct ExpenseKindConditionDisableConditionStruct
        {
            /// <summary>条件式</summary>
            public string DisableConditionFormula;

            /// <summary>条件コード</summary>
            public string DisableConditionCode;

            /// <summary>条件項目コード</summary>
            public string DisableConditionItemCode;
        }

        /// <summary>経費区分構成情報を保持するクラス</summary>
        public struct ExpenseKindConstitutionStruct
        {
            /// <summary>項目番号</summary>
            public short ConstitutionSequence;

            /// <summary>項目コード</summary>
            public string ExpenseKindItemCode;

            /// <summary> 項目レベル</summary>
            public short ExpenseKindItemLevel;

            /// <summary> 項目名称</summary>
            public string ExpenseKindItemName;

            /// <summary> 工事費構成分類</summary>
            public ConstructionCostConstitutionType ConstructionCostConstitutionType;

            /// <summary>合算時足算</summary>
            public CombineType CombineAdditionTargetType;

            /// <summary>施工箇所点在みなし採用行</summary>
            public bool IsDeemedAssignLine;

            /// <summary>住宅営善単独列を参照</summary>
            public bool IsReferSingleColumn;

            /// <summary>編集可否</summary>
            public ExpenseItemEditableType EditableType;

            /// <summary>主たる工種（単独）の時</summary>
            public bool IsHiddenReportMainAreaItem;

            /// <summary>主たる工種でない時</summary>
            public bool IsHiddenReportNotMainAreaItem;

            /// <summary>非表示計算式</summary>
            public string HiddenFormula;

            /// <summary>計算式</summary>
            public string Formula;

            /// <summary>端数処理計算式</summary>
            public string RoundFormula;

            /// <summary>コメント計算式</summary>
            public string CommentFormula;

            /// <summary> コメント端数処理計算式</summary>
            public string CommentRoundFormula;

            /// <summary>工事価格調整影響順計算式</summary>
            public string ConstructionPriceAdjustmentSequenceFormula;

            /// <summary>工事価格調整最低割合</summary>
            public decimal ConstructionPriceAdjustmentMinimumLimit;

            /// <summary>備考</summary>
            public string Remarks;
        }

        /// <summary>経費区分集計情報を保持するクラス</summary>
        public struct ExpenseKindAggregateStruct
        {
            /// <summary>経費区分集計コード</summary>
            public string ExpenseKindAggregateCode;

            /// <summary>経費区分集計名所</summary>
            public string ExpenseKindAggregateName;
        }

        /// <summary>経費区分適応工種情報を保持するクラス</summary>
        public struct ExpenseKindApplicationTypeStruct
        {
            /// <summary>工種名称</summary>
            public string ApplicationTypeName;
        }

        /// <summary>経費区分ランダム係数情報</summary>
        public struct ExpenseKindRandomCoefficientStruct
        {
            /// <summary>ランダム係数</summary>
            public decimal Coefficient;
        }

        /// <summary>経費区分最低制限価値端数処理情報</summary>
        public struct ExpenseKindLimitPriceRoundFormulaStruct
        {
            /// <summary>端数計算式</summary>
            public string RoundFormula;
        }

        /// <summary>経費区分情報</summary>
        public ExpenseKindStruct ExpenseKind { get; set; }

        /// <summary>経費区分備考情報</summary>
        public List<ExpenseKindRemarksStruct> ExpenseKindRemarks { get; set; } = new List<ExpenseKindRemarksStruct>();

        /// <summary>経費区分条件情報</summary>
        public List<ExpenseKindConditionStruct> ExpenseKindConditions { get; set; } = new List<ExpenseKindConditionStruct>();

        /// <summary>経費区分非表示条件情報</summary>
        public List<ExpenseKindConditionDisableConditionStruct> ExpenseKindConditionDisableConditions { get; set; } = new List<ExpenseKindConditionDisableConditionStruct>();

        /// <summary>経費区分構成情報</summary>
        public List<ExpenseKindConstitutionStruct> ExpenseKindConstitutions { get; set; } = new List<ExpenseKindConstitutionStruct>();

        /// <summary>経費区分集計情報</summary>
        public List<ExpenseKindAggregateStruct> ExpenseKindAggregates { get; set; } = new List<ExpenseKindAggregateStruct>();

        /// <summary>経費区分適用工種情報</summary>
        public List<ExpenseKindApplicationTypeStruct> ExpenseKindApplicationTypes { get; set; } = new List<ExpenseKindApplicationTypeStruct>();

        /// <summary>経費区分ランダム係数情報</summary>
        public List<ExpenseKindRandomCoefficientStruct> ExpenseKindRandomCoefficients { get; } = new List<ExpenseKindRandomCoefficientStruct>();

        /// <summary>経費区分最低制限価格端数処理情報</summary>
        public ExpenseKindLimitPriceRoundFormulaStruct? ExpenseKindLimitPriceRoundFormula { get; set; }

        /// <summary>経費区分Excelファイルデータを保持するクラス</summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="excelVersion">Excelファイルバージョン</param>
        public ExpenseKindExcel(string filePath, ExpenseKindExcelVersion excelVersion) : base(new FilePathElement(filePath), excelVersion)
        {
            // The workbook stays open only for the format check and the reads, so the using block
            // disposes it even when a check throws. Everything is copied into this object's
            // properties before the block ends.
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                // Readers open sheets by name and read fixed cells, so layout must be confirmed
                // before any of them runs. A workbook that fails here never reaches the readers,
                // and none of their data errors are collected.
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                // Readers run in this order and each fills a separate property. The constitution
                // reader depends only on the workbook, because it reads the construction-cost type
                // sheet itself rather than relying on an earlier reader.
                this.ReadBaseInformationSheet(workbook);
                this.ReadRemarksSheet(workbook);
                this.ReadConditionSheet(workbook);
                this.ReadConditionDisableConditionSheet(workbook);
                this.ReadConstitutionSheet(workbook);
                this.ReadExpenseKindAggregateSheet(workbook);
                this.ReadExpenseKindApplicationTypeSheet(workbook);
                this.ReadExpenseKindRandomCoefficientSheet(workbook);
                this.ReadExpenseKindLimitPriceRoundFormulaSheet(workbook);
            }

            // Runs after the using block, so validation sees only the data already copied out.
            // Data errors collected by the readers (bad regex, unknown or duplicated
            // construction-cost types, bad random coefficients) take effect here rather than at
            // the row where they were found.
            if (!IsValidData())
            {
                throw new Exception(GetDataErrorString());
            }
        }

        /// <summary>フォーマットチェック</summary>
        /// <param name="workBook">Excelワークブック</param>
        /// <returns>true：フォーマットが正しい場合、false：フォーマットが不正な場合</returns>
        private bool IsValidFormat(XLWorkbook workbook)
        {
            // Returns before any Worksheet(index) call, so a workbook with the wrong sheet count
            // never has its sheets indexed. The later blocks check sheets 1 to 12 by position,
            // which together with the name checks fixes both the order and the names of the
            // sheets.
            if (!IsValidSheetCount(workbook, 12))
            {
                return false;
            }

            {
                // Labels for the basic-information sheet run down column A in rows 1 to 13.
                // ReadBaseInformationSheet reads the matching values from column B of the same
                // rows, so a label row and its value row must stay paired.
                var sheet = workbook.Worksheet(1);
                SheetNameChecker(sheet, "基本情報");

                this.FormatChecker(sheet.Cell("A1"), "経費区分コード（内部用）");
                this.FormatChecker(sheet.Cell("A2"), "経費区分名称");
                this.FormatChecker(sheet.Cell("A3"), "経費区分名称カナ");
                this.FormatChecker(sheet.Cell("A4"), "経費区分名称別名");
                this.FormatChecker(sheet.Cell("A5"), "経費区分名称正規表現(PDF)");
                this.FormatChecker(sheet.Cell("A6"), "経費区分規格名称");
                this.FormatChecker(sheet.Cell("A7"), "工期計算方法");
                this.FormatChecker(sheet.Cell("A8"), "資料");
                this.FormatChecker(sheet.Cell("A9"), "適用年版開始(PDF)");
                this.FormatChecker(sheet.Cell("A10"), "適用年版終了(PDF)");
                this.FormatChecker(sheet.Cell("A11"), "更新日");
                this.FormatChecker(sheet.Cell("A12"), "コメント");
                this.FormatChecker(sheet.Cell("A13"), "発注元付随情報特定文字列");
            }

            {
                var sheet = workbook.Worksheet(2);
                SheetNameChecker(sheet, "備考");
                this.FormatChecker(sheet.Cell("A1"), "番号");
                this.FormatChecker(sheet.Cell("B1"), "備考");
            }

            {
                // The expected header text includes embedded "\n" line breaks, so a header cell
                // must contain the same in-cell line breaks to match, not just the same words.
                var sheet = workbook.Worksheet(3);
                SheetNameChecker(sheet, "条件");
                this.FormatChecker(sheet.Cell("A1"), "条件\nコード");
                this.FormatChecker(sheet.Cell("B1"), "条件項目\nコード");
                this.FormatChecker(sheet.Cell("C1"), "ノード");
                this.FormatChecker(sheet.Cell("D1"), "親\nノード");
                this.FormatChecker(sheet.Cell("E1"), "条件");
                this.FormatChecker(sheet.Cell("F1"), "条件別名");
                this.FormatChecker(sheet.Cell("G1"), "条件正規表現（PDF）");
                this.FormatChecker(sheet.Cell("H1"), "入力タイプ");
                this.FormatChecker(sheet.Cell("I1"), "選択値");
                this.FormatChecker(sheet.Cell("J1"), "デフォルト入力値");
                this.FormatChecker(sheet.Cell("K1"), "プレースホルダ値");
                this.FormatChecker(sheet.Cell("L1"), "入力チェック\n計算式");
                this.FormatChecker(sheet.Cell("M1"), "おすすめ");
                this.FormatChecker(sheet.Cell("N1"), "PDF取込マッチングしない");
                this.FormatChecker(sheet.Cell("O1"), "注記");
            }

            {
                var sheet = workbook.Worksheet(4);
                SheetNameChecker(sheet, "非表示条件");
                this.FormatChecker(sheet.Cell("A1"), "条件\nコード");
                this.FormatChecker(sheet.Cell("B1"), "条件項目\nコード");
                this.FormatChecker(sheet.Cell("C1"), "条件式");
            }

            {
                // The 22 headers A to V give the column order that ReadConstitutionSheet walks
                // with its running column index. Inserting or reordering a column here requires
                // the same change in the reader's sequence of columnIndex++ reads.
                var sheet = workbook.Worksheet(5);
                SheetNameChecker(sheet, "構成");
                this.FormatChecker(sheet.Cell("A1"), "項目番号");
                this.FormatChecker(sheet.Cell("B1"), "項目コード");
                this.FormatChecker(sheet.Cell("C1"), "項目レベル\n（指定なしは0）");
                this.FormatChecker(sheet.Cell("D1"), "項目名称");
                this.FormatChecker(sheet.Cell("E1"), "工事費構成分類");
                this.FormatChecker(sheet.Cell("F1"), "合算時足算\n案分なし");
                this.FormatChecker(sheet.Cell("G1"), "合算時足算\n案分あり");
                this.FormatChecker(sheet.Cell("H1"), "合算時足算\n単純足算");
                this.FormatChecker(sheet.Cell("I1"), "施工箇所点在\nみなし採用行");
                this.FormatChecker(sheet.Cell("J1"), "住宅営繕\n単独列を参照行");
                this.FormatChecker(sheet.Cell("K1"), "編集可否\n経費詳細");
                this.FormatChecker(sheet.Cell("L1"), "編集可否\n逆計算");
                this.FormatChecker(sheet.Cell("M1"), "帳票で非表示\n主たる工種（単独）の時");
                this.FormatChecker(sheet.Cell("N1"), "帳票で非表示\n主たる工種でない時");
                this.FormatChecker(sheet.Cell("O1"), "非表示\n計算式");
                this.FormatChecker(sheet.Cell("P1"), "計算式");
                this.FormatChecker(sheet.Cell("Q1"), "端数処理\n計算式");
                this.FormatChecker(sheet.Cell("R1"), "コメント計算式");
                this.FormatChecker(sheet.Cell("S1"), "コメント端数処理\n計算式");
                this.FormatChecker(sheet.Cell("T1"), "工事価格調整影響順\n計算式");
                this.FormatChecker(sheet.Cell("U1"), "工事価格調整最低割合");
                this.FormatChecker(sheet.Cell("V1"), "備考");
            }

            {
                var sheet = workbook.Worksheet(6);
                SheetNameChecker(sheet, "経費区分集計");
                this.FormatChecker(sheet.Cell("A1"), "経費区分集計\nコード");
                this.FormatChecker(sheet.Cell("B1"), "経費区分集計\n名称");
            }

            {
                // The construction-cost type sheet must carry the six reserved rows 2 to 7 with
                // exactly this code, name and behaviour text, plus the notes in column E.
                // User-defined types can only follow below them, because ReadConstitutionTypeSheet
                // reads every row from 2 to the last used row.
                var sheet = workbook.Worksheet(7);
                SheetNameChecker(sheet, "工事費構成分類");
                this.FormatChecker(sheet.Cell("A1"), "コード");
                this.FormatChecker(sheet.Cell("B1"), "工事費構成分類名");
                this.FormatChecker(sheet.Cell("C1"), "重複チェック振る舞い");
                this.FormatChecker(sheet.Cell("A2"), "1");
                this.FormatChecker(sheet.Cell("B2"), "直接工事費");
                this.FormatChecker(sheet.Cell("C2"), "1つだけ必須");
                this.FormatChecker(sheet.Cell("E2"), "・黄色のセルははシステム予約域なので変更不可");
                this.FormatChecker(sheet.Cell("A3"), "2");
                this.FormatChecker(sheet.Cell("B3"), "工事価格");
                this.FormatChecker(sheet.Cell("C3"), "1つだけ必須");
                this.FormatChecker(sheet.Cell("E3"), "・重複するコード・分類名は使用不可");
                this.FormatChecker(sheet.Cell("A4"), "900");
                this.FormatChecker(sheet.Cell("B4"), "空行");
                this.FormatChecker(sheet.Cell("C4"), "0以上");
                this.FormatChecker(sheet.Cell("E4"), "・振る舞いを設定しない場合「0または1」として処理する");
                this.FormatChecker(sheet.Cell("A5"), "7025");
                this.FormatChecker(sheet.Cell("B5"), "算定基礎額");
                this.FormatChecker(sheet.Cell("C5"), "0または1");
                this.FormatChecker(sheet.Cell("A6"), "7030");
                this.FormatChecker(sheet.Cell("B6"), "最低制限価格（最大）");
                this.FormatChecker(sheet.Cell("C6"), "0または1");
                this.FormatChecker(sheet.Cell("A7"), "7040");
                this.FormatChecker(sheet.Cell("B7"), "最低制限価格（最小）");
                this.FormatChecker(sheet.Cell("C7"), "0または1");
            }

            {
                var sheet = workbook.Worksheet(8);
                SheetNameChecker(sheet, "適用工種一覧");
                this.FormatChecker(sheet.Cell("A1"), "工種名称（PDF）");
            }

            {
                var sheet = workbook.Worksheet(9);
                SheetNameChecker(sheet, "ランダム係数リスト");
                this.FormatChecker(sheet.Cell("A1"), "ランダム係数");
            }

            {
                var sheet = workbook.Worksheet(10);
                SheetNameChecker(sheet, "最低制限価格端数処理設定");
                this.FormatChecker(sheet.Cell("A1"), "端数計算式");
            }

            {
                // The version sheet and the "Master" sheet are only checked for layout and name
                // here. None of the readers in this class reads data from them.
                var sheet = workbook.Worksheet(11);
                SheetNameChecker(sheet, "バージョン");
                this.FormatChecker(sheet.Cell("A1"), "名称");
                this.FormatChecker(sheet.Cell("A2"), "バージョン");
            }

            {
                var sheet = workbook.Worksheet(12);
                SheetNameChecker(sheet, "Master");
            }

            // The result depends only on whether FormatErrors holds any entry after every check
            // above. Each check is still run even after one has failed, so the error text can list
            // all layout problems at once.
            return !FormatErrors.Any();
        }

        /// <summary>基本情報シートを読み込む</summary>
        /// <param name="workbook">Excelワークブック</param>
        private void ReadBaseInformationSheet(XLWorkbook workbook)
        {
            {
                // Every value comes from column B of rows 1 to 13, paired with the labels checked
                // in column A. ExpenseKindDisplayCode is not assigned by this reader, so it keeps
                // the struct's default value.
                var sheet = workbook.Worksheet("基本情報");
                var expenseKind = new ExpenseKindStruct();

                expenseKind.ExpenseKindCode = sheet.Cell(1, 2).Value.ToString();
                expenseKind.ExpenseKindName = sheet.Cell(2, 2).Value.ToString();
                expenseKind.ExpenseKindNameKana = sheet.Cell(3, 2).Value.ToString();
                expenseKind.ExpenseKindNameAlias = sheet.Cell(4, 2).Value.ToString();
                expenseKind.ExpenseKindNameRegex = sheet.Cell(5, 2).Value.ToString();

                // A bad pattern is recorded with the sheet name, and reading goes on with the
                // pattern stored as typed. The constructor then fails at IsValidData instead of
                // here.
                if (!IsCheckRegexPattern(expenseKind.ExpenseKindNameRegex))
                {
                    this.DataErrors.Add("経費区分名称正規表現エラー：" + expenseKind.ExpenseKindNameRegex + " 基本情報シート");
                }

                expenseKind.ExpenseKindStandardName = sheet.Cell(6, 2).Value.ToString();

                // Maps the label text to a stored number: "日数" gives 1, "月数" gives 2 and "開札日と終了日"
                // gives 3. Any other text, including an empty cell, gives 0 with no error
                // recorded.
                if (sheet.Cell(7, 2).Value.ToString() == "日数")
                {
                    expenseKind.WorkPeriodCalculationMethod = 1;
                }
                else if (sheet.Cell(7, 2).Value.ToString() == "月数")
                {
                    expenseKind.WorkPeriodCalculationMethod = 2;
                }
                else if (sheet.Cell(7, 2).Value.ToString() == "開札日と終了日")
                {
                    expenseKind.WorkPeriodCalculationMethod = 3;
                }
                else
                {
                    expenseKind.WorkPeriodCalculationMethod = 0;
                }

                expenseKind.Document = sheet.Cell(8, 2).Value.ToString();
                // DateTime.Parse throws on text it cannot read as a date. Unlike the regex check,
                // a bad date therefore ends the constructor at once with that exception rather
                // than adding an entry to DataErrors.
                expenseKind.ApplicableYearVersionStartDate = DateTime.Parse(sheet.Cell(9, 2).Value.ToString());
                expenseKind.ApplicableYearVersionEndDate = DateTime.Parse(sheet.Cell(10, 2).Value.ToString());
                expenseKind.UpdateDate = DateTime.Parse(sheet.Cell(11, 2).Value.ToString());
                expenseKind.Remarks = sheet.Cell(12, 2).Value.ToString();
                expenseKind.OrderingSourceAncillaryInformation = sheet.Cell(13, 2).Value.ToString();

                // The struct is built locally and assigned as a whole, because ExpenseKind is a
                // property that returns a copy of the struct, so its fields cannot be set through
                // it one at a time.
                this.ExpenseKind = expenseKind;
            }
        }

        /// <summary>備考シートを読み込む</summary>
        /// <param name="workbook">Excelワークブック</param>
        private void ReadRemarksSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("備考");
                // Row 1 holds the headers and is skipped inside the loop. Data rows run up to the
                // last used row, so blank rows between filled ones are reached and must be
                // filtered out.
                for (var rowIndex = 1; rowIndex <= sheet.LastRowUsed().RowNumber(); rowIndex++)
                {
                    if (rowIndex == 1)
                    {
                        continue;
                    }

                    // A row is dropped only when both columns are blank after trimming. A row with
                    // only a number, or only text, still produces an entry.
                    if (sheet.Cell(rowIndex, 1).Value.ToString().Trim().Equals(string.Empty) && sheet.Cell(rowIndex, 2).Value.ToString().Trim().Equals(string.Empty))
                    {
                        continue;
                    }

                    var remarks = new StringBuilder();

                    // The number column is tested without trimming here, unlike the blank-row test
                    // above. For example, A="3" and B="text" gives "3. text", and an empty A with
                    // B="text" gives "text". An A cell holding only spaces still takes the else
                    // branch and puts those spaces before ". ".
                    if (string.IsNullOrEmpty(sheet.Cell(rowIndex, 1).Value.ToString()))
                    {
                        remarks.Append(RemoveLineFeedCode(sheet.Cell(rowIndex, 2).Value.ToString()));
                    }
                    else
                    {
                        remarks.Append(sheet.Cell(rowIndex, 1).Value.ToString());
                        remarks.Append(". ");
                        remarks.Append(RemoveLineFeedCode(sheet.Cell(rowIndex, 2).Value.ToString()));
                    }

                    var expenseKindRemarks = new ExpenseKindRemarksStruct();

                    expenseKindRemarks.Remarks = remarks.ToString();

                    this.ExpenseKindRemarks.Add(expenseKindRemarks);
                }
            }
        }

        /// <summary>条件シートを読み込む</summary>
        /// <param name="workbook">Excelワークブック</param>
        private void ReadConditionSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("条件");
                // Unlike the remarks reader, this loop has no blank-row skip: every row from 2 to
                // the last used row adds one condition, with empty strings for its empty cells.
                for (var rowIndex = 1; rowIndex <= sheet.LastRowUsed().RowNumber(); rowIndex++)
                {
                    if (rowIndex == 1)
                    {
                        continue;
                    }

                    var expenseKindCondition = new ExpenseKindConditionStruct();

                    expenseKindCondition.ConditionCode = sheet.Cell(rowIndex, 1).Value.ToString();
                    expenseKindCondition.ConditionItemCode = sheet.Cell(rowIndex, 2).Value.ToString();
                    // Node and parent node are read through ConvertStringToShort and widened into
                    // the long fields. The parent value is stored as given, with no check that it
                    // matches another row's node.
                    expenseKindCondition.Node = TypeConverter.ConvertStringToShort(sheet.Cell(rowIndex, 3).Value.ToString());
                    expenseKindCondition.ParentNode = TypeConverter.ConvertStringToShort(sheet.Cell(rowIndex, 4).Value.ToString());
                    expenseKindCondition.ConditionTitle = sheet.Cell(rowIndex, 5).Value.ToString();
                    expenseKindCondition.ConditionTitleAlias = sheet.Cell(rowIndex, 6).Value.ToString();
                    expenseKindCondition.ConditionTitleRegex = sheet.Cell(rowIndex, 7).Value.ToString();

                    if (!IsCheckRegexPattern(expenseKindCondition.ConditionTitleRegex))
                    {
                        // The message includes the 1-based sheet row, which is the same number the
                        // user sees in Excel because rowIndex counts from the header row.
                        this.DataErrors.Add($"条件正規表現エラー：{expenseKindCondition.ConditionTitleRegex} 条件シート {rowIndex}行目");
                    }

                    // Only the exact text "入力値" gives input type "10". Every other value,
                    // including blank, gives "00".
                    if (sheet.Cell(rowIndex, 8).Value.ToString() == "入力値")
                    {
                        expenseKindCondition.InputType = "10";
                    }
                    else
                    {
                        expenseKindCondition.InputType = "00";
                    }

                    expenseKindCondition.SelectionValue = sheet.Cell(rowIndex, 9).Value.ToString();
                    expenseKindCondition.DefaultInputValueFormula = RemoveLineFeedCode(sheet.Cell(rowIndex, 10).Value.ToString());
                    expenseKindCondition.PlaceHolderValueFormula = RemoveLineFeedCode(sheet.Cell(rowIndex, 11).Value.ToString());
                    expenseKindCondition.InputCheckFormula = RemoveLineFeedCode(sheet.Cell(rowIndex, 12).Value.ToString());

                    // A "○" mark is stored as the formula "1". Any other text is kept as a formula
                    // after RemoveLineFeedCode, and an empty cell stays an empty string.
                    if (sheet.Cell(rowIndex, 13).Value.ToString() == "○")
                    {
                        expenseKindCondition.RecommendFormula = "1";
                    }
                    else
                    {
                        expenseKindCondition.RecommendFormula = RemoveLineFeedCode(sheet.Cell(rowIndex, 13).Value.ToString());
                    }

                    // Only an exact "○" sets the flag. Any other mark or text leaves it false
                    // without recording an error.
                    if (sheet.Cell(rowIndex, 14).Value.ToString() == "○")
                    {
                        expenseKindCondition.CanNotPDFMatching = true;
                    }
                    else
                    {
                        expenseKindCondition.CanNotPDFMatching = false;
                    }

                    expenseKindCondition.Annotation = sheet.Cell(rowIndex, 15).Value.ToString();

                    this.ExpenseKindConditions.Add(expenseKindCondition);
                }
            }
        }

        /// <summary>非表示条件シートを読み込む</summary>
        /// <param name="workbook">Excelワークブック</param>
        private void ReadConditionDisableConditionSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("非表示条件");
                for (var rowIndex = 1; rowIndex <= sheet.LastRowUsed().RowNumber(); rowIndex++)
                {
                    if (rowIndex == 1)
                    {
                        continue;
                    }

                    // A row is skipped only when code, item code and formula are all blank after
                    // trimming. A row with just a formula is kept with empty codes.
                    if (sheet.Cell(rowIndex, 1).Value.ToString().Trim().Equals(string.Empty) && sheet.Cell(rowIndex, 2).Value.ToString().Trim().Equals(string.Empty) && sheet.Cell(rowIndex, 3).Value.ToString().Trim().Equals(string.Empty))
                    {
                        continue;
                    }

                    var expenseKindConditionDisableCondition = new ExpenseKindConditionDisableConditionStruct();

                    expenseKindConditionDisableCondition.DisableConditionCode = sheet.Cell(rowIndex, 1).Value.ToString();
                    expenseKindConditionDisableCondition.DisableConditionItemCode = sheet.Cell(rowIndex, 2).Value.ToString();
                    expenseKindConditionDisableCondition.DisableConditionFormula = RemoveLineFeedCode(sheet.Cell(rowIndex, 3).Value.ToString());

                    this.ExpenseKindConditionDisableConditions.Add(expenseKindConditionDisableCondition);
                }
            }
        }

        /// <summary>工事費構成分類シートを読み込む</summary>
        /// <param name="workbook">Excelワークブック</param>
        /// <returns>工事費構成分類情報</returns>
        private static IDictionary<string, (int code, string withOutPolicy)> ReadConstitutionTypeSheet(XLWorkbook workbook, List<string> err)
        {
            // The table is keyed by type name and maps each name to its numeric code and its
            // duplicate-check behaviour text. Callers look types up by the name typed in the
            // constitution sheet.
            var d = new Dictionary<string, (int code, string withOutPolicy)>();
            {
                var sheet = workbook.Worksheet("工事費構成分類");
                // Starts at row 2 and reads every row up to the last used one, the reserved rows 2
                // to 7 included. GetValue<int> on column A needs a cell ClosedXML can read as an
                // integer.
                for (var rowIndex = 2; rowIndex <= sheet.LastRowUsed().RowNumber(); rowIndex++)
                {
                    var (code, name, policy) = (
                        sheet.Cell(rowIndex, 1).GetValue<int>(),
                        sheet.Cell(rowIndex, 2).GetValue<string>(),
                        sheet.Cell(rowIndex, 3).GetValue<string>());
                    // Applies the rule stated in the sheet's note: a row with no behaviour text is
                    // treated as "0または1".
                    if (string.IsNullOrEmpty(policy))
                        policy = "0または1";
                    // Both the name and the code must be unique. For example, a new row named
                    // "工事価格", or a new row reusing code 900, records an error with its row number.
                    if (d.ContainsKey(name) || d.Values.Any(x => x.code == code))
                        err.Add($"工事費構成分類シートに重複するコード・名称があってはいけません。行={rowIndex} コード={code} 名称={name}");
                    // On a duplicate name, the first row keeps its entry and the later row is
                    // ignored. On a duplicate code with a new name, the row is still added after
                    // the error above.
                    if (!d.ContainsKey(name))
                        d.Add(name, (code, policy));
                }

                return d;
            }
        }

        /// <summary>
        /// Maps each constitution row to a struct using the construction-cost type table, and then
        /// checks how many rows use each type against that type's behaviour text.
        /// </summary>
        private void ReadConstitutionSheet(XLWorkbook workbook)
        {
            var tab = ReadConstitutionTypeSheet(workbook, this.DataErrors);
            // Adds the "未設定" name with code 0 and behaviour "0以上", so it is accepted as a type
            // name and is exempt from the count check below. Dictionary.Add throws if the type
            // sheet already has a row named "未設定", so that name must not appear there.
            tab.Add(
                "未設定",
                (0, "0以上"));

            {
                var sheet = workbook.Worksheet("構成");
                // Reads from row 2 to the last used row with no blank-row skip, so each row in
                // that range becomes one constitution entry and takes part in the type counts
                // below.
                for (var rowIndex = 2; rowIndex <= sheet.LastRowUsed().RowNumber(); rowIndex++)
                {
                    var expenseKindConstitution = new ExpenseKindConstitutionStruct();
                    // One running index walks the columns A to V in the order fixed by the format
                    // check. Every read below, including those inside the local functions,
                    // advances it by exactly one, so their order must match the header order.
                    var columnIndex = 1;

                    expenseKindConstitution.ConstitutionSequence = TypeConverter.ConvertStringToShort(sheet.Cell(rowIndex, columnIndex++).Value.ToString());
                    expenseKindConstitution.ExpenseKindItemCode = sheet.Cell(rowIndex, columnIndex++).Value.ToString();
                    expenseKindConstitution.ExpenseKindItemLevel = TypeConverter.ConvertStringToShort(sheet.Cell(rowIndex, columnIndex++).Value.ToString());
                    expenseKindConstitution.ExpenseKindItemName = sheet.Cell(rowIndex, columnIndex++).Value.ToString();

                    var tname = sheet.Cell(rowIndex, columnIndex++).Value.ToString();
                    expenseKindConstitution.ConstructionCostConstitutionType = ConstructionCostConstitutionType.Empty;
                    // A name found in the table sets the type from its code. A blank cell keeps
                    // Empty with no error. A name that is not blank and not in the table keeps
                    // Empty and records an error.
                    if (tab.TryGetValue(tname, out var pref))
                    {
                        expenseKindConstitution.ConstructionCostConstitutionType = (ConstructionCostConstitutionType)pref.code;
                    }
                    else if (!string.IsNullOrWhiteSpace(tname))
                    {
                        this.DataErrors.Add($"工事費構成分類シートに定義されていない工事費構成分類タイプがあります。行={rowIndex} 工事費構成分類タイプ={tname}");
                    }

                    CombineType combineType = CombineType.None;

                    // The local function captures rowIndex, columnIndex and combineType. Each call
                    // reads the next column and moves past it whether or not that cell is marked.
                    void AddCombineType(CombineType type)
                    {
                        if (sheet.Cell(rowIndex, columnIndex++).Value.ToString() == "○")
                        {
                            combineType |= type;
                        }
                    }

                    // Columns F, G and H are read in this order. For example, "○" in F and H with
                    // G empty gives NoProrate | Addition, and no marks leave None.
                    AddCombineType(CombineType.NoProrate);
                    AddCombineType(CombineType.Prorate);
                    AddCombineType(CombineType.Addition);
                    expenseKindConstitution.CombineAdditionTargetType = combineType;

                    if (sheet.Cell(rowIndex, columnIndex++).Value.ToString() == "○")
                    {
                        expenseKindConstitution.IsDeemedAssignLine = true;
                    }
                    else
                    {
                        expenseKindConstitution.IsDeemedAssignLine = false;
                    }

                    if (sheet.Cell(rowIndex, columnIndex++).Value.ToString() == "○")
                    {
                        expenseKindConstitution.IsReferSingleColumn = true;
                    }
                    else
                    {
                        expenseKindConstitution.IsReferSingleColumn = false;
                    }

                    // Columns K and L are combined with the same pattern as the combine flags. For
                    // example, "○" in L only gives InverseCalculation.
                    ExpenseItemEditableType editableType = ExpenseItemEditableType.None;

                    void AddEditableType(ExpenseItemEditableType type)
                    {
                        if (sheet.Cell(rowIndex, columnIndex++).Value.ToString() == "○")
                        {
                            editableType |= type;
                        }
                    }

                    AddEditableType(ExpenseItemEditableType.ExpenseDetails);
                    AddEditableType(ExpenseItemEditableType.InverseCalculation);
                    expenseKindConstitution.EditableType = editableType;

                    if (sheet.Cell(rowIndex, columnIndex++).Value.ToString() == "○")
                    {
                        expenseKindConstitution.IsHiddenReportMainAreaItem = true;
                    }
                    else
                    {
                        expenseKindConstitution.IsHiddenReportMainAreaItem = false;
                    }

                    if (sheet.Cell(rowIndex, columnIndex++).Value.ToString() == "○")
                    {
                        expenseKindConstitution.IsHiddenReportNotMainAreaItem = true;
                    }
                    else
                    {
                        expenseKindConstitution.IsHiddenReportNotMainAreaItem = false;
                    }

                    // In column O a "○" is stored as the formula "1". Any other text is stored as
                    // a formula after RemoveLineFeedCode.
                    var workFormulaValue = sheet.Cell(rowIndex, columnIndex++).Value.ToString();
                    if (workFormulaValue == "○")
                    {
                        expenseKindConstitution.HiddenFormula = "1";
                    }
                    else
                    {
                        expenseKindConstitution.HiddenFormula = RemoveLineFeedCode(workFormulaValue);
                    }

                    // Columns P to T are all stored as text after RemoveLineFeedCode. They are not
                    // parsed or checked at this point.
                    expenseKindConstitution.Formula = RemoveLineFeedCode(sheet.Cell(rowIndex, columnIndex++).Value.ToString());
                    expenseKindConstitution.RoundFormula = RemoveLineFeedCode(sheet.Cell(rowIndex, columnIndex++).Value.ToString());
                    expenseKindConstitution.CommentFormula = RemoveLineFeedCode(sheet.Cell(rowIndex, columnIndex++).Value.ToString());
                    expenseKindConstitution.CommentRoundFormula = RemoveLineFeedCode(sheet.Cell(rowIndex, columnIndex++).Value.ToString());

                    var workConstructionPriceAdjustmentSequenceFormulaValue = sheet.Cell(rowIndex, columnIndex++).Value.ToString();
                    expenseKindConstitution.ConstructionPriceAdjustmentSequenceFormula = RemoveLineFeedCode(workConstructionPriceAdjustmentSequenceFormulaValue);

                    var workConstructionPriceAdjustmentMinimumLimitValue = sheet.Cell(rowIndex, columnIndex++).Value.ToString();
                    // An empty cell in column U gives zero. Any other text goes to decimal.Parse,
                    // which throws on text that is not a number, so that case ends the constructor
                    // instead of being recorded in DataErrors.
                    expenseKindConstitution.ConstructionPriceAdjustmentMinimumLimit = string.IsNullOrEmpty(workConstructionPriceAdjustmentMinimumLimitValue) ? decimal.Zero : decimal.Parse(workConstructionPriceAdjustmentMinimumLimitValue);

                    expenseKindConstitution.Remarks = sheet.Cell(rowIndex, columnIndex++).Value.ToString();

                    this.ExpenseKindConstitutions.Add(expenseKindConstitution);
                }

                // 値のチェック
                foreach (var pair in tab)
                {
                    var (code, policy) = pair.Value;
                    // Types marked "0以上", including the added "未設定", may appear any number of
                    // times and are not counted.
                    if (policy == "0以上")
                        continue;
                    var typeval = (ConstructionCostConstitutionType)code;
                    // Counts rows by converting the table's code into the enum. Rows whose type
                    // cell was blank or unknown hold Empty, so they are counted only under a table
                    // entry whose code converts to that same value.
                    var cnt = this.ExpenseKindConstitutions.Count(x => x.ConstructionCostConstitutionType == typeval);
                    // Two or more uses is an error for both "0または1" and "1つだけ必須". The else branch
                    // catches only the missing case: for example, no "直接工事費" row gives "1つ必要",
                    // while two such rows give only the "複数" message.
                    if (cnt >= 2)
                        this.DataErrors.Add($"工事費構成分類タイプに「{pair.Key}」を複数設定できません。");
                    else if (policy == "1つだけ必須" && cnt != 1)
                        this.DataErrors.Add($"工事費構成分類タイプに「{pair.Key}」は1つ必要です。");
                }
            }
        }

        /// <summary>経費区分集計シートを読み込む</summary>
        /// <param name="workbook">Excelワークブック</param>
        private void ReadExpenseKindAggregateSheet(XLWorkbook workbook)
        {
            {
                // Skips the header row, and skips any data row whose code and name are both blank
                // after trimming. A row with only one of the two filled still becomes an entry.
                var sheet = workbook.Worksheet("経費区分集計");
                for (var rowIndex = 1; rowIndex <= sheet.LastRowUsed().RowNumber(); rowIndex++)
                {
                    if (rowIndex == 1)
                    {
                        continue;
                    }

                    if (sheet.Cell(rowIndex, 1).Value.ToString().Trim().Equals(string.Empty) && sheet.Cell(rowIndex, 2).Value.ToString().Trim().Equals(string.Empty))
                    {
                        continue;
                    }

                    var expenseKindAggregate = new ExpenseKindAggregateStruct();

                    expenseKindAggregate.ExpenseKindAggregateCode = sheet.Cell(rowIndex, 1).Value.ToString();
                    expenseKindAggregate.ExpenseKindAggregateName = sheet.Cell(rowIndex, 2).Value.ToString();

                    this.ExpenseKindAggregates.Add(expenseKindAggregate);
                }
            }
        }

        /// <summary>適用工種一覧シートを読み込む</summary>
        /// <param name="workbook">Excelワークブック</param>
        private void ReadExpenseKindApplicationTypeSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("適用工種一覧");
                // Every row from 2 to the last used row adds an entry, so a blank row in that
                // range adds an empty type name.
                for (var rowIndex = 1; rowIndex <= sheet.LastRowUsed().RowNumber(); rowIndex++)
                {
                    if (rowIndex == 1)
                    {
                        continue;
                    }

                    var expenseKindApplicationType = new ExpenseKindApplicationTypeStruct();

                    expenseKindApplicationType.ApplicationTypeName = sheet.Cell(rowIndex, 1).Value.ToString();

                    this.ExpenseKindApplicationTypes.Add(expenseKindApplicationType);
                }
            }
        }

        /// <summary>ランダム係数リストシートを読み込む</summary>
        /// <param name="workbook">Excelワークブック</param>
        private void ReadExpenseKindRandomCoefficientSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("ランダム係数リスト");
                var lastRowNumber = sheet.LastRowUsed().RowNumber();
                // When only the header exists, the reader returns before the count check at the
                // end, so an empty list records no error here.
                if (lastRowNumber < 2)
                {
                    return;
                }

                // Every row is checked and then added, even after an error. A bad row therefore
                // also becomes the "previous" value for the next row's descending-order check.
                for (var rowIndex = 2; rowIndex <= lastRowNumber; rowIndex++)
                {
                    var work = sheet.Cell(rowIndex, 1).Value.ToString();
                    // The checks that follow do not stop at the first error. For example, an empty
                    // cell records this error, then the parse error, then the "0以下" error, because
                    // the failed parse leaves the value at 0.
                    if (string.IsNullOrEmpty(work))
                    {
                        this.DataErrors.Add($"値が入力されていません。 [ランダム係数リスト]シート, {rowIndex}行目");
                    }

                    var workDecimal = 0m;
                    if (!decimal.TryParse(work, out workDecimal))
                    {
                        this.DataErrors.Add($"有効な数値が入力されていません。 [ランダム係数リスト]シート, {rowIndex}行目, 入力値：{work}");
                    }

                    if (workDecimal <= 0)
                    {
                        this.DataErrors.Add($"0以下の数値は不可です。 [ランダム係数リスト]シート, {rowIndex}行目, 入力値：{work}");
                    }

                    // Each value must be strictly smaller than the one added just before it. For
                    // example, 1.2 in row 2 and 1.2 in row 3 gives "2～3行目", and so does 1.1
                    // followed by 1.3.
                    if (this.ExpenseKindRandomCoefficients.Any() && this.ExpenseKindRandomCoefficients.Last().Coefficient <= workDecimal)
                    {
                        this.DataErrors.Add($"数値が降順で入力されていません。 [ランダム係数リスト]シート, {rowIndex - 1}～{rowIndex}行目");
                    }

                    var expenseKindRandomCoefficient = new ExpenseKindRandomCoefficientStruct();
                    expenseKindRandomCoefficient.Coefficient = workDecimal;
                    this.ExpenseKindRandomCoefficients.Add(expenseKindRandomCoefficient);
                }

                // Fewer than two entries is an error. A sheet with one value in row 2 adds one
                // entry and records this message.
                if (this.ExpenseKindRandomCoefficients.Count() < 2)
                {
                    this.DataErrors.Add("リスト内容が1つしかありません。 [ランダム係数リスト]シート");
                }
            }
        }

        /// <summary>最低制限価格端数処理設定シートを読み込む</summary>
        /// <param name="workbook">Excelワークブック</param>
        private void ReadExpenseKindLimitPriceRoundFormulaSheet(XLWorkbook workbook)
        {
            {
                var sheet = workbook.Worksheet("最低制限価格端数処理設定");
                // The formula is read from B1, beside the header checked in A1. It is kept as
                // typed, without RemoveLineFeedCode.
                var roundFormula = sheet.Cell(1, 2).Value.ToString();
                // When B1 is empty, the property stays null, which marks that no rounding formula
                // is set. Otherwise it holds a struct with the cell text.
                if (!string.IsNullOrEmpty(roundFormula))
                {
                    var expenseKindLimitPriceRoundFormula = new ExpenseKindLimitPriceRoundFormulaStruct();
                    expenseKindLimitPriceRoundFormula.RoundFormula = roundFormula;
                    this.ExpenseKindLimitPriceRoundFormula = expenseKindLimitPriceRoundFormula;
                }
            }
        }
    }
}
