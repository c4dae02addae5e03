/*
 * Loads the 発注元分類 master workbook, which needs three sheets in the order 発注元分類, バージョン and Master,
 * with header labels on the first two. Each row from 2 to the last used row becomes a
 * SiteClosingCorrectionOrdererCategoryStruct holding the trimmed code, the name, and a flag set by
 * a 〇 in column C. Empty codes and overlong codes or names are reported through DataErrors with
 * the row number while reading goes on. The constructor throws if IsValidData then returns false.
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
    /// 現場閉所補正発注元分類Excelファイルクラス
    /// </summary>
    public class SiteClosingCorrectionOrdererCategoryExcel : BaseExcel
    {
        #region プロパティ

        /// <summary>
        /// 現場閉所補正発注元分類
        /// </summary>
        public List<SiteClosingCorrectionOrdererCategoryStruct> SiteClosingCorrectionOrdererCategories { get; } = new List<SiteClosingCorrectionOrdererCategoryStruct>();

        #endregion プロパティ

        #region コンストラクタ

        /// <summary>
        /// ファイルパスを指定して初期化
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="excelVersion">Excelバージョン</param>
        public SiteClosingCorrectionOrdererCategoryExcel(string filePath, SiteClosingCorrectionOrdererCategoryExcelVersion excelVersion)
            : base(new FilePathElement(filePath), excelVersion)
        {
            // The workbook is open only while checking and reading; results stay in
            // SiteClosingCorrectionOrdererCategories.
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                //Excelの書式が正しいかどうか判定
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                //「発注元分類」シート情報
                ReadSiteClosingCorrectionOrdererCategorySheet(workbook);

                //Excelのデータが正しいかどうか判定
                if (!IsValidData())
                {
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
            //シート数チェック:3シート期待
            if (!IsValidSheetCount(workbook, sheetExpected: 3))
            {
                // Returning here keeps the positional Worksheet(1..3) lookups from running on a
                // workbook with a different sheet count.
                return false;
            }

            //1.発注元分類シートチェック
            {
                IXLWorksheet worksheet = workbook.Worksheet(1);
                SheetNameChecker(worksheet, "発注元分類");
                // Headers A1 to C1 fix the column order the reader relies on: code, name, then the
                // 〇 flag column.
                FormatChecker(worksheet.Cell("A1"), "発注元分類コード");
                FormatChecker(worksheet.Cell("B1"), "発注元分類名称");
                FormatChecker(worksheet.Cell("C1"), "積算地区単価補正");
            }

            //2.バージョンシートチェック
            {
                IXLWorksheet worksheet = workbook.Worksheet(2);
                SheetNameChecker(worksheet, "バージョン");
                FormatChecker(worksheet.Cell("A1"), "名称");
                FormatChecker(worksheet.Cell("A2"), "バージョン");
            }

            //3.Masterシートチェック
            {
                IXLWorksheet worksheet = workbook.Worksheet(3);
                // Only the Master sheet's name is checked; none of its cells are read here.
                SheetNameChecker(worksheet, "Master");
            }

            //エラーなし
            if (!FormatErrors.Any())
            {
                // Success means FormatErrors is empty after all three sheet checks ran.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 「発注元分類」シート情報取得
        /// </summary>
        /// <param name="workbook">ワークブック</param>
        private void ReadSiteClosingCorrectionOrdererCategorySheet(XLWorkbook workbook)
        {
            {
                IXLWorksheet worksheet = workbook.Worksheet("発注元分類");
                // Row 1 holds the headers, so data starts at row 2; a header-only sheet yields an
                // empty list.
                for (int i = 2; i <= worksheet.LastRowUsed().RowNumber(); i++)
                {
                    // The code is trimmed before the checks below, so spaces around it neither
                    // fill an empty cell nor count toward the 16-character limit.
                    var siteClosingCorrectionOrdererCategoryCode = worksheet.Cell(i, 1).Value.ToString().Trim();
                    var siteClosingCorrectionOrdererCategoryName = worksheet.Cell(i, 2).Value.ToString();
                    // Only the exact text 〇 sets the flag; any other content, including an empty
                    // cell, gives false.
                    var estimateAreaEnabled = worksheet.Cell(i, 3).Value.ToString() == "〇";

                    // A row with an empty code is reported but still stored.
                    if (string.IsNullOrEmpty(siteClosingCorrectionOrdererCategoryCode))
                    {
                        DataErrors.Add($"{i}行目：発注元分類コードが入力されていません。");
                    }
                    // Codes longer than 16 characters after trimming are flagged: a 16-character
                    // code passes and a 17-character code does not. Length counts UTF-16 code
                    // units.
                    if (siteClosingCorrectionOrdererCategoryCode.Length > 16)
                    {
                        DataErrors.Add($"{i}行目：発注元分類コードが16文字以上です。");
                    }
                    // The name is not trimmed, so surrounding spaces count toward the limit: 64
                    // characters pass and 65 are flagged.
                    if (siteClosingCorrectionOrdererCategoryName.Length > 64)
                    {
                        DataErrors.Add($"{i}行目：発注元分類名称が64文字以上です。");
                    }

                    var siteClosingCorrectionOrdererCategory = new SiteClosingCorrectionOrdererCategoryStruct
                    {
                        SiteClosingCorrectionOrdererCategoryCode = siteClosingCorrectionOrdererCategoryCode,
                        SiteClosingCorrectionOrdererCategoryName = siteClosingCorrectionOrdererCategoryName,
                        EstimateAreaEnabled = estimateAreaEnabled
                    };
                    // Rows with errors are still added, so the list has one entry for each sheet
                    // row from 2 to the last used row.
                    SiteClosingCorrectionOrdererCategories.Add(siteClosingCorrectionOrdererCategory);
                }
            }
        }

        #endregion コンストラクタ

        #region 構造体

        /// <summary>
        /// 現場閉所補正発注元分類
        /// </summary>
        public struct SiteClosingCorrectionOrdererCategoryStruct
        {
            public string SiteClosingCorrectionOrdererCategoryCode;
            public string SiteClosingCorrectionOrdererCategoryName;
            /// <summary>
            /// True only when column C held exactly 〇.
            /// </summary>
            public bool EstimateAreaEnabled;
        }

        #endregion 構造体
    }
}
