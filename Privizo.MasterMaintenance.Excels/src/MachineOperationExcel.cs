/*
 * Turns one machine-operation workbook into typed records, and rejects the file when its layout or
 * contents do not fit. All the work happens in the constructor. It opens the workbook and checks
 * the sheet count, the sheet names and the heading cells by position. If that check passes, it
 * calls the sheet readers in a fixed order. Each reader appends structs to its own public list,
 * and some readers also add messages to DataErrors. Once every sheet has been read, the data check
 * runs, and any failure is raised as an exception carrying the collected messages.
 */
using ClosedXML.Excel;
using Privizo.Common.Converter;
using Privizo.Common.Format;
using Privizo.Elements;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MasterMaintenance.Excels
{
    /// <summary>
    /// Loader for one machine-operation entry. A successfully constructed instance exposes the
    /// parsed sheets through its properties. Construction throws when the format or data check
    /// fails, so a caller never gets back a partly validated object.
    /// </summary>
    public class MachineOperationExcel : BaseExcel
    {
        /// <summary>
        /// Holds the single record built from the column-B values of the first sheet. It is
        /// assigned once, by ReadBaseInformationSheet.
        /// </summary>
        public MachineOperationStruct MachineOperation { get; set; }

        /// <summary>
        /// Gets one entry per remarks row that has a number or remark text. Entries keep sheet
        /// order, and the number prefix is already merged into the text.
        /// </summary>
        public List<MachineOperationRemarksStruct> MachineOperationRemarks { get; set; } = new List<MachineOperationRemarksStruct>();

        /// <summary>
        /// Gets one entry for every data row of the condition sheet, blank rows included, because
        /// that reader has no skip test.
        /// </summary>
        public List<MachineOperationConditionStruct> MachineOperationConditions { get; set; } = new List<MachineOperationConditionStruct>();

        /// <summary>
        /// Gets one entry per row of the hidden-condition sheet in which at least one of the first
        /// three columns holds non-blank text.
        /// </summary>
        public List<MachineOperationConditionDisableConditionStruct> MachineOperationConditionDisableConditions { get; set; } = new List<MachineOperationConditionDisableConditionStruct>();

        /// <summary>
        /// Gets one entry per inheritance row; a row is skipped only when all six of its columns
        /// are blank.
        /// </summary>
        public List<MachineOperationConditionInheritedConditionStruct> MachineOperationConditionInheritedConditions { get; set; } = new List<MachineOperationConditionInheritedConditionStruct>();

        /// <summary>
        /// Gets one entry per material-selection row in which the code, item code or basic unit
        /// price code column is not blank.
        /// </summary>
        public List<MachineOperationCondtionMaterialSelectionStruct> MachineOperationConditionMaterialSelections { get; set; } = new List<MachineOperationCondtionMaterialSelectionStruct>();

        /// <summary>
        /// Gets only the correction rows whose first column is empty or parses as a short. Rows
        /// with any other text are reported in DataErrors and left out.
        /// </summary>
        public List<MachineOperationCorrectionConditionStruct> MachineOperationCorrectionConditions { get; set; } = new List<MachineOperationCorrectionConditionStruct>();

        /// <summary>
        /// Gets the price table lines in sheet order, numbered 1, 2, 3 and so on. Reading stops at
        /// the first line whose number breaks that sequence.
        /// </summary>
        public List<MachineOperationUnitPriceTableConstitutionStruct> MachineOperationUnitPriceTableConstitutions { get; set; } = new List<MachineOperationUnitPriceTableConstitutionStruct>();

        /// <summary>
        /// Gets one entry per supplied-goods row. The private setter means only this class replaces
        /// the list; callers still get the list object and can change its contents.
        /// </summary>
        public List<MachineOperationSuppliedGoodsSelectionStruct> MachineOperationSuppliedGoodsSelections { get; private set; } = new List<MachineOperationSuppliedGoodsSelectionStruct>();

        /// <summary>
        /// Gets one entry per child-table condition row, including rows that produced data errors.
        /// The list stays empty when the workbook has no sheet named 子代価表条件.
        /// </summary>
        public List<MachineOperationConditionDeploymentStruct> MachineOperationConditionDeployments { get; private set; } = new List<MachineOperationConditionDeploymentStruct>();

        /// <summary>
        /// Takes the path through FilePathElement into the base class, and the base class exposes
        /// it again as ExcelFilePath. The format check, the reads and the data check all run here,
        /// in that order.
        /// </summary>
        public MachineOperationExcel(string filePath, MachineOperationExcelVersion excelVersion)
               : base(new FilePathElement(filePath), excelVersion)
        {
            // Everything is read while the workbook is open. The using block disposes of it
            // whether the constructor finishes normally or throws.
            using (var workbook = new XLWorkbook(this.ExcelFilePath.Value))
            {
                // Check.
                if (!IsValidFormat(workbook))
                {
                    // Throwing here, before any reader runs, keeps the readers from looking up
                    // sheets or cells that the layout check has not confirmed.
                    throw new Exception(GetFormatErrorString());
                }

                // Read.
                ReadBaseInformationSheet(workbook);
                ReadRemarksSheet(workbook);
                ReadConditionSheet(workbook);
                ReadConditionDisableConditionSheet(workbook);
                ReadInheritedConditionSheet(workbook);
                ReadMaterialSelectionSheet(workbook);
                ReadCorrectionConditionSheet(workbook);
                // This call and the correction and child-table readers add messages to DataErrors
                // instead of throwing, so several problems can be reported from one file.
                ReadUnitPriceTableSheet(workbook);
                ReadSuppliedGoodsSelectionSheet(workbook);
                ReadConditionDeploymentSheet(workbook);

                // Runs only after every reader has finished, so the messages the readers added are
                // in DataErrors by the time the check and the message string are built.
                if (!IsValidData())
                {
                    // Any data problem is reported as one exception, after all sheets have been
                    // processed.
                    throw new Exception(GetDataErrorString());
                }
            }
        }

        /// <summary>
        ///  Check fromat.
        /// </summary>
        /// <param name="workbook"></param>
        /// <returns></returns>
        private bool IsValidFormat(XLWorkbook workbook)
        {
            // 最後に確認するシート
            string lastCheckSheetName = "Master";

            // The 12-sheet count is tested first and ends the check early, so the positional
            // Worksheet(1) through Worksheet(12) lookups below are only reached when that count is
            // met. The twelfth sheet is only tested for its name, taken from lastCheckSheetName.
            if (!IsValidSheetCount(workbook, 12)) { return false; }

            // check
            #region Sheet1

            {
                var worksheet = workbook.Worksheet(1);
                // Sheets are checked by position (ClosedXML numbers them from 1), while the
                // readers later look them up by name. The name check at each position is what ties
                // the two together. The labels on this sheet run down column A, rows 1 to 13, and
                // their values are read from column B.
                SheetNameChecker(worksheet, "基本情報");
                FormatChecker(worksheet.Cell("A1"), "機械運転コード（内部用）");
                FormatChecker(worksheet.Cell("A2"), "機械運転コード（表示用）");
                FormatChecker(worksheet.Cell("A3"), "機械運転名称");
                FormatChecker(worksheet.Cell("A4"), "機械運転名称カナ");
                FormatChecker(worksheet.Cell("A5"), "機械運転名称別名");
                FormatChecker(worksheet.Cell("A6"), "代価表タイプ");
                FormatChecker(worksheet.Cell("A7"), "算定数量計算式");
                FormatChecker(worksheet.Cell("A8"), "単位計算式");
                FormatChecker(worksheet.Cell("A9"), "資料");
                FormatChecker(worksheet.Cell("A10"), "更新日");
                FormatChecker(worksheet.Cell("A11"), "基準書年度月");
                FormatChecker(worksheet.Cell("A12"), "単価端数計算式");
                FormatChecker(worksheet.Cell("A13"), "備考");
            }
            #endregion

            #region Sheet2

            {
                var worksheet = workbook.Worksheet(2);
                // The remarks sheet has only two headings: the number goes in column A and the
                // text in column B.
                SheetNameChecker(worksheet, "備考");
                FormatChecker(worksheet.Cell("A1"), "番号");
                FormatChecker(worksheet.Cell("B1"), "備考");
            }
            #endregion

            #region Sheet3

            {
                var worksheet = workbook.Worksheet(3);
                // Heading texts that contain "\n" must match the cell text including the line
                // break inside the cell. The same literal with a space or no break counts as a
                // different heading.
                SheetNameChecker(worksheet, "条件");
                FormatChecker(worksheet.Cell("A1"), "条件\nコード");
                FormatChecker(worksheet.Cell("B1"), "条件項目\nコード");
                FormatChecker(worksheet.Cell("C1"), "ノード");
                FormatChecker(worksheet.Cell("D1"), "親\nノード");
                FormatChecker(worksheet.Cell("E1"), "条件表示用コード");
                FormatChecker(worksheet.Cell("F1"), "条件");
                FormatChecker(worksheet.Cell("G1"), "条件別名");
                FormatChecker(worksheet.Cell("H1"), "入力タイプ");
                FormatChecker(worksheet.Cell("I1"), "選択値");
                FormatChecker(worksheet.Cell("J1"), "条件変換データ");
                FormatChecker(worksheet.Cell("K1"), "デフォルト入力値\n計算式");
                FormatChecker(worksheet.Cell("L1"), "プレースホルダ値\n計算式");
                FormatChecker(worksheet.Cell("M1"), "入力チェック\n計算式");
                FormatChecker(worksheet.Cell("N1"), "おすすめ\n計算式");
                FormatChecker(worksheet.Cell("O1"), "PDF取込マッチングしない");
                FormatChecker(worksheet.Cell("P1"), "注記");
            }
            #endregion

            #region Sheet4

            {
                var worksheet = workbook.Worksheet(4);
                // The three headings here match the three columns that
                // ReadConditionDisableConditionSheet uses both in its blank-row test and when it
                // fills each struct.
                SheetNameChecker(worksheet, "非表示条件");
                FormatChecker(worksheet.Cell("A1"), "条件\nコード");
                FormatChecker(worksheet.Cell("B1"), "条件項目\nコード");
                FormatChecker(worksheet.Cell("C1"), "条件式");
            }
            #endregion

            #region Sheet5

            {
                var worksheet = workbook.Worksheet(5);
                // The six headings match the six columns that must all be blank before
                // ReadInheritedConditionSheet skips a row.
                SheetNameChecker(worksheet, "継承条件");
                FormatChecker(worksheet.Cell("A1"), "継承元\n条件コード");
                FormatChecker(worksheet.Cell("B1"), "継承元\n条件項目コード");
                FormatChecker(worksheet.Cell("C1"), "継承先\nタイプ");
                FormatChecker(worksheet.Cell("D1"), "継承先\n代価表コード");
                FormatChecker(worksheet.Cell("E1"), "継承先\n条件コード");
                FormatChecker(worksheet.Cell("F1"), "継承先\n条件項目コード");
            }
            #endregion

            #region Sheet6

            {
                var worksheet = workbook.Worksheet(6);
                // Columns A to E line up with the five fields that ReadMaterialSelectionSheet
                // reads by column index 1 to 5.
                SheetNameChecker(worksheet, "材料選択");
                FormatChecker(worksheet.Cell("A1"), "条件\nコード");
                FormatChecker(worksheet.Cell("B1"), "条件項目\nコード");
                FormatChecker(worksheet.Cell("C1"), "基礎単価コード");
                FormatChecker(worksheet.Cell("D1"), "おすすめ\n計算式");
                FormatChecker(worksheet.Cell("E1"), "備考");
            }
            #endregion

            #region Sheet7

            {
                var worksheet = workbook.Worksheet(7);
                // Column A holds the price table line number that a correction refers to. The
                // reader accepts it as a short or as an empty cell, which becomes 0.
                SheetNameChecker(worksheet, "補正条件");
                FormatChecker(worksheet.Cell("A1"), "補正対象単価表番号");
                FormatChecker(worksheet.Cell("B1"), "補正対象基礎単価コード計算式");
                FormatChecker(worksheet.Cell("C1"), "補正コード計算式");
                FormatChecker(worksheet.Cell("D1"), "補正値計算式");
            }
            #endregion

            #region Sheet8

            {
                var worksheet = workbook.Worksheet(8);
                // The headings A to AD line up with columns 1 to 30 of ReadUnitPriceTableSheet.
                // The six aggregate flags at AF to AK are read as columns 32 to 37.
                SheetNameChecker(worksheet, "単価表");
                FormatChecker(worksheet.Cell("A1"), "単価表番号");
                FormatChecker(worksheet.Cell("B1"), "名称");
                FormatChecker(worksheet.Cell("C1"), "規格");
                FormatChecker(worksheet.Cell("D1"), "単位");
                FormatChecker(worksheet.Cell("E1"), "数量");
                FormatChecker(worksheet.Cell("F1"), "摘要");
                FormatChecker(worksheet.Cell("G1"), "参照タイプ");
                FormatChecker(worksheet.Cell("H1"), "参照コード\n計算式");
                FormatChecker(worksheet.Cell("I1"), "名称\n計算式");
                FormatChecker(worksheet.Cell("J1"), "規格\n計算式");
                FormatChecker(worksheet.Cell("K1"), "単位\n計算式");
                FormatChecker(worksheet.Cell("L1"), "非表示\n計算式");
                FormatChecker(worksheet.Cell("M1"), "数量\n入力タイプ");
                FormatChecker(worksheet.Cell("N1"), "数量\n計算式");
                FormatChecker(worksheet.Cell("O1"), "端数設定区分");
                FormatChecker(worksheet.Cell("P1"), "数値 端数処理\n計算式");
                FormatChecker(worksheet.Cell("Q1"), "単価\n入力タイプ");
                FormatChecker(worksheet.Cell("R1"), "単価\n計算式");
                FormatChecker(worksheet.Cell("S1"), "単価 端数処理\n計算式");
                FormatChecker(worksheet.Cell("T1"), "金額\n入力タイプ");
                FormatChecker(worksheet.Cell("U1"), "金額\n計算式");
                FormatChecker(worksheet.Cell("V1"), "金額 端数処理\n計算式");
                FormatChecker(worksheet.Cell("W1"), "率\n入力タイプ");
                FormatChecker(worksheet.Cell("X1"), "率\n計算式");
                FormatChecker(worksheet.Cell("Y1"), "率 端数処理\n計算式");
                FormatChecker(worksheet.Cell("Z1"), "無償貸付機械等損料額\n経費区分集計コード");
                FormatChecker(worksheet.Cell("AA1"), "無償貸付機械等損料額\n選択状態計算式");
                FormatChecker(worksheet.Cell("AB1"), "無償貸付機械等損料額\n入力タイプ");
                FormatChecker(worksheet.Cell("AC1"), "無償貸付機械等損料額\n計算式");
                FormatChecker(worksheet.Cell("AD1"), "無償貸付機械等損料額\n端数処理 計算式");
                FormatChecker(worksheet.Cell("AF1"), "集計1\n対象");
                FormatChecker(worksheet.Cell("AG1"), "集計2\n対象");
                FormatChecker(worksheet.Cell("AH1"), "集計3\n対象");
                FormatChecker(worksheet.Cell("AI1"), "集計4\n対象");
                FormatChecker(worksheet.Cell("AJ1"), "集計5\n対象");
                FormatChecker(worksheet.Cell("AK1"), "集計6\n対象");
            }
            #endregion

            #region Sheet9

            {
                var worksheet = workbook.Worksheet(9);
                // Column A holds a price table line number, which is converted to a short when the
                // sheet is read.
                SheetNameChecker(worksheet, "支給品費");
                FormatChecker(worksheet.Cell("A1"), "単価表番号");
                FormatChecker(worksheet.Cell("B1"), "支給品費\n経費区分集計コード");
                FormatChecker(worksheet.Cell("C1"), "支給品費\n選択状態計算式");
            }
            #endregion

            #region Sheet10

            {
                var worksheet = workbook.Worksheet(10);
                // This sheet is required here by position and name, even though
                // ReadConditionDeploymentSheet also handles a workbook without a sheet of this
                // name.
                SheetNameChecker(worksheet, "子代価表条件");
                FormatChecker(worksheet.Cell("A1"), "子代価表\n代価表コード");
                FormatChecker(worksheet.Cell("B1"), "子代価表\nタイプ");
                FormatChecker(worksheet.Cell("C1"), "子代価表\n条件コード");
                FormatChecker(worksheet.Cell("D1"), "子代価表\n条件項目コード");
                FormatChecker(worksheet.Cell("E1"), "入力値");
                FormatChecker(worksheet.Cell("F1"), "基礎単価\nコード");
                FormatChecker(worksheet.Cell("G1"), "基礎単価\n名称");
                FormatChecker(worksheet.Cell("H1"), "基礎単価\n規格");
                FormatChecker(worksheet.Cell("I1"), "基礎単価\n単位");
                FormatChecker(worksheet.Cell("J1"), "基礎単価\n数量");
                FormatChecker(worksheet.Cell("K1"), "基礎単価\n単価");
            }
            #endregion

            #region Sheet11

            {
                var worksheet = workbook.Worksheet(11);
                // Only the labels in A1 and A2 are compared, and this class never reads this
                // sheet.
                SheetNameChecker(worksheet, "バージョン");
                FormatChecker(worksheet.Cell("A1"), "名称");
                FormatChecker(worksheet.Cell("A2"), "バージョン");
            }
            #endregion

            #region Sheet12

            {
                var worksheet = workbook.Worksheet(12);
                // Only the name of the last sheet is checked; none of its cells are compared.
                SheetNameChecker(worksheet, lastCheckSheetName);
            }
            #endregion

            // The result depends only on whether FormatErrors holds any entry after all the checks
            // above, so every mismatch is collected before the method returns.
            if (FormatErrors.Any())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Read base information.
        /// </summary>
        /// <param name="workbook"></param>
        private void ReadBaseInformationSheet(XLWorkbook workbook)
        {
            // The sheet is looked up by name. This matches the positional sheet 1 because the
            // format check has already confirmed that name at that position.
            {
                var worksheet = workbook.Worksheet("基本情報");
                MachineOperationStruct value = new MachineOperationStruct();
                // Cell(row, column) uses 1-based numbers, so column 2 is the value column B next
                // to each label that was checked in column A.
                value.MachineOperationCode = worksheet.Cell(1, 2).Value.ToString();
                value.MachineOperationDisplayCode = worksheet.Cell(2, 2).Value.ToString();
                value.MachineOperationName = worksheet.Cell(3, 2).Value.ToString();
                value.MachineOperationNameKana = worksheet.Cell(4, 2).Value.ToString();
                value.MachineOperationNameAlias = worksheet.Cell(5, 2).Value.ToString();

                // The type text must match exactly, with no trimming. For example, 農水 gives 1, 上水
                // gives 2, and an empty cell or any other text gives 0.
                switch (worksheet.Cell(6, 2).Value.ToString())
                {
                    case "農水":
                        {
                            value.PriceTableType = 1;
                        }
                        break;

                    case "上水":
                        {
                            value.PriceTableType = 2;
                        }
                        break;

                    default:
                        {
                            value.PriceTableType = 0;
                        }
                        break;
                }

                value.QuantitySurveyFormula = worksheet.Cell(7, 2).Value.ToString();
                value.UnitFormula = worksheet.Cell(8, 2).Value.ToString();
                value.Document = worksheet.Cell(9, 2).Value.ToString();
                // DateTime.Parse throws a FormatException when the cell text is not a date. That
                // exception is not turned into a data error, so it escapes the constructor
                // directly.
                value.UpdateDate = DateTime.Parse(worksheet.Cell(10, 2).Value.ToString());
                value.StatementYearMonth = DateTime.Parse(worksheet.Cell(11, 2).Value.ToString());
                // Of the text values on this sheet, only the rounding formula goes through
                // RemoveLineFeedCode; the other texts are stored exactly as the cells give them.
                value.UnitPriceRoundFormula = RemoveLineFeedCode(worksheet.Cell(12, 2).Value.ToString());
                value.Remarks = worksheet.Cell(13, 2).Value.ToString();

                // The record is built in a local value and assigned only at the end, so
                // MachineOperation is not set if any parse above throws.
                MachineOperation = value;
            }
        }

        /// <summary>
        /// read Remarks Sheet.
        /// </summary>
        /// <param name="workbook"></param>
        private void ReadRemarksSheet(XLWorkbook workbook)
        {
            // Rows run from 2 to the last used row; row 1 is the heading row.
            {
                var worksheet = workbook.Worksheet("備考");
                // LastRowUsed is evaluated again on every pass. That is harmless, because the loop
                // only reads and never changes the sheet.
                for (int r = 1; r <= worksheet.LastRowUsed().RowNumber(); r++)
                {
                    if (r == 1) { continue; }

                    // A row is dropped only when both cells are empty after trimming. A row with
                    // just a number, or just text, still becomes an entry.
                    if (worksheet.Cell(r, 1).Value.ToString().Trim().Equals(string.Empty) &&
                        worksheet.Cell(r, 2).Value.ToString().Trim().Equals(string.Empty))
                    {
                        continue;
                    }

                    var outputors = new StringBuilder();
                    // The number prefix is added only when column A is not empty. For example, 3
                    // and "text" give "3. text", while an empty number with "text" gives just the
                    // remark text.
                    if (string.IsNullOrEmpty(worksheet.Cell(r, 1).Value.ToString()))
                    {
                        outputors.Append(RemoveLineFeedCode(worksheet.Cell(r, 2).Value.ToString()));
                    }
                    else
                    {
                        outputors.Append(worksheet.Cell(r, 1).Value.ToString() + ". ");
                        outputors.Append(RemoveLineFeedCode(worksheet.Cell(r, 2).Value.ToString()));
                    }

                    var outputor = new MachineOperationRemarksStruct();
                    outputor.Remarks = outputors.ToString();

                    // Each entry holds only the combined string; the number is not kept as a
                    // separate value.
                    this.MachineOperationRemarks.Add(outputor);
                }
            }
        }

        /// <summary>
        /// Read Condition sheet.
        /// </summary>
        /// <param name="workbook"></param>
        private void ReadConditionSheet(XLWorkbook workbook)
        {
            // Unlike the other readers, this one has no blank-row test. Every row from 2 to the
            // last used row becomes a condition, including rows whose cells are all empty.
            {
                var worksheet = workbook.Worksheet("条件");
                for (int r = 1; r <= worksheet.LastRowUsed().RowNumber(); r++)
                {
                    if (r == 1) { continue; }
                    var outputor = new MachineOperationConditionStruct();

                    outputor.ConditionCode = worksheet.Cell(r, 1).Value.ToString();
                    outputor.ConditionItemCode = worksheet.Cell(r, 2).Value.ToString();
                    // TypeConverter.ConvertStringToShort returns a short, which widens implicitly
                    // into the long Node and ParentNode fields.
                    outputor.Node = TypeConverter.ConvertStringToShort(worksheet.Cell(r, 3).Value.ToString());
                    outputor.ParentNode = TypeConverter.ConvertStringToShort(worksheet.Cell(r, 4).Value.ToString());
                    outputor.ConditionItemDisplayCode = worksheet.Cell(r, 5).Value.ToString();
                    outputor.ConditionTitle = worksheet.Cell(r, 6).Value.ToString();
                    outputor.ConditionTitleAlias = worksheet.Cell(r, 7).Value.ToString();

                    #region 入力タイプ

                    // Only these exact texts map to codes: 入力値 gives 10, 参照値 gives 30, and
                    // 参照値／数量入力 gives 31. Any other text, including one with stray spaces, gives
                    // 00.
                    switch (worksheet.Cell(r, 8).Value.ToString())
                    {
                        case "入力値":
                            {
                                outputor.InputType = "10";
                            }
                            break;

                        case "参照値":
                            {
                                outputor.InputType = "30";
                            }
                            break;

                        case "参照値／数量入力":
                            {
                                outputor.InputType = "31";
                            }
                            break;

                        default:
                            {
                                outputor.InputType = "00";
                            }
                            break;
                    }

                    #endregion

                    outputor.SelectionValue = worksheet.Cell(r, 9).Value.ToString();
                    // A null cell value gives an empty string. Otherwise the cell text is passed
                    // through VBReplaceNarrow.
                    outputor.ConditionConvertData = (worksheet.Cell(r, 10).Value == null) ? string.Empty : worksheet.Cell(r, 10).Value.ToString().VBReplaceNarrow();
                    outputor.DefaultInputValueFormula = RemoveLineFeedCode(worksheet.Cell(r, 11).Value.ToString());
                    outputor.PlaceHolderValueFormula = RemoveLineFeedCode(worksheet.Cell(r, 12).Value.ToString());
                    outputor.InputCheckFormula = RemoveLineFeedCode(worksheet.Cell(r, 13).Value.ToString());

                    #region おすすめ

                    // A single ○ mark is stored as "1". Any other content, including an empty
                    // cell, is stored as formula text after RemoveLineFeedCode.
                    if (worksheet.Cell(r, 14).Value.ToString() == "○")
                    {
                        outputor.RecommendFormula = "1";
                    }
                    else
                    {
                        outputor.RecommendFormula = RemoveLineFeedCode(worksheet.Cell(r, 14).Value.ToString());
                    }
                    #endregion

                    #region PDF取込マッチングの可否

                    // Only an exact ○ sets the flag. An empty cell or any other mark leaves PDF
                    // matching enabled.
                    if (worksheet.Cell(r, 15).Value.ToString() == "○")
                    {
                        outputor.CanNotPDFMatching = true;
                    }
                    else
                    {
                        outputor.CanNotPDFMatching = false;
                    }
                    #endregion

                    outputor.Annotation = worksheet.Cell(r, 16).Value.ToString();

                    this.MachineOperationConditions.Add(outputor);
                }
            }
        }

        /// <summary>
        /// Read ConditionDisableCondition sheet.
        /// </summary>
        /// <param name="workbook"></param>
        private void ReadConditionDisableConditionSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("非表示条件");
                for (int r = 1; r <= worksheet.LastRowUsed().RowNumber(); r++)
                {
                    if (r == 1) { continue; }
                    // The nested tests skip a row only when columns 1, 2 and 3 are all blank after
                    // trimming. Any one non-blank cell keeps the row.
                    if (worksheet.Cell(r, 1).Value.ToString().Trim().Equals(string.Empty))
                    {
                        if (worksheet.Cell(r, 2).Value.ToString().Trim().Equals(string.Empty))
                        {
                            if (worksheet.Cell(r, 3).Value.ToString().Trim().Equals(string.Empty))
                            {
                                continue;
                            }
                        }
                    }

                    var outputor = new MachineOperationConditionDisableConditionStruct();
                    outputor.DisableConditionCode = worksheet.Cell(r, 1).Value.ToString();
                    outputor.DisableConditionItemCode = worksheet.Cell(r, 2).Value.ToString();
                    // The stored code cells keep their untrimmed text; only the formula is passed
                    // through RemoveLineFeedCode.
                    outputor.DisableConditionFormula = RemoveLineFeedCode(worksheet.Cell(r, 3).Value.ToString());

                    this.MachineOperationConditionDisableConditions.Add(outputor);
                }
            }
        }

        /// <summary>
        /// Read InheritedCondition sheet.
        /// </summary>
        /// <param name="workbook"></param>
        private void ReadInheritedConditionSheet(XLWorkbook workbook)
        {
            #region Sheet5

            {
                var worksheet = workbook.Worksheet("継承条件");
                for (int r = 1; r <= worksheet.LastRowUsed().RowNumber(); r++)
                {
                    if (r == 1) { continue; }
                    // The six nested tests amount to an "all blank" check on columns 1 to 6. A row
                    // with, for example, only the type filled in is still kept, and it maps its
                    // codes to empty strings.
                    if (worksheet.Cell(r, 1).Value.ToString().Trim().Equals(string.Empty))
                    {
                        if (worksheet.Cell(r, 2).Value.ToString().Trim().Equals(string.Empty))
                        {
                            if (worksheet.Cell(r, 3).Value.ToString().Trim().Equals(string.Empty))
                            {
                                if (worksheet.Cell(r, 4).Value.ToString().Trim().Equals(string.Empty))
                                {
                                    if (worksheet.Cell(r, 5).Value.ToString().Trim().Equals(string.Empty))
                                    {
                                        if (worksheet.Cell(r, 6).Value.ToString().Trim().Equals(string.Empty))
                                        {
                                            continue;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    var outputor = new MachineOperationConditionInheritedConditionStruct();
                    outputor.ConditionCode = worksheet.Cell(r, 1).Value.ToString();
                    outputor.ConditionItemCode = worksheet.Cell(r, 2).Value.ToString();

                    #region 継承先のタイプ

                    // Exact match only: 歩掛 gives 1, 機械運転単価表 gives 2, and 施工パッケージ gives 3. Anything
                    // else, including an empty cell, gives 0.
                    switch (worksheet.Cell(r, 3).Value.ToString())
                    {
                        case "歩掛":
                            {
                                outputor.InheritedPriceTableType = "1";
                            }
                            break;

                        case "機械運転単価表":
                            {
                                outputor.InheritedPriceTableType = "2";
                            }
                            break;

                        case "施工パッケージ":
                            {
                                outputor.InheritedPriceTableType = "3";
                            }
                            break;

                        default:
                            {
                                outputor.InheritedPriceTableType = "0";
                            }
                            break;
                    }

                    #endregion

                    outputor.InheritedPriceTableCode = worksheet.Cell(r, 4).Value.ToString();
                    outputor.InheritedConditionCode = worksheet.Cell(r, 5).Value.ToString();
                    outputor.InheritedConditionItemCode = worksheet.Cell(r, 6).Value.ToString();

                    this.MachineOperationConditionInheritedConditions.Add(outputor);
                }
            }
            #endregion
        }

        /// <summary>
        /// Read MaterialSelection sheet.
        /// </summary>
        /// <param name="workbook"></param>
        private void ReadMaterialSelectionSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("材料選択");
                for (int r = 1; r <= worksheet.LastRowUsed().RowNumber(); r++)
                {
                    if (r == 1) { continue; }
                    // A row is kept when the condition code, the item code or the basic unit price
                    // code has non-blank text. The recommendation and remarks columns are not part
                    // of this test.
                    if (worksheet.Cell(r, 1).Value.ToString().Trim().Equals(string.Empty))
                    {
                        if (worksheet.Cell(r, 2).Value.ToString().Trim().Equals(string.Empty))
                        {
                            if (worksheet.Cell(r, 3).Value.ToString().Trim().Equals(string.Empty))
                            {
                                continue;
                            }
                        }
                    }

                    var ouputor = new MachineOperationCondtionMaterialSelectionStruct();

                    ouputor.ConditionCode = worksheet.Cell(r, 1).Value.ToString();
                    ouputor.ConditionItemCode = worksheet.Cell(r, 2).Value.ToString();
                    ouputor.BasicUnitPriceCode = worksheet.Cell(r, 3).Value.ToString();

                    #region おすすめ

                    // This uses the same ○ to "1" rule as the condition sheet's recommendation
                    // column. Other content is kept as formula text.
                    if (worksheet.Cell(r, 4).Value.ToString() == "○")
                    {
                        ouputor.RecommendFormula = "1";
                    }
                    else
                    {
                        ouputor.RecommendFormula = RemoveLineFeedCode(worksheet.Cell(r, 4).Value.ToString());
                    }
                    #endregion

                    ouputor.Remarks = worksheet.Cell(r, 5).Value.ToString();

                    this.MachineOperationConditionMaterialSelections.Add(ouputor);
                }
            }
        }

        /// <summary>
        /// Read CorrectionCondition sheet.
        /// </summary>
        /// <param name="workbook"></param>
        private void ReadCorrectionConditionSheet(XLWorkbook workbook)
        {
            #region Sheet7

            {
                var worksheet = workbook.Worksheet("補正条件");
                for (int r = 1; r <= worksheet.LastRowUsed().RowNumber(); r++)
                {
                    if (r == 1) { continue; }
                    // The row is skipped only when all four columns are blank after trimming,
                    // before the number in column 1 is checked.
                    if (worksheet.Cell(r, 1).Value.ToString().Trim().Equals(string.Empty))
                    {
                        if (worksheet.Cell(r, 2).Value.ToString().Trim().Equals(string.Empty))
                        {
                            if (worksheet.Cell(r, 3).Value.ToString().Trim().Equals(string.Empty))
                            {
                                if (worksheet.Cell(r, 4).Value.ToString().Trim().Equals(string.Empty))
                                {
                                    continue;
                                }
                            }
                        }
                    }

                    var outputor = new MachineOperationCorrectionConditionStruct();

                    var correctionTargetConstitutionSequence = worksheet.Cell(r, 1).Value.ToString();

                    // 空欄（補正対象単価表番号が空欄）場合、「0」とする。
                    // Ver1.0.0時点では、下記仕様は自己結合対象のExcel設計書や、
                    // 登録処理のサービスクラス大幅な変更となるため現状維持とする。
                    if (short.TryParse(correctionTargetConstitutionSequence, out short value))
                    {
                        outputor.CorrectionTargetConstitutionSequence = value;
                    }
                    else if (string.IsNullOrEmpty(correctionTargetConstitutionSequence))
                    {
                        outputor.CorrectionTargetConstitutionSequence = 0;
                    }
                    else
                    {
                        // Text that is neither empty nor a short, for example "abc", adds a
                        // message naming the sheet row. The continue then leaves that row out of
                        // the list while the following rows are still read.
                        this.DataErrors.Add($"補正条件シート{r}行目：補正対象単価表番号に数値が入力されていません。");
                        continue;
                    }

                    // These three formula columns are stored without RemoveLineFeedCode, unlike
                    // the formula columns on the other sheets.
                    outputor.CorrectionTargetBasicUnitPriceCodeFormula = worksheet.Cell(r, 2).Value.ToString();
                    outputor.CorrectionCodeFormula = worksheet.Cell(r, 3).Value.ToString();
                    outputor.CorrectionValueFormula = worksheet.Cell(r, 4).Value.ToString();

                    this.MachineOperationCorrectionConditions.Add(outputor);
                }
            }
            #endregion
        }

        /// <summary>
        /// Read UnitPriceTable sheet.
        /// </summary>
        /// <param name="workbook"></param>
        private void ReadUnitPriceTableSheet(XLWorkbook workbook)
        {
            // There is no blank-row skip here. Every row up to the last used row must carry the
            // next line number.
            {
                var worksheet = workbook.Worksheet("単価表");
                // Holds the last expected line number. The comparison below increments it in place
                // before comparing, so the first data row must be 1.
                short constitutionSequence = 0;

                for (int r = 1; r <= worksheet.LastRowUsed().RowNumber(); r++)
                {
                    if (r == 1) { continue; }

                    var outputor = new MachineOperationUnitPriceTableConstitutionStruct();

                    short row_no = TypeConverter.ConvertStringToShort(worksheet.Cell(r, 1).Value.ToString());
                    // The check compares the row's number with the counter after increment. For
                    // example, rows 2, 3 and 4 holding 1, 2 and 5 pass, pass, and then fail on
                    // sheet row 4, because 3 was expected there.
                    if (row_no != (constitutionSequence += 1))
                    {
                        this.DataErrors.Add($"単価表シート{r}行目：単価表番号が連番ではありません。");
                        // The return ends the whole sheet at the first row out of sequence. Lines
                        // already added stay in the list, and later rows are never read.
                        return;
                    }

                    outputor.ConstitutionSequence = row_no;

                    outputor.ConstitutionName = worksheet.Cell(r, 2).Value.ToString();
                    outputor.ConstitutionStandardName = worksheet.Cell(r, 3).Value.ToString();
                    outputor.Unit = worksheet.Cell(r, 4).Value.ToString();
                    outputor.Quantity = worksheet.Cell(r, 5).Value.ToString();
                    outputor.Summary = worksheet.Cell(r, 6).Value.ToString();

                    #region 参照タイプの解析

                    // Exact text match only. 見積単価 and 基礎単価 both give 10, while unknown or empty
                    // text gives 00.
                    switch (worksheet.Cell(r, 7).Value.ToString())
                    {
                        case "基礎単価":
                            {
                                outputor.ReferenceType = "10";
                            }
                            break;

                        case "歩掛":
                            {
                                outputor.ReferenceType = "20";
                            }
                            break;

                        case "機械運転単価表":
                            {
                                outputor.ReferenceType = "30";
                            }
                            break;

                        case "施工パッケージ":
                            {
                                outputor.ReferenceType = "40";
                            }
                            break;

                        case "見積単価":
                            {
                                outputor.ReferenceType = "10";
                            }
                            break;

                        default:
                            {
                                outputor.ReferenceType = "00";
                            }
                            break;
                    }

                    #endregion

                    outputor.ReferenceCodeFormula = RemoveLineFeedCode(worksheet.Cell(r, 8).Value.ToString());
                    outputor.ConstitutionNameFormula = RemoveLineFeedCode(worksheet.Cell(r, 9).Value.ToString());
                    outputor.ConstitutionStandardNameFormula = RemoveLineFeedCode(worksheet.Cell(r, 10).Value.ToString());
                    outputor.UnitFormula = RemoveLineFeedCode(worksheet.Cell(r, 11).Value.ToString());

                    #region 非表示のフォーマット

                    // The hidden column follows the ○ to "1" rule; anything else is kept as
                    // formula text.
                    if (worksheet.Cell(r, 12).Value.ToString() == "○")
                    {
                        outputor.HiddenFormula = "1";
                    }
                    else
                    {
                        outputor.HiddenFormula = RemoveLineFeedCode(worksheet.Cell(r, 12).Value.ToString());
                    }
                    #endregion

                    #region 数量

                    // Columns 13 to 16 feed the quantity part. The input type goes through
                    // ParsePriceTableInputType, and the rounding kind is parsed by
                    // ParseQuantityRoundSettingKindType.
                    outputor.MachineOperationUnitPriceTableConstitutionQuantity = new MachineOperationUnitPriceTableConstitutionQuantityStruct()
                    {
                        InputType = ParsePriceTableInputType(worksheet.Cell(r, 13).Value.ToString()),
                        Formula = RemoveLineFeedCode(worksheet.Cell(r, 14).Value.ToString()),
                        RoundSettingKind = ParseQuantityRoundSettingKindType(worksheet.Cell(r, 15).Value.ToString()),
                        RoundFormula = RemoveLineFeedCode(worksheet.Cell(r, 16).Value.ToString()),
                    };
                    #endregion

                    #region 単価

                    // The unit price (17 to 19), amount (20 to 22) and rate (23 to 25) parts each
                    // take three neighbouring columns: input type, formula and rounding formula.
                    outputor.MachineOperationUnitPriceTableConstitutionUnitPrice = new MachineOperationUnitPriceTableConstitutionUnitPriceStruct()
                    {
                        InputType = ParsePriceTableInputType(worksheet.Cell(r, 17).Value.ToString()),
                        Formula = RemoveLineFeedCode(worksheet.Cell(r, 18).Value.ToString()),
                        RoundFormula = RemoveLineFeedCode(worksheet.Cell(r, 19).Value.ToString()),
                    };
                    #endregion

                    #region 金額

                    outputor.MachineOperationUnitPriceTableConstitutionPrice = new MachineOperationUnitPriceTableConstitutionPriceStruct()
                    {
                        InputType = ParsePriceTableInputType(worksheet.Cell(r, 20).Value.ToString()),
                        Formula = RemoveLineFeedCode(worksheet.Cell(r, 21).Value.ToString()),
                        RoundFormula = RemoveLineFeedCode(worksheet.Cell(r, 22).Value.ToString()),
                    };
                    #endregion

                    #region 率

                    outputor.MachineOperationUnitPriceTableConstitutionRate = new MachineOperationUnitPriceTableConstitutionRateStruct()
                    {
                        InputType = ParsePriceTableInputType(worksheet.Cell(r, 23).Value.ToString()),
                        Formula = RemoveLineFeedCode(worksheet.Cell(r, 24).Value.ToString()),
                        RoundFormula = RemoveLineFeedCode(worksheet.Cell(r, 25).Value.ToString()),
                    };
                    #endregion

                    #region 無償貸付機械等損料額

                    // Columns 26 to 30 feed the free-loan machine cost part. Its aggregate code
                    // and selection formula also go through RemoveLineFeedCode.
                    outputor.MachineOperationFreeLoanPrice = new MachineOperationFreeLoanMachinePriceStruct()
                    {
                        ExpenseKindAggregateCode = RemoveLineFeedCode(worksheet.Cell(r, 26).Value.ToString()),
                        SelectionFormula = RemoveLineFeedCode(worksheet.Cell(r, 27).Value.ToString()),
                        InputType = ParsePriceTableInputType(worksheet.Cell(r, 28).Value.ToString()),
                        Formula = RemoveLineFeedCode(worksheet.Cell(r, 29).Value.ToString()),
                        RoundFormula = RemoveLineFeedCode(worksheet.Cell(r, 30).Value.ToString()),
                    };
                    #endregion

                    #region 集計対象

                    MachineOperationUnitPriceTableConstitutionAggregateStruct outputor2 = new MachineOperationUnitPriceTableConstitutionAggregateStruct();

                    // Columns 32 to 37, headed AF to AK, give the six flags. Each flag is true
                    // only for an exact ○ in its cell.
                    if (worksheet.Cell(r, 32).Value.ToString() == "○")
                    {
                        outputor2.Aggregate1 = true;
                    }
                    else
                    {
                        outputor2.Aggregate1 = false;
                    }

                    if (worksheet.Cell(r, 33).Value.ToString() == "○")
                    {
                        outputor2.Aggregate2 = true;
                    }
                    else
                    {
                        outputor2.Aggregate2 = false;
                    }

                    if (worksheet.Cell(r, 34).Value.ToString() == "○")
                    {
                        outputor2.Aggregate3 = true;
                    }
                    else
                    {
                        outputor2.Aggregate3 = false;
                    }

                    if (worksheet.Cell(r, 35).Value.ToString() == "○")
                    {
                        outputor2.Aggregate4 = true;
                    }
                    else
                    {
                        outputor2.Aggregate4 = false;
                    }

                    if (worksheet.Cell(r, 36).Value.ToString() == "○")
                    {
                        outputor2.Aggregate5 = true;
                    }
                    else
                    {
                        outputor2.Aggregate5 = false;
                    }

                    if (worksheet.Cell(r, 37).Value.ToString() == "○")
                    {
                        outputor2.Aggregate6 = true;
                    }
                    else
                    {
                        outputor2.Aggregate6 = false;
                    }
                    #endregion

                    // The flags are attached only after all six have been set, so every line
                    // carries a complete aggregate record.
                    outputor.MachineOperationUnitPriceTableConstitutionAggregate = outputor2;

                    this.MachineOperationUnitPriceTableConstitutions.Add(outputor);
                }
            }
        }

        /// <summary>
        /// Read SuppliedGoodsSelection sheet.
        /// </summary>
        /// <param name="workbook"></param>
        private void ReadSuppliedGoodsSelectionSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("支給品費");
                for (int r = 1; r <= worksheet.LastRowUsed().RowNumber(); r++)
                {
                    // There is no blank-row skip. Every row after the heading becomes an entry,
                    // and its column-1 text is converted by ConvertStringToShort.
                    if (r == 1) { continue; }

                    var outputor = new MachineOperationSuppliedGoodsSelectionStruct();

                    outputor.ConstitutionSequence = TypeConverter.ConvertStringToShort(worksheet.Cell(r, 1).Value.ToString());
                    outputor.ExpenseKindAggregateCode = RemoveLineFeedCode(worksheet.Cell(r, 2).Value.ToString());
                    outputor.SelectionFormula = RemoveLineFeedCode(worksheet.Cell(r, 3).Value.ToString());

                    this.MachineOperationSuppliedGoodsSelections.Add(outputor);
                }
            }
        }

        /// <summary>
        /// Read ConditionDeployment sheet（子代価表条件）.
        /// </summary>
        /// <param name="workbook"></param>
        private void ReadConditionDeploymentSheet(XLWorkbook workbook)
        {
            // 「子代価表条件」シート欄の追加.
            // 後方互換対応のため、（ワークブックに）存在するかを確認する.
            if (!workbook.Worksheets.Any(x => x.Name == $"子代価表条件"))
            {
                // A workbook without this sheet ends the read here with the list empty, and no
                // error is recorded.
                return;
            }

            {
                var worksheet = workbook.Worksheet("子代価表条件");
                // Each row is checked field by field, and a problem adds a message without
                // skipping the row. One row can therefore add up to four messages and still be
                // appended.
                for (int r = 1; r <= worksheet.LastRowUsed().RowNumber(); r++)
                {
                    if (r == 1) { continue; }

                    // 代価表コード
                    var targetPriceTableCode = RemoveLineFeedCode(worksheet.Cell(r, 1).Value.ToString());
                    // The code is passed through RemoveLineFeedCode before the emptiness test, and
                    // that result is both what gets checked and what gets stored.
                    if (string.IsNullOrEmpty(targetPriceTableCode))
                    {
                        this.DataErrors.Add($"子代価表条件シート{r}行目：代価表コードがありません。");
                    }

                    // 代価表タイプ
                    var targetPriceTableType = worksheet.Cell(r, 2).Value.ToString() switch
                    {
                        "歩掛" => "1",
                        "機械運転単価表" => "2",
                        "施工パッケージ" => "3",
                        _ => string.Empty,
                    };
                    // The switch expression uses an empty string for any unknown type, and that
                    // empty result is what marks the type as invalid. For example, a 歩掛 cell gives
                    // 1, and a typo gives an error plus an empty TargetPriceTableType.
                    if (string.IsNullOrEmpty(targetPriceTableType))
                    {
                        this.DataErrors.Add($"子代価表条件シート{r}行目：代価表タイプが不正です。");
                    }

                    // 条件コード
                    var targetConditionCode = RemoveLineFeedCode(worksheet.Cell(r, 3).Value.ToString());
                    if (string.IsNullOrEmpty(targetConditionCode))
                    {
                        this.DataErrors.Add($"子代価表条件シート{r}行目：条件コードがありません。");
                    }

                    // 条件項目コード
                    var targetConditionItemCode = RemoveLineFeedCode(worksheet.Cell(r, 4).Value.ToString());
                    if (string.IsNullOrEmpty(targetConditionItemCode))
                    {
                        this.DataErrors.Add($"子代価表条件シート{r}行目：条件項目コードがありません。");
                    }

                    // The row is appended even when the checks above added errors, so the list and
                    // DataErrors can both refer to the same sheet row.
                    MachineOperationConditionDeployments.Add(new MachineOperationConditionDeploymentStruct()
                    {
                        TargetPriceTableCode = targetPriceTableCode,
                        TargetPriceTableType = targetPriceTableType,
                        TargetConditionCode = targetConditionCode,
                        TargetConditionItemCode = targetConditionItemCode,
                        TextInputValue = worksheet.Cell(r, 5).Value.ToString(),
                        BasicUnitPriceCode = RemoveLineFeedCode(worksheet.Cell(r, 6).Value.ToString()),
                        Name = worksheet.Cell(r, 7).Value.ToString(),
                        StandardName = worksheet.Cell(r, 8).Value.ToString(),
                        Unit = worksheet.Cell(r, 9).Value.ToString(),
                        Quantity = TypeConverter.ConvertStringToDecimal(worksheet.Cell(r, 10).Value.ToString()),
                        UnitPrice = TypeConverter.ConvertStringToDecimal(worksheet.Cell(r, 11).Value.ToString()),
                    });
                }
            }
        }

        /// <summary>
        /// Parsing the Quantity round setting kind type.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static QuantityRoundSettingKindType ParseQuantityRoundSettingKindType(string value)
        {
            // Surrounding spaces are trimmed first, so " 損料 " still gives Rent. The other text
            // switches in this class compare untrimmed text.
            value = value.Trim();

            switch (value)
            {
                case "損料":
                    {
                        return QuantityRoundSettingKindType.Rent;
                    }
                case "損耗費":
                    {
                        return QuantityRoundSettingKindType.Depreciation;
                    }
                case "労務費":
                    {
                        return QuantityRoundSettingKindType.Labor;
                    }
                default:
                    {
                        // Empty or unknown text gives the Default kind, so a blank rounding-kind
                        // cell never produces a data error.
                        return QuantityRoundSettingKindType.Default;
                    }
            }
        }

        /// <summary>
        /// One row of the child-table condition sheet. The four target fields may be empty for rows
        /// that were reported in DataErrors.
        /// </summary>
        public struct MachineOperationConditionDeploymentStruct
        {
            public string TargetPriceTableCode;
            /// <summary>
            /// Holds "1", "2" or "3" from the type text, or an empty string when the text was not
            /// recognised.
            /// </summary>
            public string TargetPriceTableType;
            public string TargetConditionCode;
            public string TargetConditionItemCode;
            public string TextInputValue;
            public string BasicUnitPriceCode;
            public string Name;
            public string StandardName;
            public string Unit;
            /// <summary>
            /// Quantity and UnitPrice are converted from the cell text by
            /// TypeConverter.ConvertStringToDecimal.
            /// </summary>
            public decimal Quantity;
            public decimal UnitPrice;
        }

        /// <summary>
        /// One hidden-condition row. The formula is stored after RemoveLineFeedCode, and the two
        /// codes are stored exactly as the cells give them.
        /// </summary>
        public struct MachineOperationConditionDisableConditionStruct
        {
            public string DisableConditionFormula;
            public string DisableConditionCode;
            public string DisableConditionItemCode;
        }

        /// <summary>
        /// One inheritance row, linking a source condition to a target price table condition.
        /// InheritedPriceTableType holds "0" to "3" as mapped by the reader.
        /// </summary>
        public struct MachineOperationConditionInheritedConditionStruct
        {
            public string ConditionCode;
            public string ConditionItemCode;
            public string InheritedPriceTableType;
            public string InheritedPriceTableCode;
            public string InheritedConditionCode;
            public string InheritedConditionItemCode;
        }

        /// <summary>
        /// One row of the condition sheet, with the tree position given by Node and ParentNode.
        /// </summary>
        public struct MachineOperationConditionStruct
        {
            public string ConditionCode;
            public string ConditionItemDisplayCode;
            public string ConditionItemCode;
            /// <summary>
            /// Declared as long, although the reader fills it from a short conversion.
            /// </summary>
            public long Node;
            public long ParentNode;
            public string ConditionTitle;
            public string ConditionTitleAlias;
            /// <summary>
            /// Holds "10", "30", "31" or "00", as mapped from the input type text.
            /// </summary>
            public string InputType;
            public string SelectionValue;
            public string ConditionConvertData;
            public string DefaultInputValueFormula;
            public string PlaceHolderValueFormula;
            public string InputCheckFormula;
            /// <summary>
            /// Holds "1" for a ○ mark; otherwise it holds formula text, which may be empty.
            /// </summary>
            public string RecommendFormula;
            /// <summary>
            /// True only when column 15 held exactly ○.
            /// </summary>
            public bool CanNotPDFMatching;
            public string Annotation;
        }

        /// <summary>
        /// One material-selection row. RecommendFormula follows the same ○ to "1" rule as the
        /// condition rows.
        /// </summary>
        public struct MachineOperationCondtionMaterialSelectionStruct
        {
            public string ConditionCode;
            public string ConditionItemCode;
            public string BasicUnitPriceCode;
            public string RecommendFormula;
            public string Remarks;
        }

        public struct MachineOperationCorrectionConditionStruct
        {
            /// <summary>
            /// A price table line number, or 0 when the cell was empty.
            /// </summary>
            public short CorrectionTargetConstitutionSequence;
            public string CorrectionTargetBasicUnitPriceCodeFormula;
            public string CorrectionCodeFormula;
            public string CorrectionValueFormula;
        }

        /// <summary>
        /// The free-loan machine cost settings of one price table line, read from columns 26 to 30.
        /// </summary>
        public struct MachineOperationFreeLoanMachinePriceStruct
        {
            public string ExpenseKindAggregateCode;
            public string SelectionFormula;
            public string InputType;
            public string Formula;
            public string RoundFormula;
        }

        /// <summary>
        /// Holds the combined remark, with the "number. " prefix when one was given.
        /// </summary>
        public struct MachineOperationRemarksStruct
        {
            public string Remarks;
        }

        /// <summary>
        /// The basic details from the first sheet. Both dates are parsed with DateTime.Parse.
        /// </summary>
        public struct MachineOperationStruct
        {
            public string MachineOperationCode;
            public string MachineOperationDisplayCode;
            public string MachineOperationName;
            public string MachineOperationNameKana;
            public string MachineOperationNameAlias;
            /// <summary>
            /// Holds 1 for 農水, 2 for 上水, and 0 for any other text.
            /// </summary>
            public short PriceTableType;
            public string QuantitySurveyFormula;
            public string UnitFormula;
            public string Document;
            public DateTime UpdateDate;
            public DateTime StatementYearMonth;
            public string UnitPriceRoundFormula;
            public string Remarks;
        }

        /// <summary>
        /// One supplied-goods row, tied to a price table line by its number.
        /// </summary>
        public struct MachineOperationSuppliedGoodsSelectionStruct
        {
            public short ConstitutionSequence;
            public string ExpenseKindAggregateCode;
            public string SelectionFormula;
        }

        /// <summary>
        /// The six aggregate flags of one price table line, each set only by a ○ in columns 32 to
        /// 37.
        /// </summary>
        public struct MachineOperationUnitPriceTableConstitutionAggregateStruct
        {
            public bool Aggregate1;
            public bool Aggregate2;
            public bool Aggregate3;
            public bool Aggregate4;
            public bool Aggregate5;
            public bool Aggregate6;
        }

        public struct MachineOperationUnitPriceTableConstitutionPriceStruct
        {
            public string InputType;
            public string Formula;
            public string RoundFormula;
        }

        /// <summary>
        /// The quantity settings of one price table line. It is the only part that also carries a
        /// rounding kind, which is parsed with trimming.
        /// </summary>
        public struct MachineOperationUnitPriceTableConstitutionQuantityStruct
        {
            public string InputType;
            public string Formula;
            public QuantityRoundSettingKindType RoundSettingKind;
            public string RoundFormula;
        }

        public struct MachineOperationUnitPriceTableConstitutionRateStruct
        {
            public string InputType;
            public string Formula;
            public string RoundFormula;
        }

        /// <summary>
        /// One price table line. ConstitutionSequence runs 1, 2, 3 and so on in sheet order, as
        /// enforced by the reader.
        /// </summary>
        public struct MachineOperationUnitPriceTableConstitutionStruct
        {
            public short ConstitutionSequence;
            public string ConstitutionName;
            public string ConstitutionStandardName;
            public string Unit;
            /// <summary>
            /// Quantity is kept as cell text here, while the numeric settings for quantity live in
            /// the nested quantity struct.
            /// </summary>
            public string Quantity;
            public string Summary;
            /// <summary>
            /// Holds "10", "20", "30", "40" or "00"; "10" comes from both 基礎単価 and 見積単価.
            /// </summary>
            public string ReferenceType;
            public string ReferenceCodeFormula;
            public string ConstitutionNameFormula;
            public string ConstitutionStandardNameFormula;
            public string UnitFormula;
            public string HiddenFormula;
            public MachineOperationUnitPriceTableConstitutionQuantityStruct MachineOperationUnitPriceTableConstitutionQuantity;
            public MachineOperationUnitPriceTableConstitutionUnitPriceStruct MachineOperationUnitPriceTableConstitutionUnitPrice;
            public MachineOperationUnitPriceTableConstitutionPriceStruct MachineOperationUnitPriceTableConstitutionPrice;
            public MachineOperationUnitPriceTableConstitutionRateStruct MachineOperationUnitPriceTableConstitutionRate;
            public MachineOperationFreeLoanMachinePriceStruct MachineOperationFreeLoanPrice;
            public MachineOperationUnitPriceTableConstitutionAggregateStruct MachineOperationUnitPriceTableConstitutionAggregate;
        }

        /// <summary>
        /// The unit price settings of one price table line, from columns 17 to 19.
        /// </summary>
        public struct MachineOperationUnitPriceTableConstitutionUnitPriceStruct
        {
            public string InputType;
            public string Formula;
            public string RoundFormula;
        }
    }
}
