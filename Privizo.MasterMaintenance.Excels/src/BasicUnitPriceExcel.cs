/*
 * Loads a ten-sheet price workbook entirely inside the constructor and exposes each sheet's rows
 * as public lists of structs. The constructor first checks the sheet count, the sheet names and
 * the header cells by position, and it throws before reading anything if FormatErrors holds
 * entries. It then reads each sheet by name and skips its header rows. Every bad value is added to
 * DataErrors instead of stopping the read, so one failing file reports all of its problems at
 * once. Some checks compare sheets, so the base price sheet must be read before the unit
 * conversion sheet, and the addition and coefficient sheets before their cross-check. After the
 * workbook is closed, the constructor throws if IsValidData reports failure.
 */
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.RoundSetting.Entities;
using Privizo.Types;

namespace Privizo.MasterMaintenance.Excels
{
    /// <summary>
    /// An instance exists only once every sheet has been read and IsValidData has passed. The lists
    /// are filled in the constructor and never reloaded. Only the base price list is exposed
    /// read-only; the others are public lists or a public field, so callers can still change their
    /// contents afterwards.
    /// </summary>
    public class BasicUnitPriceExcel : Bases.BaseExcel
    {
        /// <summary>
        /// 基礎単価シートの構造体
        /// </summary>
        public struct BasicUnitPriceStruct
        {
            /// <summary>
            /// 基礎単価コード
            /// </summary>
            public string BasicUnitPriceCode;
            /// <summary>
            /// 基礎単価表示コード
            /// </summary>
            public string BasicUnitPriceDisplayCode;
            /// <summary>
            /// 基礎単価名称
            /// </summary>
            public string BasicUnitPriceName;
            /// <summary>
            /// 基礎単価名称カナ
            /// </summary>
            public string BasicUnitPriceNameKana;
            /// <summary>
            /// 基礎単価名称別名
            /// </summary>
            public string BasicUnitPriceNameAlias;
            /// <summary>
            /// 基礎単価規格名称
            /// </summary>
            public string BasicUnitPriceStandardName;
            /// <summary>
            /// 基礎単価集計分類コード
            /// </summary>
            public string BasicUnitPriceAggregateCategoryCode;
            /// <summary>
            /// 単位
            /// </summary>
            public string Unit;
            /// <summary>
            /// 単価
            /// </summary>
            public decimal UnitPrice;
            /// <summary>
            /// 単価タイプ (0:標準単価, 1:見積単価)
            /// </summary>
            public short UnitPriceType;
            /// <summary>
            /// 現場閉所補正を付与しない ($true:付与しない, $false:付与する)
            /// </summary>
            public bool IsNotSiteClosingCorrectionTarget;
            /// <summary>
            /// 資料
            /// </summary>
            public string Document;
            /// <summary>
            /// 採用単価
            /// </summary>
            public string SelectionUnitPrice;
            /// <summary>
            /// 更新日
            /// </summary>
            public DateTime UpdateDate;
            /// <summary>
            /// 備考
            /// </summary>
            public string Remarks;
        }

        /// <summary>
        /// 単位変換シートの構造体
        /// </summary>
        public struct BasicUnitPriceUnitConversionStruct
        {
            /// <summary>
            /// 基礎単価コード
            /// </summary>
            public string BasicUnitPriceCode;
            /// <summary>
            /// 基礎単価単位順序
            /// </summary>
            public short BasicUnitPriceUnitSequence;
            /// <summary>
            /// 単位
            /// </summary>
            public string Unit;
            /// <summary>
            /// 係数
            /// </summary>
            public decimal Factor;
            /// <summary>
            /// 端数処理
            /// </summary>
            public string RoundFormula;
        }

        /// <summary>
        /// 基礎単価端数処理シートの構造体
        /// </summary>
        public struct BasicUnitPriceRoundSettingStruct
        {
            /// <summary>
            /// 基礎単価コード
            /// </summary>
            public string BasicUnitPriceCode;
            /// <summary>
            /// 円止め指定Entity
            /// </summary>
            public YenStopEntity YenStop;
            /// <summary>
            /// 有効数字指定Entity
            /// </summary>
            public SignificantDigitsEntity SignificantDigits;
            /// <summary>
            /// 丸め指定Entity
            /// </summary>
            public RoundEntity Round;
        }

        /// <summary>
        /// 基礎単価加算率シートの構造体
        /// </summary>
        public struct BasicUnitPriceAdditionRateStruct
        {
            /// <summary>
            /// 基礎単価コード
            /// </summary>
            public string BasicUnitPriceCode;
            /// <summary>
            /// 加算率記号
            /// </summary>
            public string AdditionSymbol;
            /// <summary>
            /// 加算率名称
            /// </summary>
            public string AdditionName;
            /// <summary>
            /// 加算率(%)
            /// </summary>
            public decimal AdditionRate;
        }

        /// <summary>
        /// 補正係数シートの構造体
        /// </summary>
        public struct BasicUnitPriceCoefficientStruct
        {
            /// <summary>
            /// 基礎単価コード
            /// </summary>
            public string BasicUnitPriceCode;
            /// <summary>
            /// 補正係数記号
            /// </summary>
            public string CoefficientSymbol;
            /// <summary>
            /// 補正係数名称
            /// </summary>
            public string CoefficientName;
            /// <summary>
            /// 補正係数
            /// </summary>
            public decimal Coefficient;
        }

        /// <summary>
        /// 市場単価用_現場閉所補正係数表シートの構造体
        /// </summary>
        public struct MarketUnitPriceSiteClosingCoefficientStruct
        {
            /// <summary>
            /// 現場閉所補正係数コード
            /// </summary>
            public string CoefficientCode;
            /// <summary>
            /// 現場閉所補正達成種別コード
            /// </summary>
            public string AccomplishCode;
            /// <summary>
            /// 名称
            /// </summary>
            public string CoefficientName;
            /// <summary>
            /// 区分
            /// </summary>
            public string CoefficientSection;
            /// <summary>
            /// 補正係数
            /// </summary>
            public decimal Coefficient;
        }

        /// <summary>
        /// 市場単価_現場閉所補正設定シートの構造体
        /// </summary>
        public struct MarketUnitPriceSiteClosingCorrectionStruct
        {
            /// <summary>
            /// 基礎単価コード
            /// </summary>
            public string BasicUnitPriceCode;
            /// <summary>
            /// 現場閉所補正係数コード
            /// </summary>
            public string CoefficientCode;
        }

        /// <summary>
        /// 土木工事標準単価シートの構造体
        /// </summary>
        public struct StandardUnitPriceStruct
        {
            /// <summary>
            /// 基礎単価コード
            /// </summary>
            public string BasicUnitPriceCode;
            /// <summary>
            /// 夜間補正
            /// </summary>
            public short NightCorrectionState;
            /// <summary>
            /// 豪雪補正
            /// </summary>
            public short SnowCorrectionState;
            /// <summary>
            /// 時間的制約
            /// </summary>
            public short TimeConstraintCorrectionState;
            /// <summary>
            /// 現場閉所補正達成種別コード
            /// </summary>
            public string AccomplishCode;
            /// <summary>
            /// 単価
            /// </summary>
            public decimal UnitPrice;
            /// <summary>
            /// 資料
            /// </summary>
            public string Document;
        }

