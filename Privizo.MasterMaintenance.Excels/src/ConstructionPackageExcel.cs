/*
 * Reads a construction package workbook with ClosedXML and loads it into in-memory structs and
 * lists, one struct or list per worksheet. The constructor opens the file and first checks the
 * sheet count and the fixed header cells. If that check fails it throws with the format errors.
 * Otherwise it calls each Read…Sheet method in a fixed order and throws again if data validation
 * fails. The readers skip header rows, turn Japanese labels into code strings and strip hyphens or
 * line feeds from formula cells; some of them record row problems in DataErrors without stopping.
 * The 構成比表 reader walks a variable number of condition columns, then a fixed block of 61 value
 * columns through a shared ref offset.
 */
using ClosedXML.Excel;
using Privizo.Common.Format;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using System;
using System.Linq;
using System.Collections.Generic;
using Privizo.Types;
using Privizo.Common.Converter;
using Privizo.Elements;
namespace Privizo.MasterMaintenance.Excels
{
    /// <summary>
    /// 施工パッケージデータを読み込み
    /// </summary>
    public class ConstructionPackageExcel : BaseExcel
    {
        #region 構造体
        /// <summary>
        /// One record from the 基本情報 sheet: the values in column B of rows 1 to 11, in the same
        /// order as the labels checked in A1 to A11. UpdateDate and StatementYearMonth are produced
        /// by DateTime.Parse, not copied as text.
        /// </summary>
        public struct ConstructionPackageStruct
        {
            public string ConstructionPackageCode;
            public string ConstructionPackageDisplayCode;
            public string ConstructionPackageName;
            public string ConstructionPackageNameKana;
            public string ConstructionPackageNameAlias;
            public string Unit;
            public string Document;
            public DateTime UpdateDate;
            public DateTime StatementYearMonth;
            public string UnitPriceRoundFormula;
            public string Remarks;
        }
        /// <summary>
        /// One entry per non-blank row of the 備考 sheet, with the number from column A and the text
        /// from column B already joined into a single string.
        /// </summary>
        public struct ConstructionPackageRemarksStruct 
        {
            public string Remarks;
        }
        /// <summary>
        /// One entry per row of the 条件 sheet below the header. Blank rows are not skipped, so empty
        /// rows inside the used range still produce entries with empty strings.
        /// </summary>
        public struct ConstructionPackageConditionStruct
        {
            public string ConditionCode;
            public string ConditionItemDisplayCode;
            public string ConditionItemCode;
            /// <summary>
            /// Node and ParentNode are read from columns C and D through
            /// TypeConverter.ConvertStringToShort and stored in long fields.
            /// </summary>
            public long Node;
            public long ParentNode;
            public string ConditionTitle;
            public string ConditionTitleAlias;
            /// <summary>
            /// Holds a code string mapped from the label in column H, not the label itself; see
            /// ReadConditionSheet for the mapping.
            /// </summary>
            public string InputType;
            public string SelectionValue;
            public string ConditionConvertData;
            public string DefaultInputValueFormula;
            public string PlaceHolderValueFormula;
            public string InputCheckFormula;
            public string RecommendFormula;
            /// <summary>
            /// True only when column O holds exactly ○; any other content, including a blank cell,
            /// gives false.
            /// </summary>
            public bool CanNotPDFMatching;
            public string Annotation;

        }
        /// <summary>
        /// One entry per non-blank row of the 非表示条件 sheet; columns A, B and C fill the code, the
        /// item code and the formula, in that order.
        /// </summary>
        public struct ConstructionPackageConditionDisableConditionStruct 
        {
            public string DisableConditionFormula;
            public string DisableConditionCode;
            public string DisableConditionItemCode;
        }
        /// <summary>
        /// One entry per non-blank row of the 継承条件 sheet; InheritedPriceTableType is a code string
        /// derived from the label in column C.
        /// </summary>
        public struct ConstructionPackageConditionInheritedConditionStruct 
        {
            public string ConditionCode;
            public string ConditionItemCode;
            public string InheritedPriceTableType;
            public string InheritedPriceTableCode;
            public string InheritedConditionCode;
            public string InheritedConditionItemCode;
        }
        /// <summary>
        /// One entry per 材料選択 row whose first three columns are not all blank; RecommendFormula
        /// follows the same ○ rule as the 条件 sheet.
        /// </summary>
        public struct ConstructionPackageCondtionMaterialSelectionStruct
        {
            public string ConditionCode;
            public string ConditionItemCode;
            public string BasicUnitPriceCode;
            public string RecommendFormula;
            public string Remarks;
        }
        /// <summary>
        /// One entry per accepted 補正条件 row. CorrectionTargetConstitutionSequence is 0 when column A
        /// is empty; otherwise it is the numeric value of the parsed detail type cast to short.
        /// </summary>
        public struct ConstructionPackageCorrectionConditionStruct
        {
            public short CorrectionTargetConstitutionSequence;
            public string CorrectionTargetBasicUnitPriceCodeFormula;
            public string CorrectionCodeFormula;
            public string CorrectionValueFormula;
        }
        /// <summary>
        /// One entry per data row of 構成比表, from row 5 onward. The value fields are filled in
        /// declaration order from consecutive columns after the condition block, so reordering the
        /// reads in ReadContitutionRateTableSheet would move every later field by one or more
        /// columns.
        /// </summary>
        public struct ConstructionPackageContitutionRateTableStruct
        {
            /// <summary>
            /// 1-based position among the data rows. Every row from 5 up to the last used row
            /// counts, including blank ones.
            /// </summary>
            public long Sequence;
            /// <summary>
            /// Condition selections for this row: one entry per condition column not marked ○ in
            /// row 2, or several entries when the title contains @.
            /// </summary>
            public List<ConstructionPackageConditionPathStruct> ConstructionPackageConditions;
            public string StandardUnitPrice;
            public string MachineLaborMaterialConstitutionRateK;
            public string MachineLaborMaterialConstitutionRateK1;
            public string MachineLaborMaterialConstitutionRateK2;
            public string MachineLaborMaterialConstitutionRateK3;
            public string MachineLaborMaterialConstitutionRateR;
            public string MachineLaborMaterialConstitutionRateR1;
            public string MachineLaborMaterialConstitutionRateR2;
            public string MachineLaborMaterialConstitutionRateR3;
            public string MachineLaborMaterialConstitutionRateR4;
            public string MachineLaborMaterialConstitutionRateZ;
            public string MachineLaborMaterialConstitutionRateZ1;
            public string MachineLaborMaterialConstitutionRateZ2;
            public string MachineLaborMaterialConstitutionRateZ3;
            public string MachineLaborMaterialConstitutionRateZ4;
            public string MachineLaborMaterialConstitutionRateS;
            public string RepresentativeMachineLaborMaterialStandardNameK1;
            public string RepresentativeMachineLaborMaterialStandardNameK2;
            public string RepresentativeMachineLaborMaterialStandardNameK3;
            public string RepresentativeMachineLaborMaterialStandardNameR1;
            public string RepresentativeMachineLaborMaterialStandardNameR2;
            public string RepresentativeMachineLaborMaterialStandardNameR3;
            public string RepresentativeMachineLaborMaterialStandardNameR4;
            public string RepresentativeMachineLaborMaterialStandardNameZ1;
            public string RepresentativeMachineLaborMaterialStandardNameZ2;
            public string RepresentativeMachineLaborMaterialStandardNameZ3;
            public string RepresentativeMachineLaborMaterialStandardNameZ4;
            public string RepresentativeMachineLaborMaterialStandardNameS;
            /// <summary>
            /// Adjustment takes the KRZS pair in columns AM and AN of the default layout. The
            /// suffixed adjustments follow in K, K1 … Z4, S order, two columns each.
            /// </summary>
            public ConstructionPackageAdjustmentStruct Adjustment;
            public ConstructionPackageAdjustmentStruct AdjustmentK;
            public ConstructionPackageAdjustmentStruct AdjustmentK1;
            public ConstructionPackageAdjustmentStruct AdjustmentK2;
            public ConstructionPackageAdjustmentStruct AdjustmentK3;
            public ConstructionPackageAdjustmentStruct AdjustmentR;
            public ConstructionPackageAdjustmentStruct AdjustmentR1;
            public ConstructionPackageAdjustmentStruct AdjustmentR2;
            public ConstructionPackageAdjustmentStruct AdjustmentR3;
            public ConstructionPackageAdjustmentStruct AdjustmentR4;
            public ConstructionPackageAdjustmentStruct AdjustmentZ;
            public ConstructionPackageAdjustmentStruct AdjustmentZ1;
            public ConstructionPackageAdjustmentStruct AdjustmentZ2;
            public ConstructionPackageAdjustmentStruct AdjustmentZ3;
            public ConstructionPackageAdjustmentStruct AdjustmentZ4;
            public ConstructionPackageAdjustmentStruct AdjustmentS;
            public string Remarks;
        }
        /// <summary>
        /// One entry per row of the 代表機労材規格 sheet from row 3 onward; ReferenceType is a code string
        /// mapped from the label in column C.
        /// </summary>
        public struct ConstructionPackageRepresentativeMachineLaborMaterialStandardStruct
        {
            public string ConstitutionItemKey;
            public string RepresentativeMachineLaborMaterialStandardName;
            public string ReferenceType;
            public string StandardAreaReferenceCodeFormula;
            public string StandardAreaUnitPriceFormula;
            public string StandardAreaUnitPriceRoundFormula;
            public string EstimateAreaReferenceCodeFormula;
            public string EstimateAreaUnitPriceFormula;
            public string EstimateAreaUnitPriceRoundFormula;
            public string ExpenseKindAggregateCode;
            public string SelectionFormula;
        }
        /// <summary>
        /// One entry per data row of 無償貸付機械等評価額. The key, the name and FormulaType can be carried
        /// down from earlier rows when their own cells are empty.
        /// </summary>
        public struct ConstructionPackageFreeLoanMachineValuationStruct 
        {
            public string ConstitutionItemKey;
            public string RepresentativeMachineLaborMaterialStandardName;
            /// <summary>
            /// 1 to 5 when the label in column C is recognised; otherwise the default 0 stays in
            /// place and an error is recorded.
            /// </summary>
            public short FormulaType;
            public long FormulaSequence;
            public string Formula;
            public string RoundFormula;
        }
        /// <summary>
        /// One entry per row of 支給品費 after the header; blank rows are included.
        /// </summary>
        public struct ConstructionPackageSuppliedGoodsSelectionStruct
        {
            public string ConstitutionItemKey;
            public string RepresentativeMachineLaborMaterialStandardName;
            public string ExpenseKindAggregateCode;
            public string SelectionFormula;
        }
        /// <summary>
        /// One entry per row of the optional 子代価表条件 sheet. A row with missing codes or an unknown
        /// type is still stored, and the error is recorded separately in DataErrors.
        /// </summary>
        public struct ConstructionPackageConditionDeploymentStruct 
        {
            public string TargetPriceTableCode;
            public string TargetPriceTableType;
            public string TargetConditionCode;
            public string TargetConditionItemCode;
            public string TextInputValue;
            public string BasicUnitPriceCode;
            public string Name;
            public string StandardName;
            public string Unit;
            public decimal Quantity;
            public decimal UnitPrice;
        }
        /// <summary>
        /// Ratio pair for one constitution component. Each part defaults to 1 when its cell is
        /// blank, so an empty pair reads as 1/1.
        /// </summary>
        public struct ConstructionPackageAdjustmentStruct 
        {
            public decimal AdjustmentDenominator;
            public decimal AdjustmentNumerator;
        }
        /// <summary>
        /// ConditionItemCode is set only for condition columns marked △ in row 2. Other columns
        /// leave it null and supply only the title.
        /// </summary>
        public struct ConstructionPackageConditionPathStruct 
        {
            public string ConditionCode;
            public string ConditionItemCode;
            public string ConditionItemTitle;
        }
        #endregion
        #region 定数
        /// <summary>
        /// Last column of 構成比表 in the default layout: ten condition columns A–J, then 標準単価 in K,
        /// through 備考 in BS, which is column 71.
        /// </summary>
        const int RATE_TABLE_SHEET_DEFAULT_COLUMN_COUNT = 71;
        /// <summary>
        /// Number of condition columns, A through J, in the default 構成比表 layout.
        /// </summary>
        const int RATE_TABLE_SHEET_DEFAULT_CONDITION_COUNT = 10;
        #endregion
        #region 項目
        // 基本情報
        public ConstructionPackageStruct ConstructionPackage { get; set; }
        // 備考
        public List<ConstructionPackageRemarksStruct> ConstructionPackageRemarks { get; set; } = new List<ConstructionPackageRemarksStruct>();
        // 条件
        public List<ConstructionPackageConditionStruct> ConstructionPackageConditions { get; set; } = new List<ConstructionPackageConditionStruct>();
        // 条件非表示
        public List<ConstructionPackageConditionDisableConditionStruct> ConstructionPackageConditionDisableConditions { get; set; } = new List<ConstructionPackageConditionDisableConditionStruct>();
        // 継承条件
        public List<ConstructionPackageConditionInheritedConditionStruct> ConstructionPackageConditionInheritedConditions { get; set; } = new List<ConstructionPackageConditionInheritedConditionStruct>();
        // 材料選択条件
        public List<ConstructionPackageCondtionMaterialSelectionStruct> ConstructionPackageConditionMaterialSelections { get; set; } = new List<ConstructionPackageCondtionMaterialSelectionStruct>();
        // 補正条件
        public List<ConstructionPackageCorrectionConditionStruct> ConstructionPackageCorrectionConditions { get; set; } = new List<ConstructionPackageCorrectionConditionStruct>();
        // 構成比表
        public List<ConstructionPackageContitutionRateTableStruct> ConstructionPackageContitutionRateTables { get; set; } = new List<ConstructionPackageContitutionRateTableStruct>();
        // 代表機労材規格
        public List<ConstructionPackageRepresentativeMachineLaborMaterialStandardStruct> ConstructionPackageRepresentativeMachineLaborMaterialStandards { get; set; } = new List<ConstructionPackageRepresentativeMachineLaborMaterialStandardStruct>();
        // 無償貸付機械等評価額
        public List<ConstructionPackageFreeLoanMachineValuationStruct> ConstructionPackageFreeLoanMachineValuations { get; set; } = new List<ConstructionPackageFreeLoanMachineValuationStruct>();
        // 支給品費
        public List<ConstructionPackageSuppliedGoodsSelectionStruct> ConstructionPackageSuppliedGoodsSelections { get; private set; } = new List<ConstructionPackageSuppliedGoodsSelectionStruct>();
        // 子代価表条件
        public List<ConstructionPackageConditionDeploymentStruct> ConstructionPackageConditionDeployments { get; private set; } = new List<ConstructionPackageConditionDeploymentStruct>();
        #endregion
        #region 初期化
        /// <summary>
        /// Loads everything eagerly. Each sheet is read and copied into the structs and lists
        /// before the using block disposes the workbook, so the object keeps no workbook open
        /// afterwards. It throws Exception with the GetFormatErrorString text before any reading
        /// when the layout check fails, and with the GetDataErrorString text after reading when
        /// IsValidData fails. Exceptions from DateTime.Parse or decimal.Parse inside the readers
        /// also leave the constructor unhandled.
        /// </summary>
        public ConstructionPackageExcel(string filePath, ConstructionPackageExcelVersion excelVersion) : base(new FilePathElement(filePath), excelVersion)
        {
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                // The readers look sheets up by name and read fixed cell positions, so they depend
                // on this layout check having passed first.
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                //基本情報
                ReadBaseInformationSheet(workbook);
                
                //備考
                ReadRemarksSheet(workbook);

                //条件
                ReadConditionSheet(workbook);


                //条件非表示
                ReadConditionDisableConditionSheet(workbook);

                //継承条件
                ReadInheritedConditionSheet(workbook);


                //材料選択条件
                ReadMaterialSelectionSheet(workbook);


                //補正条件
                ReadCorrectionConditionSheet(workbook);


                //構成比表
                ReadContitutionRateTableSheet(workbook);


                //代表機労材規格
                ReadRepresentativeMachineLaborMaterialStandardSheet(workbook);


                //無償貸付機械等評価額
                ReadFreeLoanMachineValuationSheet(workbook);


                //支給品費
                ReadSuppliedGoodsSelectionSheet(workbook);


                // 子代価表条件があれば取込み
                ReadConditionDeploymentSheet(workbook);

                // Runs only after every reader has finished, so any row errors added to DataErrors
                // by ReadCorrectionConditionSheet, ReadFreeLoanMachineValuationSheet and
                // ReadConditionDeploymentSheet are already in place.
                if (!IsValidData())
                {
                    throw new Exception(GetDataErrorString());
                }
            }

        }

