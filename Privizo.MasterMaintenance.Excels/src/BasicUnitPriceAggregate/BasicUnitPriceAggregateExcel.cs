/*
 * Reads a four-sheet workbook into two arrays: 基礎単価集計分類 rows become code, name and type entities,
 * and オリジナル基礎単価集計分類 rows become code and default-flag entities. After the base constructor has
 * confirmed the file and version, this constructor opens the workbook, runs IsValidFormat, and
 * then reads both sheets while collecting DataErrors. It throws if either check left errors. The
 * readers keep going past a bad cell so one exception lists every problem, except that an
 * unrecognised type label throws from ParseBasicUnitPriceTypeShort immediately.
 */
using ClosedXML.Excel;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.BasicUnitPriceAggregate.Entities;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.MasterMaintenance.Excels.BasicUnitPriceAggregate
{
    public class BasicUnitPriceAggregateExcel : BaseExcel
    {
        /// <summary>
        /// 「基礎単価集計分類」シート
        /// </summary>
        public IEnumerable<BasicUnitPriceAggregateEntity> BasicUnitPriceAggregates { get; }

        /// <summary>
        /// 「オリジナル基礎単価集計分類」シート
        /// </summary>
        public IEnumerable<OriginalBasicUnitPriceToAggregateEntity> OriginalBasicUnitPricesToAggregates { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="excelFilePath"></param>
        /// <param name="excelVersion"></param>
        public BasicUnitPriceAggregateExcel(string excelFilePath, BasicUnitPriceAggregateExcelVersion excelVersion) : base(new FilePathElement(excelFilePath), excelVersion)
        {
            // The workbook is opened again here; the one used for the version check was disposed
            // inside the base constructor.
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                if (!IsValidFormat(workbook))      // フォーマットチェック
                {
                    throw new Exception(GetFormatErrorString());
                }
                // Both properties are assigned before the data check, but if that check fails the
                // constructor throws, so no instance with invalid rows is ever returned.
                BasicUnitPriceAggregates = ReadBasicUnitPriceAggregates(workbook);
                OriginalBasicUnitPricesToAggregates = ReadOriginalBasicUnitPricesToAggregates(workbook);
                if (!IsValidData())                                 // データチェック
                {
                    throw new Exception(GetDataErrorString());
                }
            }
        }

        /// <summary>
        /// フォーマットチェック
        /// </summary>
        private bool IsValidFormat(IXLWorkbook workbook)
        {
            // シート数チェック
            if (!IsValidSheetCount(workbook, 4))
            {
                // Returning early keeps workbook.Worksheet(4) from being requested on a workbook
                // with fewer sheets.
                return false;
            }

            // 基礎単価集計分類シートのチェック
            {
                // Sheets are taken by position, so the order must be aggregate, original, version,
                // Master; the name check then confirms each position holds the right sheet.
                var sheet = workbook.Worksheet(1);
                // シート名チェック
                SheetNameChecker(sheet, "基礎単価集計分類");

                FormatChecker(sheet.Cell("A1"), "基礎単価集計分類コード");
                FormatChecker(sheet.Cell("B1"), "基礎単価集計分類名称");
                FormatChecker(sheet.Cell("C1"), "基礎単価タイプ");
            }

            // オリジナル基礎単価集計分類シートのチェック
            {
                var sheet = workbook.Worksheet(2);
                // シート名チェック
                SheetNameChecker(sheet, "オリジナル基礎単価集計分類");

                FormatChecker(sheet.Cell("A1"), "基礎単価集計分類コード");
                // Only row 1 headers are checked here; the readers take data from row 2 onward.
                FormatChecker(sheet.Cell("B1"), "デフォルト");
            }

            // バージョンシートのチェック
            {
                var sheet = workbook.Worksheet(3);
                // シート名チェック
                SheetNameChecker(sheet, "バージョン");

                FormatChecker(sheet.Cell("A1"), "名称");

                // These labels sit in column A beside the B1 name and B2 number that the base
                // class compares with ExcelVersion.
                FormatChecker(sheet.Cell("A2"), "バージョン");
            }
            
            // Masterシートのチェック
            {
                // For Master only the sheet name is checked; none of its cells are read in this
                // class.
                var sheet = workbook.Worksheet(4);
                // シート名チェック
                SheetNameChecker(sheet, "Master");
            }

            // フォーマットエラーのリストが空でないか（falseならフォーマットエラー）
            if (FormatErrors.Any())
            {
                // Decided by the whole list, so errors from every sheet are gathered before
                // returning.
                return false;
            }

            return true;
        }

        /// <summary>
        /// 「基礎単価集計分類」シート
        /// </summary>
        /// <param name="workbook"></param>
        /// <returns></returns>
        public IEnumerable<BasicUnitPriceAggregateEntity> ReadBasicUnitPriceAggregates(XLWorkbook workbook)
        {
            var basicUnitPriceAggregates = new List<BasicUnitPriceAggregateEntity>();

            // 「基礎単価集計分類」シート
            {
                var sheet = workbook.Worksheet("基礎単価集計分類");
                // Row 1 is the header and must contain text to pass the format check, so
                // LastRowUsed always finds at least that row, and a header-only sheet yields an
                // empty result.
                for (int i = 2; i <= sheet.LastRowUsed().RowNumber(); i++)
                {
                    // 基礎単価集計分類コードのチェック
                    string basicUnitPriceAggregateCategoryCode = sheet.Cell(i, 1).Value.ToString();
                    if (string.IsNullOrEmpty(basicUnitPriceAggregateCategoryCode))
                    {
                        // A missing code or name adds an error but the row is still built, so
                        // problems on later rows are reported too.
                        DataErrors.Add($"基礎単価集計分類コードが入力されていません：{sheet.Name} {i.ToString()}行目");
                    }

                    // 基礎単価集計分類名称のチェック
                    string basicUnitPriceAggregateCategoryName = sheet.Cell(i, 2).Value.ToString();
                    if (string.IsNullOrEmpty(basicUnitPriceAggregateCategoryName))
                    {
                        DataErrors.Add($"基礎単価集計分類名称が入力されていません：{sheet.Name} {i.ToString()}行目");
                    }

                    // 基礎単価タイプ
                    var basicUnitPriceType = ParseBasicUnitPriceTypeShort(sheet.Cell(i, 3).Value.ToString());

                    // A completely blank row between data rows has an empty type cell, which
                    // ParseBasicUnitPriceTypeShort rejects by throwing before this entity is
                    // added.
                    basicUnitPriceAggregates.Add(
                        new BasicUnitPriceAggregateEntity(
                            basicUnitPriceAggregateCategoryCode,
                            basicUnitPriceAggregateCategoryName,
                            basicUnitPriceType
                        )
                    );
                }
            }

            // Returned as an array copy of the list.
            return basicUnitPriceAggregates.ToArray();
        }

        /// <summary>
        /// 「オリジナル基礎単価集計分類」シート
        /// </summary>
        /// <param name="workbook"></param>
        /// <returns></returns>
        public IEnumerable<OriginalBasicUnitPriceToAggregateEntity> ReadOriginalBasicUnitPricesToAggregates(XLWorkbook workbook)
        {
            var originalBasicUnitPricesToAggregates = new List<OriginalBasicUnitPriceToAggregateEntity>();

            // 「オリジナル基礎単価集計分類」シート
            {
                var sheet = workbook.Worksheet("オリジナル基礎単価集計分類");
                // Reads the same range as the aggregate sheet: row 2 through the last used row.
                for (int i = 2; i <= sheet.LastRowUsed().RowNumber(); i++)
                {
                    // 基礎単価集計分類コードのチェック
                    string basicUnitPriceAggregateCategoryCode = sheet.Cell(i, 1).Value.ToString();
                    if (string.IsNullOrEmpty(basicUnitPriceAggregateCategoryCode))
                    {
                        DataErrors.Add($"基礎単価集計分類コードが入力されていません：{sheet.Name} {i.ToString()}行目");
                    }

                    // Only a cell whose text is exactly 〇 marks the default; any other text, blank
                    // included, gives false.
                    bool defaultSetting = (sheet.Cell(i, 2).Value.ToString() == "〇" ? true : false);

                    originalBasicUnitPricesToAggregates.Add(
                        new OriginalBasicUnitPriceToAggregateEntity(
                            basicUnitPriceAggregateCategoryCode,
                            defaultSetting
                        )
                    );
                }

                // デフォルトが1行のみ立っているかを確認する
                if (originalBasicUnitPricesToAggregates.Count(x => x.DefaultSetting) != 1)
                {
                    // Checked after all rows are read: with three rows of which two are marked the
                    // count is 2 and this error is added, and with none marked the count is 0 and
                    // it fails as well.
                    DataErrors.Add($"いずれか1行のデフォルトを「〇」に設定してください：{sheet.Name}");
                }
            }

            return originalBasicUnitPricesToAggregates.ToArray();
        }
    }
}