        /// <summary>
        /// 基礎単価シートのリストを取得
        /// </summary>
        public IReadOnlyCollection<BasicUnitPriceStruct> BasicUnitPrices => _BasicUnitPrices.AsReadOnly();

        /// <summary>
        /// 基礎単価シートのリスト
        /// </summary>
        List<BasicUnitPriceStruct> _BasicUnitPrices { get; } = new List<BasicUnitPriceStruct>();

        /// <summary>
        /// 基礎単価端数処理シートのリスト
        /// </summary>
        public List<BasicUnitPriceRoundSettingStruct> BasicUnitPriceRoundSettings = new List<BasicUnitPriceRoundSettingStruct>();

        /// <summary>
        /// 単位変換シートのリスト
        /// </summary>
        public List<BasicUnitPriceUnitConversionStruct> UnitConversions { get; } = new List<BasicUnitPriceUnitConversionStruct>();

        /// <summary>
        /// 基礎単価加算率シートのリスト
        /// </summary>
        public List<BasicUnitPriceAdditionRateStruct> BasicUnitPriceAdditionRates { get; } = new List<BasicUnitPriceAdditionRateStruct>();

        /// <summary>
        /// 補正係数シートのリスト
        /// </summary>
        public List<BasicUnitPriceCoefficientStruct> BasicUnitPriceCoefficients { get; } = new List<BasicUnitPriceCoefficientStruct>();

        /// <summary>
        /// 市場単価用現場閉所補正係数表シートのリスト
        /// </summary>
        public List<MarketUnitPriceSiteClosingCoefficientStruct> MarketUnitPriceSiteClosingCoefficients { get; } = new List<MarketUnitPriceSiteClosingCoefficientStruct>();

        /// <summary>
        /// 市場単価現場閉所補正設定シートのリスト
        /// </summary>
        public List<MarketUnitPriceSiteClosingCorrectionStruct> MarketUnitPriceSiteClosingCorrections { get; } = new List<MarketUnitPriceSiteClosingCorrectionStruct>();

        /// <summary>
        /// 土木工事標準単価シートのリスト
        /// </summary>
        public List<StandardUnitPriceStruct> StandardUnitPrices { get; } = new List<StandardUnitPriceStruct>();

        /// <summary>
        /// The path and version go to the base class. The workbook is then opened from
        /// ExcelFilePath.Value, not from the excelfilePath parameter directly.
        /// </summary>
        public BasicUnitPriceExcel( FilePathElement excelfilePath, BasicUnitPriceExcelVersion excelVersion )
            : base(excelfilePath, excelVersion )
        {
            // All sheet reading happens inside this block, so the file is open only while rows are
            // copied into the lists. The final data check after the block uses only those lists.
            using ( var workbook = new XLWorkbook( ExcelFilePath.Value ) )
            {
                // Format errors stop construction before any row is read. The readers below open
                // sheets by the names checked here and read fixed column numbers that match the
                // checked headers.
                if ( !IsValidFormat(workbook ) ) throw new Exception(GetFormatErrorString() );

                // The base price sheet must be read first, because the unit conversion reader
                // looks up each of its codes in _BasicUnitPrices. Reading it later would report
                // every conversion row as having an unknown code.
                ReadBasicUnitPriceSheet( workbook );
                // Duplicate codes are found only within this sheet; its codes are not looked up in
                // the base price list.
                ReadBasicUnitPriceRoundSettingSheet(workbook);
                ReadBasicUnitPriceUnitConversionSheet( workbook );

                // Both the addition rate list and the coefficient list must be complete before
                // DuplicateCheckAdditionAndCoefficient runs, since it joins the two on code and
                // symbol.
                ReadBasicUnitPriceAdditionRateSheet( workbook );
                ReadBasicUnitPriceCoefficientSheet( workbook );
                DuplicateCheckAdditionAndCoefficient();

                // These three readers use no list filled earlier. The standard price reader runs
                // its per-code count checks on its own rows after loading them.
                ReadMarketUnitPriceSiteClosingCoefficientSheet( workbook );
                ReadMarketUnitPriceSiteClosingCorrectionSheet( workbook );
                ReadStandardUnitPriceSheet( workbook );
            }

            // Data errors from every sheet are reported together here, after the file has been
            // closed. Each reader keeps adding rows even when a row is invalid, so the lists alone
            // do not show which rows failed.
            if ( IsValidData() == false ) throw new Exception( GetDataErrorString() );
        }