        /// <summary>
        /// ファイルフォーマット検証
        /// </summary>
        /// <returns></returns>
        private bool IsValidFormat(XLWorkbook workbook)
        {
            // When the sheet count check with 14 fails, the method returns false at once and none
            // of the header checks below run. The fourteen sheets are then checked by position, 1
            // to 14.
            if(!IsValidSheetCount(workbook, 14)) { return false; }
           
            // 基本情報
            {
                // Sheets are addressed by position here but by name in the readers. Each
                // SheetNameChecker call therefore ties a sheet position to the name a reader uses
                // later.
                var worksheet = workbook.Worksheet(1);
                SheetNameChecker(worksheet, "基本情報");
                FormatChecker(worksheet.Cell("A1"), "施工パッケージコード（内部用）");
                FormatChecker(worksheet.Cell("A2"), "施工パッケージコード（表示用）");
                FormatChecker(worksheet.Cell("A3"), "施工パッケージ名称");
                FormatChecker(worksheet.Cell("A4"), "施工パッケージ名称カナ");
                FormatChecker(worksheet.Cell("A5"), "施工パッケージ名称別名");
                FormatChecker(worksheet.Cell("A6"), "単位");
                FormatChecker(worksheet.Cell("A7"), "資料");
                FormatChecker(worksheet.Cell("A8"), "更新日");
                FormatChecker(worksheet.Cell("A9"), "基準書年度月");
                FormatChecker(worksheet.Cell("A10"), "単価端数計算式");
                FormatChecker(worksheet.Cell("A11"), "備考");
            }

            // 備考
            {
                var worksheet = workbook.Worksheet(2);
                SheetNameChecker(worksheet, "備考");
                FormatChecker(worksheet.Cell("A1"), "番号");
                FormatChecker(worksheet.Cell("B1"), "備考");
            }
            // 条件
            {
                var worksheet = workbook.Worksheet(3);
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
            // 条件非表示
            {
                var worksheet = workbook.Worksheet(4);
                SheetNameChecker(worksheet, "非表示条件");
                FormatChecker(worksheet.Cell("A1"), "条件\nコード");
                FormatChecker(worksheet.Cell("B1"), "条件項目\nコード");
                FormatChecker(worksheet.Cell("C1"), "条件式");
            }
            // 継承条件
            {
                var worksheet = workbook.Worksheet(5);
                SheetNameChecker(worksheet, "継承条件");
                FormatChecker(worksheet.Cell("A1"), "継承元\n条件コード");
                FormatChecker(worksheet.Cell("B1"), "継承元\n条件項目コード");
                FormatChecker(worksheet.Cell("C1"), "継承先\nタイプ");
                FormatChecker(worksheet.Cell("D1"), "継承先\n代価表コード");
                FormatChecker(worksheet.Cell("E1"), "継承先\n条件コード");
                FormatChecker(worksheet.Cell("F1"), "継承先\n条件項目コード");
            }
            // 材料選択条件
            {
                var worksheet = workbook.Worksheet(6);
                SheetNameChecker(worksheet, "材料選択");
                FormatChecker(worksheet.Cell("A1"), "条件\nコード");
                FormatChecker(worksheet.Cell("B1"), "条件項目\nコード");
                FormatChecker(worksheet.Cell("C1"), "基礎単価コード");
                FormatChecker(worksheet.Cell("D1"), "おすすめ\n計算式");
                FormatChecker(worksheet.Cell("E1"), "備考");
            }
            // 補正条件
            {
                var worksheet = workbook.Worksheet(7);
                SheetNameChecker(worksheet, "補正条件");
                FormatChecker(worksheet.Cell("A1"), "構成項目");
                FormatChecker(worksheet.Cell("B1"), "補正対象基礎単価コード計算式");
                FormatChecker(worksheet.Cell("C1"), "補正コード計算式");
                FormatChecker(worksheet.Cell("D1"), "補正値計算式");
            }
            // 構成比表
            {
                var worksheet = workbook.Worksheet(8);
                // Two column shifts are passed with each header check: 0, and how far the last
                // used column lies beyond 71. With 12 condition columns the last column is 73,
                // which gives {0, 2}; with the default ten, both entries are 0.
                int[] optionalOffset = { 0, worksheet.LastColumnUsed().ColumnNumber() - RATE_TABLE_SHEET_DEFAULT_COLUMN_COUNT };

                SheetNameChecker(worksheet, "構成比表");
                FormatChecker(worksheet.Cell("A1"), "条件区分");

                // The cell addresses below are those of the default ten-condition layout: K holds
                // 標準単価, L–Z the 15 rate columns, AA–AL the 12 standard names, AM–BR the 16
                // numerator and denominator pairs, and BS 備考.
                FormatChecker(worksheet.Cell("K1"), "標準単価", optionalOffset);

                FormatChecker(worksheet.Cell("L1"), "機労材構成比", optionalOffset);
                FormatChecker(worksheet.Cell("AA1"), "代表機労材規格", optionalOffset);
                FormatChecker(worksheet.Cell("AM1"), "調整", optionalOffset);

                FormatChecker(worksheet.Cell("BS1"), "備考", optionalOffset);

                FormatChecker(worksheet.Cell("L2"), "K", optionalOffset);
                FormatChecker(worksheet.Cell("P2"), "R", optionalOffset);
                FormatChecker(worksheet.Cell("U2"), "Z", optionalOffset);
                FormatChecker(worksheet.Cell("Z2"), "S", optionalOffset);

                FormatChecker(worksheet.Cell("AA2"), "K", optionalOffset);
                FormatChecker(worksheet.Cell("AD2"), "R", optionalOffset);
                FormatChecker(worksheet.Cell("AH2"), "Z", optionalOffset);
                FormatChecker(worksheet.Cell("AL2"), "S", optionalOffset);

                // The KRZS group at AM and AN comes before the K, R, Z and S groups. This matches
                // ReadContitutionRateTableSheet reading Adjustment before AdjustmentK.
                FormatChecker(worksheet.Cell("AM2"), "KRZS", optionalOffset);
                FormatChecker(worksheet.Cell("AO2"), "K", optionalOffset);
                FormatChecker(worksheet.Cell("AW2"), "R", optionalOffset);
                FormatChecker(worksheet.Cell("BG2"), "Z", optionalOffset);
                FormatChecker(worksheet.Cell("BQ2"), "S", optionalOffset);

                FormatChecker(worksheet.Cell("M3"), "K1", optionalOffset);
                FormatChecker(worksheet.Cell("N3"), "K2", optionalOffset);
                FormatChecker(worksheet.Cell("O3"), "K3", optionalOffset);
                FormatChecker(worksheet.Cell("Q3"), "R1", optionalOffset);
                FormatChecker(worksheet.Cell("R3"), "R2", optionalOffset);
                FormatChecker(worksheet.Cell("S3"), "R3", optionalOffset);
                FormatChecker(worksheet.Cell("T3"), "R4", optionalOffset);
                FormatChecker(worksheet.Cell("V3"), "Z1", optionalOffset);
                FormatChecker(worksheet.Cell("W3"), "Z2", optionalOffset);
                FormatChecker(worksheet.Cell("X3"), "Z3", optionalOffset);
                FormatChecker(worksheet.Cell("Y3"), "Z4", optionalOffset);

                FormatChecker(worksheet.Cell("AA3"), "K1", optionalOffset);
                FormatChecker(worksheet.Cell("AB3"), "K2", optionalOffset);
                FormatChecker(worksheet.Cell("AC3"), "K3", optionalOffset);
                FormatChecker(worksheet.Cell("AD3"), "R1", optionalOffset);
                FormatChecker(worksheet.Cell("AE3"), "R2", optionalOffset);
                FormatChecker(worksheet.Cell("AF3"), "R3", optionalOffset);
                FormatChecker(worksheet.Cell("AG3"), "R4", optionalOffset);
                FormatChecker(worksheet.Cell("AH3"), "Z1", optionalOffset);
                FormatChecker(worksheet.Cell("AI3"), "Z2", optionalOffset);
                FormatChecker(worksheet.Cell("AJ3"), "Z3", optionalOffset);
                FormatChecker(worksheet.Cell("AK3"), "Z4", optionalOffset);

                FormatChecker(worksheet.Cell("AQ3"), "K1", optionalOffset);
                FormatChecker(worksheet.Cell("AS3"), "K2", optionalOffset);
                FormatChecker(worksheet.Cell("AU3"), "K3", optionalOffset);
                FormatChecker(worksheet.Cell("AY3"), "R1", optionalOffset);
                FormatChecker(worksheet.Cell("BA3"), "R2", optionalOffset);
                FormatChecker(worksheet.Cell("BC3"), "R3", optionalOffset);
                FormatChecker(worksheet.Cell("BE3"), "R4", optionalOffset);
                FormatChecker(worksheet.Cell("BI3"), "Z1", optionalOffset);
                FormatChecker(worksheet.Cell("BK3"), "Z2", optionalOffset);
                FormatChecker(worksheet.Cell("BM3"), "Z3", optionalOffset);
                FormatChecker(worksheet.Cell("BO3"), "Z4", optionalOffset);

                // Row 4 alternates 分子 and 分母 from AM to BR. SetAdjustment reads the numerator
                // first and the denominator second, so this column order and that read order have
                // to agree.
                FormatChecker(worksheet.Cell("AM4"), "分子", optionalOffset);
                FormatChecker(worksheet.Cell("AN4"), "分母", optionalOffset);
                FormatChecker(worksheet.Cell("AO4"), "分子", optionalOffset);
                FormatChecker(worksheet.Cell("AP4"), "分母", optionalOffset);
                FormatChecker(worksheet.Cell("AQ4"), "分子", optionalOffset);
                FormatChecker(worksheet.Cell("AR4"), "分母", optionalOffset);
                FormatChecker(worksheet.Cell("AS4"), "分子", optionalOffset);
                FormatChecker(worksheet.Cell("AT4"), "分母", optionalOffset);
                FormatChecker(worksheet.Cell("AU4"), "分子", optionalOffset);
                FormatChecker(worksheet.Cell("AV4"), "分母", optionalOffset);
                FormatChecker(worksheet.Cell("AW4"), "分子", optionalOffset);
                FormatChecker(worksheet.Cell("AX4"), "分母", optionalOffset);
                FormatChecker(worksheet.Cell("AY4"), "分子", optionalOffset);
                FormatChecker(worksheet.Cell("AZ4"), "分母", optionalOffset);
                FormatChecker(worksheet.Cell("BA4"), "分子", optionalOffset);
                FormatChecker(worksheet.Cell("BB4"), "分母", optionalOffset);
                FormatChecker(worksheet.Cell("BC4"), "分子", optionalOffset);
                FormatChecker(worksheet.Cell("BD4"), "分母", optionalOffset);
                FormatChecker(worksheet.Cell("BE4"), "分子", optionalOffset);
                FormatChecker(worksheet.Cell("BF4"), "分母", optionalOffset);
                FormatChecker(worksheet.Cell("BG4"), "分子", optionalOffset);
                FormatChecker(worksheet.Cell("BH4"), "分母", optionalOffset);
                FormatChecker(worksheet.Cell("BI4"), "分子", optionalOffset);
                FormatChecker(worksheet.Cell("BJ4"), "分母", optionalOffset);
                FormatChecker(worksheet.Cell("BK4"), "分子", optionalOffset);
                FormatChecker(worksheet.Cell("BL4"), "分母", optionalOffset);
                FormatChecker(worksheet.Cell("BM4"), "分子", optionalOffset);
                FormatChecker(worksheet.Cell("BN4"), "分母", optionalOffset);
                FormatChecker(worksheet.Cell("BO4"), "分子", optionalOffset);
                FormatChecker(worksheet.Cell("BP4"), "分母", optionalOffset);
                FormatChecker(worksheet.Cell("BQ4"), "分子", optionalOffset);
                FormatChecker(worksheet.Cell("BR4"), "分母", optionalOffset);
            }
            // 代表機労材規格
            {
                var worksheet = workbook.Worksheet(9);
                SheetNameChecker(worksheet, "代表機労材規格");
                FormatChecker(worksheet.Cell("A1"), "構成項目キー");
                FormatChecker(worksheet.Cell("B1"), "代表機労材規格");
                FormatChecker(worksheet.Cell("C1"), "参照タイプ");
                FormatChecker(worksheet.Cell("D1"), "標準地区");
                FormatChecker(worksheet.Cell("G1"), "積算地区");
                FormatChecker(worksheet.Cell("J1"), "無償貸付機械等評価額");

                FormatChecker(worksheet.Cell("D2"), "参照コード計算式");
                FormatChecker(worksheet.Cell("E2"), "単価計算式");
                FormatChecker(worksheet.Cell("F2"), "単価端数計算式");
                FormatChecker(worksheet.Cell("G2"), "参照コード計算式");
                FormatChecker(worksheet.Cell("H2"), "単価計算式");
                FormatChecker(worksheet.Cell("I2"), "単価端数計算式");
                FormatChecker(worksheet.Cell("J2"), "経費区分集計コード");
                FormatChecker(worksheet.Cell("K2"), "選択状態計算式");
            }
            // 無償貸付機械評価額
            {
                var worksheet = workbook.Worksheet(10);
                SheetNameChecker(worksheet, "無償貸付機械等評価額");
                FormatChecker(worksheet.Cell("A1"), "構成項目キー");
                FormatChecker(worksheet.Cell("B1"), "代表機労材規格");
                FormatChecker(worksheet.Cell("C1"), "計算対象");
                FormatChecker(worksheet.Cell("D1"), "計算式行番号");
                FormatChecker(worksheet.Cell("E1"), "計算式");
                FormatChecker(worksheet.Cell("F1"), "端数計算式");
            }
            // 支給品費
            {
                var worksheet = workbook.Worksheet(11);
                SheetNameChecker(worksheet, "支給品費");
                FormatChecker(worksheet.Cell("A1"), "構成項目キー");
                FormatChecker(worksheet.Cell("B1"), "代表機労材規格");
                FormatChecker(worksheet.Cell("C1"), "経費区分集計コード");
                FormatChecker(worksheet.Cell("D1"), "選択状態計算式");
            }
            // 子代価表条件
            {
                var worksheet = workbook.Worksheet(12);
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
            // バージョン
            {
                var worksheet = workbook.Worksheet(13);
                SheetNameChecker(worksheet, "バージョン");
                FormatChecker(worksheet.Cell("A1"), "名称");
                FormatChecker(worksheet.Cell("A2"), "バージョン");
            }
            // Master
            {
                var worksheet = workbook.Worksheet(14);
                SheetNameChecker(worksheet, "Master");
            }
            
            // Returns false exactly when FormatErrors holds any entry after all the checks above;
            // the checker calls' own return values are not used.
            return FormatErrors.Any()?false : true;
        }

        /// <summary>
        /// 基本情報を標準化してInnerObjectに読込む
        /// </summary>
        /// <param name="workbook"></param>
        private void ReadBaseInformationSheet(XLWorkbook workbook)
        {
            // 基本情報
            {
                // The lookup by name relies on IsValidFormat having confirmed that sheet 1 carries
                // the name 基本情報.
                var worksheet = workbook.Worksheet("基本情報");
                var rate = new ConstructionPackageStruct();

                rate.ConstructionPackageCode = worksheet.Cell(1, 2).Value.ToString();
                rate.ConstructionPackageDisplayCode = worksheet.Cell(2, 2).Value.ToString();
                rate.ConstructionPackageName = worksheet.Cell(3, 2).Value.ToString();
                rate.ConstructionPackageNameKana = worksheet.Cell(4, 2).Value.ToString();
                rate.ConstructionPackageNameAlias = worksheet.Cell(5, 2).Value.ToString();
                rate.Unit = worksheet.Cell(6, 2).Value.ToString();
                rate.Document = worksheet.Cell(7, 2).Value.ToString();
                // DateTime.Parse uses the current culture and throws FormatException on text it
                // cannot parse, including an empty cell. Neither date is guarded here, so a bad
                // value aborts the constructor.
                rate.UpdateDate = DateTime.Parse(worksheet.Cell(8, 2).Value.ToString());
                rate.StatementYearMonth = DateTime.Parse(worksheet.Cell(9, 2).Value.ToString());
                // Only the rounding formula has line feeds removed; the other basic values are
                // stored as the cells show them.
                rate.UnitPriceRoundFormula = RemoveLineFeedCode(worksheet.Cell(10, 2).Value.ToString());
                rate.Remarks = worksheet.Cell(11, 2).Value.ToString();


                ConstructionPackage = rate;
            }
        }

        /// <summary>
        /// 備考を標準化してInnerObjectに読込む
        /// </summary>
        /// <param name="workbook"></param>
        private void ReadRemarksSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("備考");
                // Row 1 is the header checked by IsValidFormat and is skipped inside the loop;
                // data rows start at 2.
                for (int i = 1; i <= worksheet.LastRowUsed().RowNumber(); i++)
                {
                    if (i == 1) continue;
                    // A row is blank only when both cells are empty after trimming. A row with
                    // only a number or only text is kept.
                    if (worksheet.Cell(i, 1).Value.ToString().Trim().Equals(string.Empty) &&
                        worksheet.Cell(i, 2).Value.ToString().Trim().Equals(string.Empty))
                    {
                        // ブランク行の場合は取込まない
                        continue;
                    }

                    var innerStringBuilder = new System.Text.StringBuilder();

                    // Example: A5 = 3 and B5 = 要確認 give "3. 要確認". When A5 is empty, the text from
                    // B5 is stored alone with no prefix.
                    if (string.IsNullOrEmpty(worksheet.Cell(i, 1).Value.ToString()))
                    {
                        innerStringBuilder.Append(worksheet.Cell(i, 2).Value.ToString());
                    }
                    else
                    {
                        innerStringBuilder.Append(worksheet.Cell(i, 1).Value.ToString());
                        innerStringBuilder.Append(". ");
                        innerStringBuilder.Append(worksheet.Cell(i, 2).Value.ToString());
                    }

                    var rate = new ConstructionPackageRemarksStruct();

                    rate.Remarks = innerStringBuilder.ToString();

                    ConstructionPackageRemarks.Add(rate);

                }
            }
        }

