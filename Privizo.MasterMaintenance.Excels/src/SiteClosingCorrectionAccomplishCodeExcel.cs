/*
 * Loads the 達成種別コード master workbook, which must have exactly two sheets, 達成種別コード then バージョン, with
 * fixed header labels. After the format check passes, each row below the header becomes one
 * SiteClosingCorrectionAccomplishCodeStruct holding the trimmed code, the name and the remarks.
 * Rows with an empty code are reported through DataErrors with their row number but still kept.
 * The constructor throws if IsValidData returns false afterwards.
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
    /// 現場閉所補正達成種別コードマスタExcelファイルクラス
    /// </summary>
    public class SiteClosingCorrectionAccomplishCodeExcel : BaseExcel
    {
        #region プロパティ

        /// <summary>
        /// 現場閉所補正達成種別コード
        /// </summary>
        public List<SiteClosingCorrectionAccomplishCodeStruct> SiteClosingCorrectionAccomplishCodes { get; } = new List<SiteClosingCorrectionAccomplishCodeStruct>();

        #endregion プロパティ

        #region コンストラクタ

        /// <summary>
        /// ファイルパスを指定して初期化
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="excelVersion">Excelバージョン</param>
        public SiteClosingCorrectionAccomplishCodeExcel(string filePath, SiteClosingCorrectionAccomplishCodeExcelVersion excelVersion)
            : base(new FilePathElement(filePath), excelVersion)
        {
            // The workbook is open only while checking and reading; results stay in
            // SiteClosingCorrectionAccomplishCodes.
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                //Excelの書式が正しいかどうか判定
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                //「達成種別コード」シート情報
                ReadSiteClosingCorrectionAccomplishCodeSheet(workbook);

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
            //シート数チェック:2シート期待
            if (!IsValidSheetCount(workbook, sheetExpected: 2))
            {
                // Returning here keeps Worksheet(1) and Worksheet(2) from being looked up on a
                // workbook with a different sheet count.
                return false;
            }

            //1.達成種別コードシートチェック
            {
                // Headers A1 to C1 fix the column order the reader relies on: code, name, remarks.
                IXLWorksheet worksheet = workbook.Worksheet(1);
                SheetNameChecker(worksheet, "達成種別コード");
                FormatChecker(worksheet.Cell("A1"), "達成種別コード");
                FormatChecker(worksheet.Cell("B1"), "国土交通省準拠名称");
                FormatChecker(worksheet.Cell("C1"), "備考");
            }

            //2.バージョンシートチェック
            {
                IXLWorksheet worksheet = workbook.Worksheet(2);
                SheetNameChecker(worksheet, "バージョン");
                FormatChecker(worksheet.Cell("A1"), "名称");
                FormatChecker(worksheet.Cell("A2"), "バージョン");
            }

            //エラーなし
            if (!FormatErrors.Any())
            {
                // Success means FormatErrors is empty after both sheet checks ran.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 「達成種別コード」シート情報取得
        /// </summary>
        /// <param name="workbook">ワークブック</param>
        private void ReadSiteClosingCorrectionAccomplishCodeSheet(XLWorkbook workbook)
        {
            {
                IXLWorksheet worksheet = workbook.Worksheet("達成種別コード");
                // Row 1 holds the headers checked above, so data starts at row 2; a header-only
                // sheet yields an empty list.
                for (int i = 2; i <= worksheet.LastRowUsed().RowNumber(); i++)
                {
                    // Only the code is trimmed, so a cell holding nothing but spaces counts as
                    // empty and is reported.
                    var accomplishCode = worksheet.Cell(i, 1).Value.ToString().Trim();
                    if (string.IsNullOrEmpty(accomplishCode))
                    {
                        // The row is not skipped after this error; it is still added with an empty
                        // code.
                        DataErrors.Add($"達成種別コードが入力されていません。 [達成種別コード]シート, {i}行目");
                    }

                    // Name and remarks are stored as typed, without trimming, and may be empty.
                    var accomplishName = worksheet.Cell(i, 2).Value.ToString();
                    var remarks = worksheet.Cell(i, 3).Value.ToString();

                    var siteClosingCorrectionAccomplishCode = new SiteClosingCorrectionAccomplishCodeStruct
                    {
                        AccomplishCode = accomplishCode,
                        AccomplishName = accomplishName,
                        Remarks = remarks
                    };
                    // List order follows the sheet's row order.
                    SiteClosingCorrectionAccomplishCodes.Add(siteClosingCorrectionAccomplishCode);
                }
            }
        }

        #endregion コンストラクタ

        #region 構造体

        /// <summary>
        /// 現場閉所補正達成種別コード
        /// </summary>
        public struct SiteClosingCorrectionAccomplishCodeStruct
        {
            public string AccomplishCode;
            public string AccomplishName;
            public string Remarks;
        }

        #endregion 構造体
    }
}