        /// <summary>
        /// The result depends on the sheet count and on whether FormatErrors holds anything after
        /// every check. All sheets and headers are examined even after the first mismatch, which
        /// gives one complete list of layout problems. Sheets are addressed by position here but by
        /// name in the readers, so both the order and the names must match.
        /// </summary>
        bool IsValidFormat( XLWorkbook workbook )
        {
            // Reused by every sheet to build addresses such as "A" + 1 = "A1". On sheet 2 it
            // switches between header rows 1 and 2.
            int row;
            // A wrong sheet count returns at once, without checking any names or headers.
            // Worksheet(1) to Worksheet(10) below are therefore only reached when the count check
            // passes.
            if ( !IsValidSheetCount( workbook, 10 ) ) return false;

            {
                var worksheet = workbook.Worksheet( 1 );
                SheetNameChecker( worksheet, "基礎単価" );

                // Headers A to O sit in row 1 and line up with the column numbers 1 to 15 that
                // ReadBasicUnitPriceSheet reads. Inserting a column means changing both places.
                row = 1;
                FormatChecker( worksheet.Cell( "A" + row ), "基礎単価コード"                 );
                FormatChecker( worksheet.Cell( "B" + row ), "基礎単価表示コード"             );
                FormatChecker( worksheet.Cell( "C" + row ), "基礎単価名称"                   );
                FormatChecker( worksheet.Cell( "D" + row ), "基礎単価名称カナ"               );
                FormatChecker( worksheet.Cell( "E" + row ), "基礎単価名称別名"               );
                FormatChecker( worksheet.Cell( "F" + row ), "基礎単価規格名称"               );
                FormatChecker( worksheet.Cell( "G" + row ), "基礎単価集計分類コード"         );
                FormatChecker( worksheet.Cell( "H" + row ), "単位"                           );
                FormatChecker( worksheet.Cell( "I" + row ), "単価"                           );
                FormatChecker( worksheet.Cell( "J" + row ), "単価タイプ"                     );
                FormatChecker( worksheet.Cell( "K" + row ), "現場閉所補正を付与しない"       );
                FormatChecker( worksheet.Cell( "L" + row ), "資料"                           );
                FormatChecker( worksheet.Cell( "M" + row ), "採用単価"                       );
                FormatChecker( worksheet.Cell( "N" + row ), "更新日"                         );
                FormatChecker( worksheet.Cell( "O" + row ), "備考"                           );
            }

            {
                var worksheet = workbook.Worksheet( 2 );
                SheetNameChecker( worksheet, "端数処理" );

                // This sheet has a two-row header. Row 1 holds the group labels (円止め at B, 有効数字 at
                // E, 丸め at H) and row 2 holds the sub-labels under each group, which is why
                // ReadBasicUnitPriceRoundSettingSheet starts its data at row 3.
                row = 1;
                FormatChecker( worksheet.Cell( "A" + row ), "基礎単価コード" );
                FormatChecker( worksheet.Cell( "B" + row ), "円止め" );
                row = 2;
                FormatChecker( worksheet.Cell( "B" + row ), "有無" );
                FormatChecker( worksheet.Cell( "C" + row ), "桁数" );
                FormatChecker( worksheet.Cell( "D" + row ), "方法" );
                row = 1;
                FormatChecker( worksheet.Cell( "E" + row ), "有効数字" );
                row = 2;
                FormatChecker( worksheet.Cell( "E" + row ), "有無" );
                FormatChecker( worksheet.Cell( "F" + row ), "桁数" );
                FormatChecker( worksheet.Cell( "G" + row ), "方法" );
                // The 丸め group has no 有無 column, so its digits and method sit in H and I. The
                // reader builds RoundEntity from those two cells only.
                row = 1;
                FormatChecker( worksheet.Cell( "H" + row ), "丸め" );
                row = 2;
                FormatChecker( worksheet.Cell( "H" + row ), "桁数" );
                FormatChecker( worksheet.Cell( "I" + row ), "方法" );
            }

            {
                var worksheet = workbook.Worksheet( 3 );
                SheetNameChecker( worksheet, "単位変換" );

                row = 1;
                // Columns A to D map to the code, unit, factor and rounding text read by
                // ReadBasicUnitPriceUnitConversionSheet. The sequence number that reader stores
                // has no column of its own.
                FormatChecker( worksheet.Cell( "A" + row ), "基礎単価コード"     );
                FormatChecker( worksheet.Cell( "B" + row ), "単位"               );
                FormatChecker( worksheet.Cell( "C" + row ), "係数"               );
                FormatChecker( worksheet.Cell( "D" + row ), "端数処理"           );
            }

            {
                var worksheet = workbook.Worksheet( 4 );
                // Addition rates are read from columns A to D, with data starting at row 2.
                SheetNameChecker( worksheet, "加算率" );

                row = 1;
                FormatChecker( worksheet.Cell( "A" + row ), "基礎単価コード"     );
                FormatChecker( worksheet.Cell( "B" + row ), "加算率記号"         );
                FormatChecker( worksheet.Cell( "C" + row ), "加算率名称"         );
                FormatChecker( worksheet.Cell( "D" + row ), "加算率(%)"          );
            }

            {
                var worksheet = workbook.Worksheet( 5 );
                SheetNameChecker( worksheet, "補正係数" );

                row = 1;
                FormatChecker( worksheet.Cell( "A" + row ), "基礎単価コード"           );
                // B1 and C1 are written as literal addresses but equal "B" + row and "C" + row
                // while row is 1, so the whole header row is checked as on the other sheets.
                FormatChecker( worksheet.Cell( "B1" ),      "補正係数記号"             );
                FormatChecker( worksheet.Cell( "C1" ),      "補正係数名称"             );
                FormatChecker( worksheet.Cell( "D" + row ), "補正係数"                 );
            }

            {
                var worksheet = workbook.Worksheet( 6 );
                // Sheet 6 holds the coefficient table and sheet 7 holds the per-price assignments
                // that name its codes. Both are checked only for layout here.
                SheetNameChecker( worksheet, "市場単価用_現場閉所補正係数表" );

                row = 1;
                FormatChecker( worksheet.Cell( "A" + row ), "現場閉所補正係数コード"         );
                FormatChecker( worksheet.Cell( "B" + row ), "現場閉所補正達成種別コード"     );
                FormatChecker( worksheet.Cell( "C" + row ), "名称"                           );
                FormatChecker( worksheet.Cell( "D" + row ), "区分"                           );
                FormatChecker( worksheet.Cell( "E" + row ), "補正係数"                       );
            }

            {
                var worksheet = workbook.Worksheet( 7 );
                SheetNameChecker( worksheet, "市場単価_現場閉所補正設定" );

                row = 1;
                FormatChecker( worksheet.Cell( "A" + row ), "基礎単価コード"                 );
                FormatChecker( worksheet.Cell( "B" + row ), "現場閉所補正係数コード"         );
            }

            // Columns B to D hold the night, snow and time-constraint labels that
            // ReadStandardUnitPriceSheet maps onto EnumNightType, EnumSnowType and EnumTimeType.
            {
                var worksheet = workbook.Worksheet( 8 );
                SheetNameChecker( worksheet, "土木工事標準単価" );

                row = 1;
                FormatChecker( worksheet.Cell( "A" + row ), "基礎単価コード"                        );
                FormatChecker( worksheet.Cell( "B" + row ), "夜間補正"                              );
                FormatChecker( worksheet.Cell( "C" + row ), "豪雪補正"                              );
                FormatChecker( worksheet.Cell( "D" + row ), "時間的制約"                            );
                FormatChecker( worksheet.Cell( "E" + row ), "現場閉所補正達成種別コード"            );
                FormatChecker( worksheet.Cell( "F" + row ), "単価"                                  );
                FormatChecker( worksheet.Cell( "G" + row ), "資料"                                  );
            }

            // The version sheet and the Master sheet are part of the required layout, but this
            // class never reads them into any list.
            {
                var worksheet = workbook.Worksheet( 9 );
                SheetNameChecker( worksheet, "バージョン" );

                row = 1;
                FormatChecker( worksheet.Cell( "A" + row ), "名称"          );
            }

            // Only the name of the tenth sheet is checked; its cells are not inspected.
            { var worksheet = workbook.Worksheet( 10 ); SheetNameChecker( worksheet, "Master" ); }

            // Returns false when any header or name check recorded a problem, so the constructor
            // throws before reading data.
            if (FormatErrors.Any()) return false;

            return true;
        }