        private void ReadConditionSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("条件");
                // Every row from 2 to the last used row becomes an entry; unlike most sheets here,
                // there is no blank-row check.
                for (int i = 1; i <= worksheet.LastRowUsed().RowNumber(); i++)
                {
                    if (i == 1) continue;
                    var rate = new ConstructionPackageConditionStruct();
                    rate.ConditionCode = worksheet.Cell(i, 1).Value.ToString();
                    rate.ConditionItemCode = worksheet.Cell(i, 2).Value.ToString();
                    rate.Node = TypeConverter.ConvertStringToShort(worksheet.Cell(i, 3).Value.ToString());
                    rate.ParentNode = TypeConverter.ConvertStringToShort(worksheet.Cell(i, 4).Value.ToString());
                    rate.ConditionItemDisplayCode = worksheet.Cell(i, 5).Value.ToString();
                    rate.ConditionTitle = worksheet.Cell(i, 6).Value.ToString();
                    rate.ConditionTitleAlias = worksheet.Cell(i, 7).Value.ToString();
                    // Column H mapping: 入力値 gives "10", 参照値 gives "30", 参照値／数量入力 gives "31", and
                    // anything else, including a blank cell, gives "00". The comparison is exact,
                    // so a label with extra spaces falls into "00".
                    if (worksheet.Cell(i, 8).Value.ToString() == "入力値")
                    {
                        rate.InputType = "10";
                    }
                    else if (worksheet.Cell(i, 8).Value.ToString() == "参照値")
                    {
                        rate.InputType = "30";
                    }
                    else if (worksheet.Cell(i, 8).Value.ToString() == "参照値／数量入力")
                    {
                        rate.InputType = "31";
                    }
                    else
                    {
                        rate.InputType = "00";
                    }
                    rate.SelectionValue = worksheet.Cell(i, 9).Value.ToString();
                    rate.ConditionConvertData = worksheet.Cell(i, 10).Value == null ? string.Empty : worksheet.Cell(i, 10).Value.ToString().VBReplaceNarrow();
                    rate.DefaultInputValueFormula = RemoveLineFeedCode(worksheet.Cell(i, 11).Value.ToString());
                    rate.PlaceHolderValueFormula = RemoveLineFeedCode(worksheet.Cell(i, 12).Value.ToString());
                    // Unlike the neighbouring formula columns, the input check formula keeps any
                    // line feeds it contains.
                    rate.InputCheckFormula = worksheet.Cell(i, 13).Value.ToString();
                    // A cell holding exactly ○ becomes the formula "1". Any other text is kept as
                    // a formula with line feeds removed, and a blank cell gives an empty string.
                    if (worksheet.Cell(i, 14).Value.ToString() == "○")
                    {
                        rate.RecommendFormula = "1";
                    }
                    else
                    {
                        rate.RecommendFormula = RemoveLineFeedCode(worksheet.Cell(i, 14).Value.ToString());
                    }
                    
                    if (worksheet.Cell(i, 15).Value.ToString() == "○")
                    {
                        rate.CanNotPDFMatching = true;
                    }
                    else
                    {
                        rate.CanNotPDFMatching = false;
                    }
                    rate.Annotation = worksheet.Cell(i, 16).Value.ToString();
                    ConstructionPackageConditions.Add(rate);
                }
            }
        }

        private void ReadConditionDisableConditionSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("非表示条件");
                for (int i = 1; i <= worksheet.LastRowUsed().RowNumber(); i++)
                {
                    if (i == 1) continue;
                    // A row is skipped only when columns A, B and C are all blank after trimming.
                    // The stored values themselves are not trimmed.
                    if (worksheet.Cell(i, 1).Value.ToString().Trim().Equals(string.Empty) &&
                        worksheet.Cell(i, 2).Value.ToString().Trim().Equals(string.Empty) &&
                        worksheet.Cell(i, 3).Value.ToString().Trim().Equals(string.Empty))
                    {
                        // ブランク行の場合は取込まない
                        continue;
                    }

                    var rate = new ConstructionPackageConditionDisableConditionStruct();
                    rate.DisableConditionCode = worksheet.Cell(i, 1).Value.ToString();
                    rate.DisableConditionItemCode = worksheet.Cell(i, 2).Value.ToString();
                    rate.DisableConditionFormula = worksheet.Cell(i, 3).Value.ToString();

                    ConstructionPackageConditionDisableConditions.Add(rate);
                }
            }
        }

        private void ReadInheritedConditionSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("継承条件");
                for (int i = 1; i <= worksheet.LastRowUsed().RowNumber(); i++)
                {
                    if (i == 1) continue;
                    if (worksheet.Cell(i, 1).Value.ToString().Trim().Equals(string.Empty) &&
                        worksheet.Cell(i, 2).Value.ToString().Trim().Equals(string.Empty) &&
                        worksheet.Cell(i, 3).Value.ToString().Trim().Equals(string.Empty) &&
                        worksheet.Cell(i, 4).Value.ToString().Trim().Equals(string.Empty) &&
                        worksheet.Cell(i, 5).Value.ToString().Trim().Equals(string.Empty) &&
                        worksheet.Cell(i, 6).Value.ToString().Trim().Equals(string.Empty))
                    {
                        // ブランク行の場合は取込まない
                        continue;
                    }

                    var rate = new ConstructionPackageConditionInheritedConditionStruct();
                    rate.ConditionCode = worksheet.Cell(i, 1).Value.ToString();
                    rate.ConditionItemCode = worksheet.Cell(i, 2).Value.ToString();
                    // Column C mapping: 歩掛 gives "1", 機械運転単価表 gives "2", 施工パッケージ gives "3", and
                    // anything else gives "0". ReadConditionDeploymentSheet maps the same three
                    // labels to the same codes but records other labels as an error.
                    if (worksheet.Cell(i, 3).Value.ToString() == "歩掛")
                    {
                        rate.InheritedPriceTableType = "1";
                    }
                    else if (worksheet.Cell(i, 3).Value.ToString() == "機械運転単価表")
                    {
                        rate.InheritedPriceTableType = "2";
                    }
                    else if (worksheet.Cell(i, 3).Value.ToString() == "施工パッケージ")
                    {
                        rate.InheritedPriceTableType = "3";
                    }
                    else
                    {
                        rate.InheritedPriceTableType = "0";
                    }
                    rate.InheritedPriceTableCode = worksheet.Cell(i, 4).Value.ToString();
                    rate.InheritedConditionCode = worksheet.Cell(i, 5).Value.ToString();
                    rate.InheritedConditionItemCode = worksheet.Cell(i, 6).Value.ToString();

                    ConstructionPackageConditionInheritedConditions.Add(rate);
                }
            }
        }

        private void ReadMaterialSelectionSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("材料選択");
                for (int i = 1; i <= worksheet.LastRowUsed().RowNumber(); i++)
                {
                    if (i == 1) continue;
                    // Only columns A–C decide blankness, so a row with text only in D or E is
                    // dropped.
                    if (worksheet.Cell(i, 1).Value.ToString().Trim().Equals(string.Empty) &&
                        worksheet.Cell(i, 2).Value.ToString().Trim().Equals(string.Empty) &&
                        worksheet.Cell(i, 3).Value.ToString().Trim().Equals(string.Empty) )
                    {
                        // ブランク行の場合は取込まない
                        continue;
                    }

                    var rate = new ConstructionPackageCondtionMaterialSelectionStruct();
                    rate.ConditionCode = worksheet.Cell(i, 1).Value.ToString();
                    rate.ConditionItemCode = worksheet.Cell(i, 2).Value.ToString();
                    rate.BasicUnitPriceCode = worksheet.Cell(i, 3).Value.ToString();
                    if (worksheet.Cell(i, 4).Value.ToString() == "○")
                    {
                        rate.RecommendFormula = "1";
                    }
                    else
                    {
                        rate.RecommendFormula = RemoveLineFeedCode(worksheet.Cell(i, 4).Value.ToString());
                    }
                    rate.Remarks = worksheet.Cell(i, 5).Value.ToString();

                    ConstructionPackageConditionMaterialSelections.Add(rate);
                }
            }
        }



        private void ReadCorrectionConditionSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("補正条件");
                for (int i = 1; i <= worksheet.LastRowUsed().RowNumber(); i++)
                {
                    if (i == 1) continue;
                    if (worksheet.Cell(i, 1).Value.ToString().Trim().Equals(string.Empty) &&
                        worksheet.Cell(i, 2).Value.ToString().Trim().Equals(string.Empty) &&
                        worksheet.Cell(i, 3).Value.ToString().Trim().Equals(string.Empty) &&
                        worksheet.Cell(i, 4).Value.ToString().Trim().Equals(string.Empty))
                    {
                        // ブランク行の場合は取込まない
                        continue;
                    }

                    var rate = new ConstructionPackageCorrectionConditionStruct();

                    // The emptiness test is not trimmed, so a cell holding only spaces goes on to
                    // type conversion instead of giving 0.
                    string constitutionItem = worksheet.Cell(i, 1).Value.ToString();
                    if (string.IsNullOrEmpty(constitutionItem))
                    {
                        rate.CorrectionTargetConstitutionSequence = 0;
                    }
                    else
                    {
                        // The label is converted with ToConstructionPackageDetailType. Only types
                        // that pass IsMachineLaborMaterialMarketItem are stored, as their numeric
                        // value cast to short.
                        ConstructionPackageDetailType constitutionType = constitutionItem.ToConstructionPackageDetailType();
                        if (constitutionType.IsMachineLaborMaterialMarketItem())
                        {
                            rate.CorrectionTargetConstitutionSequence = (short)constitutionType;
                        }
                        else
                        {
                            // The message uses the loop index i, which equals the row number shown
                            // in Excel. The row is then skipped, so it never reaches the list.
                            DataErrors.Add(string.Format("補正条件シート{0}行目：不正な構成項目が入力されています。", i));
                            continue;
                        }
                    }

                    rate.CorrectionTargetBasicUnitPriceCodeFormula = worksheet.Cell(i, 2).Value.ToString();
                    rate.CorrectionCodeFormula = worksheet.Cell(i, 3).Value.ToString();
                    rate.CorrectionValueFormula = worksheet.Cell(i, 4).Value.ToString();


                    ConstructionPackageCorrectionConditions.Add(rate);
                }
            }
        }


        private void ReadContitutionRateTableSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("構成比表");
                // 61 is the fixed block after the condition columns: 1 standard price, 15 rates,
                // 12 standard names, 32 adjustment columns and 1 remarks column. With the default
                // last column 71 this gives 10. Any used cell to the right of 備考 would be counted
                // as extra condition columns.
                int conditionCount = worksheet.LastColumnUsed().ColumnNumber() - 61;


                int seq = 0;

                for (int i = 1; i <= worksheet.LastRowUsed().RowNumber(); i++)
                {
                    // Rows 1–4 are headers. Row 2 holds the per-column markers and row 3 the
                    // condition codes, and both are read again for every data row.
                    if (i <= 4) continue;

                    var rate = new ConstructionPackageContitutionRateTableStruct();

                    seq = seq + 1;
                    rate.Sequence = seq;
                    rate.ConstructionPackageConditions = new List<ConstructionPackageConditionPathStruct>();
                    for (int j = 1; j <= conditionCount; j++)
                    {
                        // Row-2 marker of each condition column: ○ excludes the column. △ means
                        // the column holds the item code and the next column holds its title.
                        // Anything else means the column holds only the title.
                        if (worksheet.Cell(2, j).Value.ToString() != "○")
                        {

                            var cp = new ConstructionPackageConditionPathStruct();

                            cp.ConditionCode = worksheet.Cell(3, j).Value.ToString();
                            if (worksheet.Cell(2, j).Value.ToString() == "△")
                            {
                                // A △ column uses column j+1 as its title and advances j, so that
                                // partner column is never handled on its own and its own row-2
                                // marker is not consulted.
                                cp.ConditionItemCode = worksheet.Cell(i, j).Value.ToString();
                                cp.ConditionItemTitle = worksheet.Cell(i, j + 1).Value.ToString();
                                j++;
                            }
                            else
                            {
                                cp.ConditionItemTitle = worksheet.Cell(i, j).Value.ToString();
                            }


                            // ケースの@対応
                            if (cp.ConditionItemTitle.Contains("@"))
                            {
                                var splitTitleArray = cp.ConditionItemTitle.Split('@');

                                int index = 0;
                                foreach (var title in splitTitleArray)
                                {
                                    var cpnew = new ConstructionPackageConditionPathStruct();
                                    cpnew.ConditionCode = cp.ConditionCode;
                                    cpnew.ConditionItemCode = cp.ConditionItemCode;
                                    cpnew.ConditionItemTitle = title;
                                    rate.ConstructionPackageConditions.Add(cpnew);
                                    index++;
                                }
                            }
                            else
                            {
                                rate.ConstructionPackageConditions.Add(cp);
                            }

                        }
                    }


                    // offset starts at 1, so the first value column is conditionCount + 1. Each
                    // Set… call below reads one or two columns and advances offset through ref, so
                    // these calls must stay in this order.
                    int offset = 1;

                    // Example with the default layout: conditionCount is 10, so the standard price
                    // comes from column 11, K. The rates then occupy columns 12–26 (L–Z) and the
                    // standard names 27–38 (AA–AL).
                    rate.StandardUnitPrice = SetStandardUnitPrice(worksheet, i, conditionCount, ref offset);


                    // 機労材構成比
                    rate.MachineLaborMaterialConstitutionRateK = SetMachineLaborMaterialConstitutionRate(worksheet, i, conditionCount, ref offset);
                    rate.MachineLaborMaterialConstitutionRateK1 = SetMachineLaborMaterialConstitutionRate(worksheet, i, conditionCount, ref offset);
                    rate.MachineLaborMaterialConstitutionRateK2 = SetMachineLaborMaterialConstitutionRate(worksheet, i, conditionCount, ref offset);
                    rate.MachineLaborMaterialConstitutionRateK3 = SetMachineLaborMaterialConstitutionRate(worksheet, i, conditionCount, ref offset);
                    rate.MachineLaborMaterialConstitutionRateR = SetMachineLaborMaterialConstitutionRate(worksheet, i, conditionCount, ref offset);
                    rate.MachineLaborMaterialConstitutionRateR1 = SetMachineLaborMaterialConstitutionRate(worksheet, i, conditionCount, ref offset);
                    rate.MachineLaborMaterialConstitutionRateR2 = SetMachineLaborMaterialConstitutionRate(worksheet, i, conditionCount, ref offset);
                    rate.MachineLaborMaterialConstitutionRateR3 = SetMachineLaborMaterialConstitutionRate(worksheet, i, conditionCount, ref offset);
                    rate.MachineLaborMaterialConstitutionRateR4 = SetMachineLaborMaterialConstitutionRate(worksheet, i, conditionCount, ref offset);
                    rate.MachineLaborMaterialConstitutionRateZ = SetMachineLaborMaterialConstitutionRate(worksheet, i, conditionCount, ref offset);
                    rate.MachineLaborMaterialConstitutionRateZ1 = SetMachineLaborMaterialConstitutionRate(worksheet, i, conditionCount, ref offset);
                    rate.MachineLaborMaterialConstitutionRateZ2 = SetMachineLaborMaterialConstitutionRate(worksheet, i, conditionCount, ref offset);
                    rate.MachineLaborMaterialConstitutionRateZ3 = SetMachineLaborMaterialConstitutionRate(worksheet, i, conditionCount, ref offset);
                    rate.MachineLaborMaterialConstitutionRateZ4 = SetMachineLaborMaterialConstitutionRate(worksheet, i, conditionCount, ref offset);
                    rate.MachineLaborMaterialConstitutionRateS = SetMachineLaborMaterialConstitutionRate(worksheet, i, conditionCount, ref offset);

                    // 代表機労材規格
                    rate.RepresentativeMachineLaborMaterialStandardNameK1 = SetConstructionPackageRepresentativeMachineLaborMaterialStandard(worksheet, i, conditionCount, ref offset);
                    rate.RepresentativeMachineLaborMaterialStandardNameK2 = SetConstructionPackageRepresentativeMachineLaborMaterialStandard(worksheet, i, conditionCount, ref offset);
                    rate.RepresentativeMachineLaborMaterialStandardNameK3 = SetConstructionPackageRepresentativeMachineLaborMaterialStandard(worksheet, i, conditionCount, ref offset);
                    rate.RepresentativeMachineLaborMaterialStandardNameR1 = SetConstructionPackageRepresentativeMachineLaborMaterialStandard(worksheet, i, conditionCount, ref offset);
                    rate.RepresentativeMachineLaborMaterialStandardNameR2 = SetConstructionPackageRepresentativeMachineLaborMaterialStandard(worksheet, i, conditionCount, ref offset);
                    rate.RepresentativeMachineLaborMaterialStandardNameR3 = SetConstructionPackageRepresentativeMachineLaborMaterialStandard(worksheet, i, conditionCount, ref offset);
                    rate.RepresentativeMachineLaborMaterialStandardNameR4 = SetConstructionPackageRepresentativeMachineLaborMaterialStandard(worksheet, i, conditionCount, ref offset);
                    rate.RepresentativeMachineLaborMaterialStandardNameZ1 = SetConstructionPackageRepresentativeMachineLaborMaterialStandard(worksheet, i, conditionCount, ref offset);
                    rate.RepresentativeMachineLaborMaterialStandardNameZ2 = SetConstructionPackageRepresentativeMachineLaborMaterialStandard(worksheet, i, conditionCount, ref offset);
                    rate.RepresentativeMachineLaborMaterialStandardNameZ3 = SetConstructionPackageRepresentativeMachineLaborMaterialStandard(worksheet, i, conditionCount, ref offset);
                    rate.RepresentativeMachineLaborMaterialStandardNameZ4 = SetConstructionPackageRepresentativeMachineLaborMaterialStandard(worksheet, i, conditionCount, ref offset);
                    rate.RepresentativeMachineLaborMaterialStandardNameS = SetConstructionPackageRepresentativeMachineLaborMaterialStandard(worksheet, i, conditionCount, ref offset);

                    // 調整
                    rate.Adjustment = SetAdjustment(worksheet, i, conditionCount, ref offset);
                    rate.AdjustmentK = SetAdjustment(worksheet, i, conditionCount, ref offset);
                    rate.AdjustmentK1 = SetAdjustment(worksheet, i, conditionCount, ref offset);
                    rate.AdjustmentK2 = SetAdjustment(worksheet, i, conditionCount, ref offset);
                    rate.AdjustmentK3 = SetAdjustment(worksheet, i, conditionCount, ref offset);
                    rate.AdjustmentR = SetAdjustment(worksheet, i, conditionCount, ref offset);
                    rate.AdjustmentR1 = SetAdjustment(worksheet, i, conditionCount, ref offset);
                    rate.AdjustmentR2 = SetAdjustment(worksheet, i, conditionCount, ref offset);
                    rate.AdjustmentR3 = SetAdjustment(worksheet, i, conditionCount, ref offset);
                    rate.AdjustmentR4 = SetAdjustment(worksheet, i, conditionCount, ref offset);
                    rate.AdjustmentZ = SetAdjustment(worksheet, i, conditionCount, ref offset);
                    rate.AdjustmentZ1 = SetAdjustment(worksheet, i, conditionCount, ref offset);
                    rate.AdjustmentZ2 = SetAdjustment(worksheet, i, conditionCount, ref offset);
                    rate.AdjustmentZ3 = SetAdjustment(worksheet, i, conditionCount, ref offset);
                    rate.AdjustmentZ4 = SetAdjustment(worksheet, i, conditionCount, ref offset);
                    // After this call offset is 61. 備考 is therefore read from conditionCount + 61,
                    // which by the definition of conditionCount is the last used column.
                    rate.AdjustmentS = SetAdjustment(worksheet, i, conditionCount, ref offset);


                    //備考
                    rate.Remarks = RemoveHyphen(worksheet.Cell(i, conditionCount + offset).Value.ToString());


                    ConstructionPackageContitutionRateTables.Add(rate);
                }
            }
        }



        /// <summary>
        /// Reads the cell at column conditionCount + increment of the given row with hyphens
        /// removed, then advances the caller's offset by one. The ref parameter lets consecutive
        /// calls walk across the row.
        /// </summary>
        private string SetStandardUnitPrice(IXLWorksheet worksheet, int rowNumber, int conditionCount,ref int increment)
        {
            var returnValue = RemoveHyphen(worksheet.Cell(rowNumber, conditionCount + increment).Value.ToString());
            increment ++;
            return returnValue;
        }

        /// <summary>
        /// Same one-column read and advance as SetStandardUnitPrice; the value is kept as a string,
        /// not parsed.
        /// </summary>
        private string SetMachineLaborMaterialConstitutionRate(IXLWorksheet worksheet, int rowNumber, int conditionCount, ref int increment)
        {
            var returnValue = RemoveHyphen(worksheet.Cell(rowNumber, conditionCount + increment).Value.ToString());
            increment++;
            return returnValue;
        }

        /// <summary>
        /// Same one-column read and advance, but line feeds are also removed after hyphens are
        /// removed.
        /// </summary>
        private string SetConstructionPackageRepresentativeMachineLaborMaterialStandard(IXLWorksheet worksheet, int rowNumber, int conditionCount, ref int increment)
        {
            var returnValue = RemoveLineFeedCode(RemoveHyphen(worksheet.Cell(rowNumber, conditionCount + increment).Value.ToString()));
            increment++;
            return returnValue;
        }

        /// <summary>
        /// Reads two adjacent columns, numerator then denominator, advancing the offset by two. A
        /// cell that is empty after RemoveHyphen gives 1. Any other text goes to decimal.Parse with
        /// the current culture, which throws on non-numeric text and aborts the constructor.
        /// </summary>
        private ConstructionPackageAdjustmentStruct SetAdjustment(IXLWorksheet worksheet, int rowNumber, int conditionCount, ref int increment)
        {
            var returnValue = new ConstructionPackageAdjustmentStruct();
            returnValue.AdjustmentNumerator = (RemoveHyphen(worksheet.Cell(rowNumber, conditionCount + increment).Value.ToString()) == "") ? 1 : decimal.Parse(RemoveHyphen(worksheet.Cell(rowNumber, conditionCount + increment).Value.ToString()));
            increment++;
            returnValue.AdjustmentDenominator = (RemoveHyphen(worksheet.Cell(rowNumber, conditionCount + increment).Value.ToString()) == "") ? 1 : decimal.Parse(RemoveHyphen(worksheet.Cell(rowNumber, conditionCount + increment).Value.ToString()));
            increment++;
            return returnValue;
        }


        private void ReadRepresentativeMachineLaborMaterialStandardSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("代表機労材規格");
                for (int i = 1; i <= worksheet.LastRowUsed().RowNumber(); i++)
                {
                    // Rows 1 and 2 are the two header rows, so data starts at row 3; blank rows
                    // are not skipped.
                    if (i <= 2) continue;
                    var rate = new ConstructionPackageRepresentativeMachineLaborMaterialStandardStruct();
                    rate.ConstitutionItemKey = worksheet.Cell(i, 1).Value.ToString();
                    rate.RepresentativeMachineLaborMaterialStandardName = RemoveHyphen(worksheet.Cell(i, 2).Value.ToString());
                    // Column C mapping: 基礎単価 and 見積単価 both give "10", 歩掛 gives "20", 機械運転単価表 gives
                    // "30", 施工パッケージ gives "40", and anything else gives "00". The stored code
                    // alone cannot tell 基礎単価 and 見積単価 apart.
                    if (worksheet.Cell(i, 3).Value.ToString() == "基礎単価")
                    {
                        rate.ReferenceType = "10";
                    }
                    else if (worksheet.Cell(i, 3).Value.ToString() == "歩掛")
                    {
                        rate.ReferenceType = "20";
                    }
                    else if (worksheet.Cell(i, 3).Value.ToString() == "機械運転単価表")
                    {
                        rate.ReferenceType = "30";
                    }
                    else if (worksheet.Cell(i, 3).Value.ToString() == "施工パッケージ")
                    {
                        rate.ReferenceType = "40";
                    }
                    else if (worksheet.Cell(i, 3).Value.ToString() == "見積単価")
                    {
                        rate.ReferenceType = "10";
                    }
                    else
                    {
                        rate.ReferenceType = "00";
                    }
                    rate.StandardAreaReferenceCodeFormula = RemoveLineFeedCode(RemoveHyphen(worksheet.Cell(i, 4).Value.ToString()));
                    rate.StandardAreaUnitPriceFormula = RemoveLineFeedCode(RemoveHyphen(worksheet.Cell(i, 5).Value.ToString()));
                    rate.StandardAreaUnitPriceRoundFormula = RemoveLineFeedCode(RemoveHyphen(worksheet.Cell(i, 6).Value.ToString()));
                    rate.EstimateAreaReferenceCodeFormula = RemoveLineFeedCode(RemoveHyphen(worksheet.Cell(i, 7).Value.ToString()));
                    rate.EstimateAreaUnitPriceFormula = RemoveLineFeedCode(RemoveHyphen(worksheet.Cell(i, 8).Value.ToString()));
                    rate.EstimateAreaUnitPriceRoundFormula = RemoveLineFeedCode(RemoveHyphen(worksheet.Cell(i, 9).Value.ToString()));
                    rate.ExpenseKindAggregateCode = RemoveLineFeedCode(worksheet.Cell(i, 10).Value.ToString());
                    rate.SelectionFormula = RemoveLineFeedCode(worksheet.Cell(i, 11).Value.ToString());

                    ConstructionPackageRepresentativeMachineLaborMaterialStandards.Add(rate);
                }
            }
        }

        private void ReadFreeLoanMachineValuationSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("無償貸付機械等評価額");
                // 結合セルを行コピー対応
                string machineLaborMaterialKey = "";
                // These values persist across loop iterations. A row with empty column A reuses
                // the previous key and name, and a row with empty column C reuses the previous
                // calculation-target label.
                string machineLaborMaterialTitle = "";
                string formulaTypeName = "";
                for (int i = 1; i <= worksheet.LastRowUsed().RowNumber(); i++)
                {
                    // Row 1 is the only header row on this sheet.
                    if (i <= 1) continue;
                    var rate = new ConstructionPackageFreeLoanMachineValuationStruct();

                    // Example: key in A2, A3 and A4 empty, so rows 2–4 all get the key and name
                    // from row 2. The name is refreshed only together with the key, so text in B
                    // is ignored on rows where A is empty.
                    if (worksheet.Cell(i, 1).Value.ToString() != "")
                    {
                        machineLaborMaterialKey = worksheet.Cell(i, 1).Value.ToString();
                        machineLaborMaterialTitle = worksheet.Cell(i, 2).Value.ToString();
                    }
                    rate.ConstitutionItemKey = machineLaborMaterialKey;
                    rate.RepresentativeMachineLaborMaterialStandardName = machineLaborMaterialTitle;

                    if (worksheet.Cell(i, 3).Value.ToString() != "")
                    {
                        formulaTypeName = worksheet.Cell(i, 3).Value.ToString();
                    }

                    // Label mapping: 供用日当り換算損料 gives 1, 時間（日）当り換算損料 gives 2, 時間（日）当り貸与損料 gives 3,
                    // 供用日当りの損耗品及び補修費 gives 4, and 時間当りの損耗品及び補修費 gives 5.
                    if (formulaTypeName == "供用日当り換算損料")
                    {
                        rate.FormulaType = 1;
                    }
                    else if (formulaTypeName == "時間（日）当り換算損料")
                    {
                        rate.FormulaType = 2;
                    }
                    else if (formulaTypeName == "時間（日）当り貸与損料")
                    {
                        rate.FormulaType = 3;
                    }
                    else if (formulaTypeName == "供用日当りの損耗品及び補修費")
                    {
                        rate.FormulaType = 4;
                    }
                    else if (formulaTypeName == "時間当りの損耗品及び補修費")
                    {
                        rate.FormulaType = 5;
                    }
                    else
                    {
                        // An unrecognised label, including a blank column C before any label has
                        // been seen, records an error without a row number. The row is still
                        // added, with FormulaType left at 0.
                        DataErrors.Add(string.Format("計算対象: {0}", formulaTypeName));
                    }
                    // The formula row number from column D is converted with
                    // TypeConverter.ConvertStringToShort and stored in a long field.
                    rate.FormulaSequence = TypeConverter.ConvertStringToShort(worksheet.Cell(i, 4).Value.ToString());
                    rate.Formula = RemoveLineFeedCode(RemoveHyphen(worksheet.Cell(i, 5).Value.ToString()));
                    rate.RoundFormula = RemoveLineFeedCode(RemoveHyphen(worksheet.Cell(i, 6).Value.ToString()));

                    ConstructionPackageFreeLoanMachineValuations.Add(rate);
                }
            }
        }

        private void ReadSuppliedGoodsSelectionSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("支給品費");
                for (int i = 1; i <= worksheet.LastRowUsed().RowNumber(); i++)
                {
                    // Every row after the header is stored, blank rows included.
                    if (i == 1) continue;
                    var rate = new ConstructionPackageSuppliedGoodsSelectionStruct();
                    rate.ConstitutionItemKey = worksheet.Cell(i, 1).Value.ToString();
                    rate.RepresentativeMachineLaborMaterialStandardName = worksheet.Cell(i, 2).Value.ToString();
                    rate.ExpenseKindAggregateCode = RemoveLineFeedCode(worksheet.Cell(i, 3).Value.ToString());
                    rate.SelectionFormula = RemoveLineFeedCode(worksheet.Cell(i, 4).Value.ToString());
                    ConstructionPackageSuppliedGoodsSelections.Add(rate);
                }
            }
        }

        private void ReadConditionDeploymentSheet(XLWorkbook workbook)
        {
            // This sheet is optional for this reader: when no worksheet has this name the method
            // returns and the list stays empty.
            if (!workbook.Worksheets.Any(x => x.Name == "子代価表条件"))
            {
                return;
            }

            {
                var worksheet = workbook.Worksheet("子代価表条件");
                for (int i = 1; i <= worksheet.LastRowUsed().RowNumber(); i++)
                {
                    if (i == 1) continue;

                    // 代価表コード
                    var targetPriceTableCode = RemoveLineFeedCode(worksheet.Cell(i, 1).Value.ToString());
                    // Each missing required field adds its own error with the Excel row number,
                    // and the row is still built and added. A fully blank row inside the used
                    // range therefore yields four errors.
                    if (string.IsNullOrEmpty(targetPriceTableCode))
                    {
                        DataErrors.Add(string.Format("子代価表条件シート{0}行目：代価表コードがありません。", i));
                    }

                    // 代価表タイプ
                    var targetPriceTableType = worksheet.Cell(i, 2).Value.ToString() switch
                    {
                        "歩掛" => "1",
                        "機械運転単価表" => "2",
                        "施工パッケージ" => "3",
                        _ => string.Empty
                    };
                    // An unmatched label maps to an empty string, which this check reports as an
                    // error; the empty string is then stored in the entry.
                    if (string.IsNullOrEmpty(targetPriceTableType))
                    {
                        DataErrors.Add(string.Format("子代価表条件シート{0}行目：代価表タイプが不正です。", i));
                    }

                    // 条件コード
                    var targetConditionCode = RemoveLineFeedCode(worksheet.Cell(i, 3).Value.ToString());
                    if (string.IsNullOrEmpty(targetConditionCode))
                    {
                        DataErrors.Add(string.Format("子代価表条件シート{0}行目：条件コードがありません。", i));
                    }

                    // 条件項目コード
                    var targetConditionItemCode = RemoveLineFeedCode(worksheet.Cell(i, 4).Value.ToString());
                    if (string.IsNullOrEmpty(targetConditionItemCode))
                    {
                        DataErrors.Add(string.Format("子代価表条件シート{0}行目：条件項目コードがありません。", i));
                    }

                    var rate = new ConstructionPackageConditionDeploymentStruct();

                    rate.TargetPriceTableCode = targetPriceTableCode;
                    rate.TargetPriceTableType = targetPriceTableType;
                    rate.TargetConditionCode = targetConditionCode;
                    rate.TargetConditionItemCode = targetConditionItemCode;
                    // The input value is kept exactly as read, while the code columns have line
                    // feeds removed.
                    rate.TextInputValue = worksheet.Cell(i, 5).Value.ToString();
                    rate.BasicUnitPriceCode = RemoveLineFeedCode(worksheet.Cell(i, 6).Value.ToString());
                    rate.Name = worksheet.Cell(i, 7).Value.ToString();
                    rate.StandardName = worksheet.Cell(i, 8).Value.ToString();
                    rate.Unit = worksheet.Cell(i, 9).Value.ToString();
                    // Quantity and UnitPrice are converted with
                    // TypeConverter.ConvertStringToDecimal, not decimal.Parse.
                    rate.Quantity = TypeConverter.ConvertStringToDecimal(worksheet.Cell(i, 10).Value.ToString());
                    rate.UnitPrice = TypeConverter.ConvertStringToDecimal(worksheet.Cell(i, 11).Value.ToString());

                    ConstructionPackageConditionDeployments.Add(rate);
                }
            }
        }
        #endregion

    }
}