        /// <summary>
        /// Copies every row below the header into _BasicUnitPrices, including rows with errors, so
        /// later lookups by code see all of them.
        /// </summary>
        void ReadBasicUnitPriceSheet( XLWorkbook workbook )
        {
            {
                var worksheet = workbook.Worksheet( "基礎単価" );
                // LastRowUsed is read on each pass, and row 1 is skipped by the check below, so
                // data runs from row 2 to the last used row. Blank rows in between are read as
                // rows of empty strings.
                for ( int row = 1; row <= worksheet.LastRowUsed().RowNumber(); row++ )
                {
                    if (row <= 1) continue;
                    var struct_row = new BasicUnitPriceStruct();
                    struct_row.BasicUnitPriceCode                       = ( worksheet.Cell( row, 1 ).Value ).ToString();
                    struct_row.BasicUnitPriceDisplayCode                = ( worksheet.Cell( row, 2 ).Value ).ToString();
                    struct_row.BasicUnitPriceName                       = ( worksheet.Cell( row, 3 ).Value ).ToString();
                    struct_row.BasicUnitPriceNameKana                   = ( worksheet.Cell( row, 4 ).Value ).ToString();
                    struct_row.BasicUnitPriceNameAlias                  = ( worksheet.Cell( row, 5 ).Value ).ToString();
                    struct_row.BasicUnitPriceStandardName               = ( worksheet.Cell( row, 6 ).Value ).ToString();
                    struct_row.BasicUnitPriceAggregateCategoryCode      = ( worksheet.Cell( row, 7 ).Value ).ToString();
                    struct_row.Unit                                     = ( worksheet.Cell( row, 8 ).Value ).ToString();
                    // A blank price becomes 0. Any other text goes to decimal.TryParse; non-numeric
                    // text such as "abc" adds an error to DataErrors and leaves the price at 0.
                    // For example, "1250" gives 1250.
                    string unitPriceStr                                 = ( worksheet.Cell( row, 9 ).Value ).ToString();
                    if ( unitPriceStr != "" && !decimal.TryParse( unitPriceStr, out struct_row.UnitPrice ) )
                        DataErrors.Add( $"基礎単価シート{row}行目 入力された単価が数値ではありません。 ({unitPriceStr})" );

                    // Only the two exact labels are accepted: 標準単価 gives 0 and 見積単価 gives 1. Any
                    // other text, blank included, adds an error and leaves UnitPriceType at its
                    // default 0, and the row is still stored.
                    switch ( ( worksheet.Cell( row, 10 ).Value ).ToString() )
                    {
                        case "標準単価":
                            struct_row.UnitPriceType = 0;
                            break;
                        case "見積単価":
                            struct_row.UnitPriceType = 1;
                            break;
                        default:
                            DataErrors.Add( $"単価タイプ：{( worksheet.Cell( row, 10 ).Value ).ToString()} はサポートしていません" );
                            break;
                    }

                    // Only a cell holding exactly 〇 sets the flag. A blank cell or any other mark,
                    // including a similar-looking circle character, leaves the flag false without
                    // adding an error.
                    struct_row.IsNotSiteClosingCorrectionTarget         = ( ( worksheet.Cell( row, 11 ).Value ).ToString() == "〇" ) ? true : false;
                    struct_row.Document                                 = ( worksheet.Cell( row, 12 ).Value ).ToString();
                    struct_row.SelectionUnitPrice                       = ( worksheet.Cell( row, 13 ).Value ).ToString();
                    // DateTime.TryParse fails on blank or unreadable text, so a missing update date
                    // adds a data error and leaves UpdateDate at its default.
                    // The text is parsed with the current culture.
                    string updateDateStr                                = ( worksheet.Cell( row, 14 ).Value ).ToString();
                    if ( !DateTime.TryParse( updateDateStr, out struct_row.UpdateDate ) )
                        DataErrors.Add( $"基礎単価シート{row}行目 更新日を日付に変換できません。 ({updateDateStr})" );
                    struct_row.Remarks                                  = ( worksheet.Cell( row, 15 ).Value ).ToString();

                    // Rows are added even when the unit price type was rejected, so a failing file
                    // still leaves every row in the list until the constructor throws.
                    _BasicUnitPrices.Add( struct_row );
                }
            }
        }

        /// <summary>
        /// Builds one set of rounding rules per row: a yen-stop rule from columns 2 to 4, a
        /// significant-digits rule from columns 5 to 7 and a rounding rule from columns 8 and 9.
        /// The converters below turn labels into enums and numbers. Unknown or blank labels become
        /// None or 0 without adding any error, so duplicate codes are the only problem reported
        /// from this sheet.
        /// </summary>
        void ReadBasicUnitPriceRoundSettingSheet(XLWorkbook workbook)
        {
            {
                var worksheet = workbook.Worksheet("端数処理");
                for (int row = 1; row <= worksheet.LastRowUsed().RowNumber(); row++)
                {
                    // Rows 1 and 2 are the two-row header checked in IsValidFormat, so data starts
                    // at row 3.
                    if (row <= 2) continue;
                    // The duplicate test compares each code with the rows already added. The first
                    // occurrence passes and each later one adds an error, yet every row is still
                    // stored. Two blank code cells also count as duplicates of each other. The
                    // yen-stop method column goes through
                    // ConvertStringToSignificantDigitsMethodType, which maps the same five labels
                    // as ConvertStringToRoundMethodType.
                    var struct_row = new BasicUnitPriceRoundSettingStruct();

                    //基礎単価コード
                    struct_row.BasicUnitPriceCode = (worksheet.Cell(row, 1).Value).ToString();

                    //基礎単価コードに重複はないか
                    if (BasicUnitPriceRoundSettings.Any(x => x.BasicUnitPriceCode == struct_row.BasicUnitPriceCode))
                        DataErrors.Add($"基礎単価コードが重複しています：{(worksheet.Cell(row, 1).Value).ToString()}");

                    //円止め指定Entity
                    struct_row.YenStop = new YenStopEntity(
                            new IsYenStopElement(worksheet.Cell(row, 2).Value.ToString() == "有" ? true : false),
                        new YenStopLengthElement(ConvertStringToYenStopLengthType(worksheet.Cell(row, 3).Value.ToString())),
                        new YenStopMethodElement(ConvertStringToSignificantDigitsMethodType(worksheet.Cell(row, 4).Value.ToString()))
                        );

                    //有効数字指定Entity
                    struct_row.SignificantDigits = new SignificantDigitsEntity(
                        new IsSignificantDigitsElement(worksheet.Cell(row, 5).Value.ToString() == "有" ? true : false),
                        new SignificantDigitsLengthElement((ConvertStringToInt(worksheet.Cell(row, 6).Value.ToString()))),
                        new SignificantDigitsMethodElement(ConvertStringToRoundMethodType(worksheet.Cell(row, 7).Value.ToString()))
                        );

                    //丸め指定Entity
                    struct_row.Round = new RoundEntity(
                        new RoundLengthElement((ConvertStringToInt(worksheet.Cell(row, 8).Value.ToString()))),
                        new RoundMethodElement(ConvertStringToRoundMethodType(worksheet.Cell(row, 9).Value.ToString()))
                        );

                    //リストに追加
                    BasicUnitPriceRoundSettings.Add(struct_row);
                }
            }
        }

        /// <summary>
        /// 文字列を整数に変換する
        /// </summary>
        /// <param name="value">整数に変換する文字列</param>
        /// <returns>変換結果が失敗の場合はゼロを返す</returns>
        int ConvertStringToInt( string value)
        {
            // A blank cell is read as 0 before parsing, which gives the same result as a failed
            // parse.
            if (value == "") return 0;

            // Any text that int.TryParse rejects, such as "2.5" or "3桁", also gives 0. The caller
            // therefore cannot tell a blank, an invalid value and an explicit 0 apart.
            if (int.TryParse(value, out int result) == false) return 0;

            return result;
        }

        /// <summary>
        /// 1円～10000円止めを意味する文字列を「円止め指定」enumに変換する
        /// </summary>
        /// <param name="value">1円～10000円止めを意味する文字列</param>
        /// <returns>変換できない場合はNon指定を返す</returns>
        YenStopLengthType ConvertStringToYenStopLengthType(string value)
        {
            // Matching is exact on the whole untrimmed label: "100円止め" gives yen100, while "100円"
            // or "100円止め" with a trailing space gives None.
            switch (value)
            {
                case "1円止め":
                    return YenStopLengthType.yen1;
                case "10円止め":
                    return YenStopLengthType.yen10;
                case "100円止め":
                    return YenStopLengthType.yen100;
                case "1000円止め":
                    return YenStopLengthType.yen1000;
                case "10000円止め":
                    return YenStopLengthType.yen10000;
                default:
                    return YenStopLengthType.None;
            }
        }

        /// <summary>
        /// Used for the yen-stop method column. It maps the same five labels to the same
        /// RoundMethodType values as ConvertStringToRoundMethodType.
        /// </summary>
        RoundMethodType ConvertStringToSignificantDigitsMethodType(string value)
        {
            // For example, 五捨六入 gives FiveSixUp and 切り上げ gives RoundUp; blank or unknown text
            // gives None.
            switch (value)
            {
                case "四捨五入":
                    return RoundMethodType.Round;
                case "五捨六入":
                    return RoundMethodType.FiveSixUp;
                case "切り捨て":
                    return RoundMethodType.RoundDown;
                case "切り上げ":
                    return RoundMethodType.RoundUp;
                case "銀行丸め":
                    return RoundMethodType.BankersRounding;
                default:
                    return RoundMethodType.None;
            }
        }

        RoundMethodType ConvertStringToRoundMethodType(string value)
        {
            // Matched exactly against the untrimmed cell text. For example, 銀行丸め gives
            // BankersRounding, but 銀行丸め with a trailing space gives None.
            switch (value)
            {
                case "四捨五入":
                    return RoundMethodType.Round;
                case "五捨六入":
                    return RoundMethodType.FiveSixUp;
                case "切り捨て":
                    return RoundMethodType.RoundDown;
                case "切り上げ":
                    return RoundMethodType.RoundUp;
                case "銀行丸め":
                    return RoundMethodType.BankersRounding;
                default:
                    return RoundMethodType.None;
            }
        }

        /// <summary>
        /// Reads conversion rows from row 2 on. It numbers each unit within its base price code and
        /// checks that the code exists in _BasicUnitPrices, which therefore has to be filled first.
        /// Bad factors and unknown codes become errors, but every row is still added.
        /// </summary>
        void ReadBasicUnitPriceUnitConversionSheet( XLWorkbook workbook )
        {
            {
                var worksheet = workbook.Worksheet( "単位変換" );
                for ( int row = 1; row <= worksheet.LastRowUsed().RowNumber(); row++ )
                {
                    if (row <= 1) continue;
                    var struct_row = new BasicUnitPriceUnitConversionStruct();
                    struct_row.BasicUnitPriceCode               = ( worksheet.Cell( row, 1 ).Value ).ToString();
                    // The sequence is 1 plus the number of earlier rows with the same code, so
                    // units are numbered in sheet order per code even when the rows are not
                    // adjacent. For example, codes A, B, A get 1, 1 and 2. Blank codes form their
                    // own group too.
                    struct_row.BasicUnitPriceUnitSequence       = ( short )( UnitConversions.Count( x => x.BasicUnitPriceCode == struct_row.BasicUnitPriceCode ) + 1 );
                    struct_row.Unit                             = ( worksheet.Cell( row, 2 ).Value ).ToString();
                    // When parsing fails, Factor stays 0 and the row is kept; the error gives the
                    // row number and the code.
                    if (decimal.TryParse( ( worksheet.Cell( row, 3 ).Value ).ToString(), out decimal decimalValue ))
                    {
                        struct_row.Factor                           = decimalValue;
                    }
                    else
                    {
                        DataErrors.Add( $"単位変換シート{row}行目({struct_row.BasicUnitPriceCode})の係数を数値に変換できません。" );
                    }
                    // The rounding text is stored as it stands; nothing here checks it.
                    struct_row.RoundFormula                     = ( worksheet.Cell( row, 4 ).Value ).ToString();

                    // Neither this code nor the base price codes are trimmed, so a trailing space
                    // in either sheet makes the lookup fail and adds this error.
                    if ( _BasicUnitPrices.Any( x => x.BasicUnitPriceCode == struct_row.BasicUnitPriceCode ) == false )
                    {
                        DataErrors.Add( $"単位変換シート{row}行目({struct_row.BasicUnitPriceCode})の基礎単価コードが基礎単価シートにありません。" );
                    }

                    UnitConversions.Add( struct_row );
                }
            }
        }

        /// <summary>
        /// Reads addition rates from row 2 on, trimming the code, symbol and rate text. Each
        /// missing or invalid value adds its own error, and the row is stored anyway, with a rate
        /// of 0 when parsing failed.
        /// </summary>
        void ReadBasicUnitPriceAdditionRateSheet( XLWorkbook workbook )
        {
            {
                var ws = workbook.Worksheet( "加算率" );
                for ( int row = 2; row <= ws.LastRowUsed().RowNumber(); row++ )
                {
                    string basicUnitPriceCode = ( ws.Cell( row, 1 ).Value ).ToString().Trim();
                    // A blank code is reported but the row continues. It still takes part in
                    // DuplicateCheckAdditionAndCoefficient under the empty code.
                    if (string.IsNullOrEmpty( basicUnitPriceCode )) DataErrors.Add( $"加算率シート{row}行目 基礎単価コードが入力されていません。" );

                    // Symbols beginning with CR are refused. The test runs after Trim, so leading
                    // spaces do not hide the prefix, and a blank symbol gets only the
                    // missing-value message.
                    string additionSymbol = ( ws.Cell( row, 2 ).Value ).ToString().Trim();
                    if (string.IsNullOrEmpty( additionSymbol ))
                        DataErrors.Add( $"加算率シート{row}行目 加算率記号が入力されていません。" );
                    else if (additionSymbol.StartsWith( "CR" ))
                        DataErrors.Add( $"加算率シート{row}行目 加算率記号の先頭に「CR」を使用しないでください。" );
                    string additionName = ( ws.Cell( row, 3 ).Value ).ToString();
                    string additionRateStr = ( ws.Cell( row, 4 ).Value ).ToString().Trim();
                    // A blank rate adds two errors, because TryParse also fails on the empty
                    // string: one for the missing value and one for not being a number.
                    if (string.IsNullOrEmpty( additionRateStr ))
                        DataErrors.Add( $"加算率シート{row}行目 加算率が入力されていません。" );
                    if (decimal.TryParse( additionRateStr, out decimal additionRate ) == false)
                        DataErrors.Add( $"加算率シート{row}行目 入力された加算率が数値ではありません。 ({additionRateStr})" );

                    BasicUnitPriceAdditionRateStruct data = new BasicUnitPriceAdditionRateStruct();
                    data.BasicUnitPriceCode = basicUnitPriceCode;
                    data.AdditionSymbol = additionSymbol;
                    data.AdditionName = additionName;
                    // After a failed parse the out variable is 0, so rows already reported as
                    // errors store a rate of 0.
                    data.AdditionRate = additionRate;
                    BasicUnitPriceAdditionRates.Add( data );
                }
            }
        }

        /// <summary>
        /// Follows the same steps as the addition rate reader, on the coefficient sheet, including
        /// the CR prefix rule. Its symbols are later compared with the addition symbols of the same
        /// code.
        /// </summary>
        void ReadBasicUnitPriceCoefficientSheet( XLWorkbook workbook )
        {
            {
                var ws = workbook.Worksheet( "補正係数" );
                for ( int row = 2; row <= ws.LastRowUsed().RowNumber(); row++ )
                {
                    string basicUnitPriceCode = ( ws.Cell( row, 1 ).Value ).ToString().Trim();
                    if (string.IsNullOrEmpty( basicUnitPriceCode )) DataErrors.Add( $"補正係数シート{row}行目 基礎単価コードが入力されていません。" );

                    string coefficientSymbol = ( ws.Cell( row, 2 ).Value ).ToString().Trim();
                    if (string.IsNullOrEmpty( coefficientSymbol ))
                        DataErrors.Add( $"補正係数シート{row}行目 補正係数記号が入力されていません。" );
                    else if (coefficientSymbol.StartsWith( "CR" ))
                        DataErrors.Add( $"補正係数シート{row}行目 補正係数記号の先頭に「CR」を使用しないでください。" );
                    string coefficientName = ( ws.Cell( row, 3 ).Value ).ToString();
                    // Unlike the code and symbol, this text is not trimmed. However,
                    // decimal.TryParse with its default style accepts surrounding spaces, so "
                    // 1.05 " still gives 1.05. Blank text adds both the missing-value and the
                    // not-a-number errors.
                    string coefficientStr = ( ws.Cell( row, 4 ).Value ).ToString();
                    if (string.IsNullOrEmpty( coefficientStr )) DataErrors.Add( $"補正係数シート{row}行目 補正係数が入力されていません。" );
                    if (decimal.TryParse( coefficientStr, out decimal coefficient ) == false)
                        DataErrors.Add( $"補正係数シート{row}行目 入力された補正係数が数値ではありません。 ({coefficientStr})" );

                    BasicUnitPriceCoefficientStruct data = new BasicUnitPriceCoefficientStruct();
                    data.BasicUnitPriceCode = basicUnitPriceCode;
                    data.CoefficientSymbol = coefficientSymbol;
                    data.CoefficientName = coefficientName;
                    data.Coefficient = coefficient;
                    BasicUnitPriceCoefficients.Add( data );
                }
            }
        }

        /// <summary>
        /// For each code found on the addition rate sheet, joins its addition symbols with the
        /// coefficient symbols of the same code. Any shared symbol adds one error naming the code
        /// and the first clash. Codes that appear only on the coefficient sheet have nothing to
        /// clash with, and repeated symbols within one sheet are not checked here.
        /// </summary>
        void DuplicateCheckAdditionAndCoefficient()
        {
            string[] distinctUnitPriceCodesAddition = BasicUnitPriceAdditionRates.Select( x => x.BasicUnitPriceCode ).Distinct().ToArray();
            for ( int i = 0; i < distinctUnitPriceCodesAddition.Length; i++ )
            {
                string basicUnitPriceCode = distinctUnitPriceCodesAddition[ i ];
                var filteredAdditionRates = BasicUnitPriceAdditionRates.Where( x => x.BasicUnitPriceCode == basicUnitPriceCode ).ToArray();
                var filteredCoefficients = BasicUnitPriceCoefficients.Where( x => x.BasicUnitPriceCode == basicUnitPriceCode ).ToArray();

                // This is an inner join on symbol equality. For example, code X with addition
                // symbols A1 and B2 and coefficient symbols B2 and C3 yields one pair, so the
                // error ends with X B2. Several clashes still give only one error per code.
                var duplicates = filteredAdditionRates
                     .Join( filteredCoefficients, a => a.AdditionSymbol, c => c.CoefficientSymbol, ( a, c ) => (a, c) )
                     .ToArray();
                if (duplicates.Any())
                    DataErrors.Add( "同一基礎単価コードで加算率記号(加算率シート)と補正係数記号(補正係数シート)の重複があります。 "
                        + basicUnitPriceCode + " " + duplicates.First().a.AdditionSymbol );
            }
        }

        /// <summary>
        /// Reads the site-closing coefficient table from row 2. The coefficient and achievement
        /// codes are trimmed and required, and name and section are free text. A blank or
        /// non-numeric coefficient is reported and stored as 0. Coefficient codes are not checked
        /// for duplicates here.
        /// </summary>
        void ReadMarketUnitPriceSiteClosingCoefficientSheet( XLWorkbook workbook )
        {
            {
                var ws = workbook.Worksheet( "市場単価用_現場閉所補正係数表" );
                for ( int row = 2; row <= ws.LastRowUsed().RowNumber(); row++ )
                {
                    string coefficientCode = ( ws.Cell( row, 1 ).Value ).ToString().Trim();
                    if (string.IsNullOrEmpty( coefficientCode )) DataErrors.Add( $"市場単価用_現場閉所補正係数表シート{row}行目 現場閉所補正係数コードが入力されていません。" );

                    string accomplishCode = ( ws.Cell( row, 2 ).Value ).ToString().Trim();
                    if (string.IsNullOrEmpty( accomplishCode )) DataErrors.Add( $"市場単価用_現場閉所補正係数表シート{row}行目 現場閉所補正達成種別コードが入力されていません。" );

                    string coefficientName = ( ws.Cell( row, 3 ).Value ).ToString();
                    string coefficientSection = ( ws.Cell( row, 4 ).Value ).ToString();
                    string coefficientStr = ( ws.Cell( row, 5 ).Value ).ToString();
                    if (string.IsNullOrEmpty( coefficientStr )) DataErrors.Add( $"市場単価用_現場閉所補正係数表シート{row}行目 補正係数が入力されていません。" );
                    // A blank cell fails both tests, so it adds two errors for the same row.
                    if (decimal.TryParse( coefficientStr, out decimal coefficient ) == false) DataErrors.Add( $"市場単価用_現場閉所補正係数表シート{row}行目 入力された補正係数が数値ではありません。 ({coefficientStr})" );

                    BasicUnitPriceExcel.MarketUnitPriceSiteClosingCoefficientStruct data = new MarketUnitPriceSiteClosingCoefficientStruct();
                    data.CoefficientCode = coefficientCode;
                    data.AccomplishCode = accomplishCode;
                    data.CoefficientName = coefficientName;
                    data.CoefficientSection = coefficientSection;
                    data.Coefficient = coefficient;
                    MarketUnitPriceSiteClosingCoefficients.Add( data );
                }
            }
        }

        /// <summary>
        /// Reads which coefficient code each base price code uses. Both codes are trimmed and must
        /// be present, but this method looks neither up in the coefficient table or the base price
        /// list. Repeated pairs are kept as separate rows.
        /// </summary>
        void ReadMarketUnitPriceSiteClosingCorrectionSheet( XLWorkbook workbook )
        {
            {
                var ws = workbook.Worksheet( "市場単価_現場閉所補正設定" );
                for ( int row = 2; row <= ws.LastRowUsed().RowNumber(); row++ )
                {
                    string basicUnitPriceCode = ( ws.Cell( row, 1 ).Value ).ToString().Trim();
                    if (string.IsNullOrEmpty( basicUnitPriceCode )) DataErrors.Add( $"市場単価_現場閉所補正設定シート{row}行目 基礎単価コードが入力されていません。" );

                    string coefficientCode = ( ws.Cell( row, 2 ).Value ).ToString().Trim();
                    if (string.IsNullOrEmpty( coefficientCode )) DataErrors.Add( $"市場単価_現場閉所補正設定シート{row}行目 現場閉所補正係数コードが入力されていません。" );

                    BasicUnitPriceExcel.MarketUnitPriceSiteClosingCorrectionStruct data = new BasicUnitPriceExcel.MarketUnitPriceSiteClosingCorrectionStruct();
                    data.BasicUnitPriceCode = basicUnitPriceCode;
                    data.CoefficientCode = coefficientCode;
                    MarketUnitPriceSiteClosingCorrections.Add( data );
                }
            }
        }

        /// <summary>
        /// Loads standard prices in one pass, turning the three correction labels into enum values.
        /// A second pass then checks, per base price code, that the correction variants and
        /// achievement codes come in matching numbers. Invalid labels are stored as the
        /// NotSupported value, and the count checks leave those rows out because they count only
        /// the supported values.
        /// </summary>
        void ReadStandardUnitPriceSheet( XLWorkbook workbook )
        {
            {
                var ws = workbook.Worksheet( "土木工事標準単価" );
                for ( int row = 2; row <= ws.LastRowUsed().RowNumber(); row++ )
                {
                    string basicUnitPriceCode = ( ws.Cell( row, 1 ).Value ).ToString().Trim();
                    if (string.IsNullOrEmpty( basicUnitPriceCode )) DataErrors.Add( $"土木工事標準単価シート{row}行目 基礎単価コードが入力されていません。" );

                    string nightStr = ( ws.Cell( row, 2 ).Value ).ToString().Trim();
                    // Labels must match exactly after Trim, and a blank cell counts as daytime. So
                    // "" and "0:無(昼間)" give Day, "1:夜間" gives Night, and text such as "0" or "夜間"
                    // gives NotSupported.
                    BasicUnitPriceExcel.EnumNightType night = nightStr switch
                    {
                        "0:無(昼間)" or "" => BasicUnitPriceExcel.EnumNightType.Day,
                        "1:夜間" => BasicUnitPriceExcel.EnumNightType.Night,
                        _ => BasicUnitPriceExcel.EnumNightType.NotSupported
                    };
                    // The row is still stored with the NotSupported value 2, so it is left out of
                    // both night counts below.
                    if (night == BasicUnitPriceExcel.EnumNightType.NotSupported )
                    {
                        DataErrors.Add( $"土木工事標準単価シート{row}行目 夜間補正の入力値が不正です。 ({nightStr})" );
                    }
                    string snowStr = ( ws.Cell( row, 3 ).Value ).ToString().Trim();
                    // A blank cell also means no snow correction; besides it, only "0:無" and "1:有"
                    // are accepted.
                    BasicUnitPriceExcel.EnumSnowType snow = snowStr switch
                    {
                        "0:無" or "" => BasicUnitPriceExcel.EnumSnowType.NotAvailable,
                        "1:有" => BasicUnitPriceExcel.EnumSnowType.Available,
                        _ => BasicUnitPriceExcel.EnumSnowType.NotSupported
                    };
                    if (snow == BasicUnitPriceExcel.EnumSnowType.NotSupported)
                    {
                        DataErrors.Add( $"土木工事標準単価シート{row}行目 豪雪補正の入力値が不正です。 ({snowStr})" );
                    }
                    string timeStr = ( ws.Cell( row, 4 ).Value ).ToString().Trim();
                    // Time constraint has three supported levels, 0 to 2, and a blank cell counts
                    // as level 0.
                    BasicUnitPriceExcel.EnumTimeType time = timeStr switch
                    {
                        "0:無" or "" => BasicUnitPriceExcel.EnumTimeType.NotAvailable,
                        "1:受ける" => BasicUnitPriceExcel.EnumTimeType.Available,
                        "2:著しく受ける" => BasicUnitPriceExcel.EnumTimeType.Remarkable,
                        _ => BasicUnitPriceExcel.EnumTimeType.NotSupported
                    };
                    if (time == BasicUnitPriceExcel.EnumTimeType.NotSupported)
                    {
                        DataErrors.Add( $"土木工事標準単価シート{row}行目 時間的制約の入力値が不正です。 ({timeStr})" );
                    }

                    // The achievement code is optional and may be blank. Blank codes are grouped
                    // together in the count check below.
                    string accomplishCode = ( ws.Cell( row, 5 ).Value ).ToString().Trim();
                    string unitPriceStr = ( ws.Cell( row, 6 ).Value ).ToString();
                    // A blank price adds both this error and the not-a-number error below, and the
                    // price is then stored as 0.
                    if (string.IsNullOrEmpty( unitPriceStr )) DataErrors.Add( $"土木工事標準単価シート{row}行目 単価が入力されていません。" );
                    if (decimal.TryParse( unitPriceStr, out decimal unitPrice ) == false)
                        DataErrors.Add( $"土木工事標準単価シート{row}行目 入力された単価が数値ではありません。 ({unitPriceStr})" );
                    string document = ( ws.Cell( row, 7 ).Value ).ToString();
                    BasicUnitPriceExcel.StandardUnitPriceStruct data = new BasicUnitPriceExcel.StandardUnitPriceStruct();
                    data.BasicUnitPriceCode = basicUnitPriceCode;
                    // The enums are short-based, so the stored values are their numbers; for night
                    // that is Day 0, Night 1 and NotSupported 2.
                    data.NightCorrectionState = ( short )night;
                    data.SnowCorrectionState = ( short )snow;
                    data.TimeConstraintCorrectionState = ( short )time;
                    data.AccomplishCode = accomplishCode;
                    data.UnitPrice = unitPrice;
                    data.Document = document;
                    StandardUnitPrices.Add( data );
                }

                // Runs after every row is loaded, so each code's counts cover all of its rows
                // wherever they sit on the sheet. Rows with a blank code form one group of their
                // own.
                string[] distinctUnitPriceCodes = StandardUnitPrices.Select( x => x.BasicUnitPriceCode ).Distinct().ToArray();
                for ( int i = 0; i < distinctUnitPriceCodes.Length; i++ )
                {
                    string basicUnitPriceCode = distinctUnitPriceCodes[ i ];
                    var standardUnitPrices = StandardUnitPrices.Where( x => x.BasicUnitPriceCode == basicUnitPriceCode ).ToArray();

                    // A code may use day rows only. Once it has any night row, it needs at least
                    // one day row and the same number of each. For example, 2 day rows and 1 night
                    // row give the count-mismatch error, 0 day rows and 1 night row give the
                    // night-only error, and 2 and 2 pass.
                    var night_0_Count = standardUnitPrices.Count( x => x.NightCorrectionState == ( short )BasicUnitPriceExcel.EnumNightType.Day );
                    var night_1_Count = standardUnitPrices.Count( x => x.NightCorrectionState == ( short )BasicUnitPriceExcel.EnumNightType.Night );
                    if (night_1_Count > 0)
                    {
                        if (night_0_Count == 0)
                            DataErrors.Add( $"土木工事標準単価シート" + " 基礎単価コード:" + basicUnitPriceCode + " 夜間補正で" + "「1:夜間」のみの設定は不可です。" );
                        else if (night_1_Count != night_0_Count)
                            DataErrors.Add( $"土木工事標準単価シート" + " 基礎単価コード:" + basicUnitPriceCode + " 夜間補正の" + $"件数が合いません。「0:無(昼間)」({night_0_Count}個) 「1:夜間」({night_1_Count}個)" );
                    }

                    // Follows the same rule as night: snow rows need an equal number of no-snow
                    // rows, and a code with only 1:有 rows is refused.
                    var snow_0_Count = standardUnitPrices.Count( x => x.SnowCorrectionState == ( short )BasicUnitPriceExcel.EnumSnowType.NotAvailable );
                    var snow_1_Count = standardUnitPrices.Count( x => x.SnowCorrectionState == ( short )BasicUnitPriceExcel.EnumSnowType.Available );
                    if (snow_1_Count > 0)
                    {
                        if (snow_0_Count == 0)
                            DataErrors.Add( $"土木工事標準単価シート" + " 基礎単価コード:" + basicUnitPriceCode + " 豪雪補正で" + "「1:有」のみの設定は不可です。" );
                        else if (snow_1_Count != snow_0_Count)
                            DataErrors.Add( $"土木工事標準単価シート" + " 基礎単価コード:" + basicUnitPriceCode + " 豪雪補正の" + $"件数が合いません。「0:無」({snow_0_Count}個) 「1:有」({snow_1_Count}個)" );
                    }

                    // Once level 1 or 2 appears, all three levels must have equal counts. For
                    // example, levels 0, 1 and 2 with 2, 2 and 0 rows fail because 2 differs from
                    // 0, while 1, 1 and 1 pass. A code with only level-0 rows is not checked.
                    var time_0_Count = standardUnitPrices.Count( x => x.TimeConstraintCorrectionState == ( short )BasicUnitPriceExcel.EnumTimeType.NotAvailable );
                    var time_1_Count = standardUnitPrices.Count( x => x.TimeConstraintCorrectionState == ( short )BasicUnitPriceExcel.EnumTimeType.Available );
                    var time_2_Count = standardUnitPrices.Count( x => x.TimeConstraintCorrectionState == ( short )BasicUnitPriceExcel.EnumTimeType.Remarkable );
                    if (time_1_Count > 0 || time_2_Count > 0)
                    {
                        if ((time_0_Count != time_1_Count) || ((time_0_Count != time_2_Count)))
                        {
                            DataErrors.Add( $"土木工事標準単価シート" + " 基礎単価コード:" + basicUnitPriceCode + " 時間的制約の" +
                                $"件数が合いません。 「0:無し」({time_0_Count}個) 「1:受ける」({time_1_Count}個) 「2:著しく受ける」({time_2_Count}個)" );
                        }
                    }

                    // Groups the code's rows by achievement code, blank included, and requires
                    // every group to have the same size. For example, A, A, B gives counts 2 and
                    // 1, so the error lists A 2 and B 1. The sets A, B or all blank pass.
                    var groupedAccomplishs = standardUnitPrices
                        .Select( x => x.AccomplishCode )
                        .GroupBy( x => x )
                        .Select( x => (code: x.Key, count: x.Count()) )
                        .ToArray();
                    if (groupedAccomplishs.Select( x => x.count ).Distinct().Count() > 1)
                    {
                        string errorMessage = $"土木工事標準単価シート" + " 基礎単価コード:" + basicUnitPriceCode + " 現場閉所補正達成種別コードに" +
                            "入力されたコードの個数が合いません。";
                        foreach (var str in groupedAccomplishs)
                        {
                            // Blank codes appear as (コード無し) in the message, and each group is on
                            // its own line.
                            var code = string.IsNullOrEmpty( str.code ) ? "(コード無し)" : str.code;
                            errorMessage += System.Environment.NewLine + $" {code} {str.count}個";
                        }
                        DataErrors.Add( errorMessage );
                    }
                }
            }
        }

        /// <summary>
        /// The values match what is stored in SnowCorrectionState. NotSupported marks a label the
        /// reader rejected.
        /// </summary>
        public enum EnumSnowType : short
        {
            NotAvailable = 0,
            Available = 1,
            NotSupported = 2,
        }

        /// <summary>
        /// Stored in TimeConstraintCorrectionState. Levels 0 to 2 are the accepted labels, and
        /// NotSupported 3 marks a rejected one.
        /// </summary>
        public enum EnumTimeType : short
        {
            NotAvailable = 0,
            Available = 1,
            Remarkable = 2,
            NotSupported = 3,
        }

        /// <summary>
        /// Stored in NightCorrectionState. NotSupported 2 marks a rejected label and is left out of
        /// the night counts.
        /// </summary>
        public enum EnumNightType : short
        {
            Day = 0,
            Night = 1,
            NotSupported = 2,
        }
    }
}
