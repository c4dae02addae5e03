/*
 * Loads a report master workbook in its constructor. It first checks that the file has the
 * expected three sheets with their fixed names and header labels, then reads the 基本情報 sheet into
 * Report and the 構成 sheet into ReportDetails, and finally asks the base class whether the data is
 * valid. A failed format check or a false IsValidData result is raised as an Exception carrying
 * the base class's error text. The format check has to come first because both readers look their
 * sheets up by name.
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
    /// 帳票マスタExcelファイルクラス
    /// </summary>
    public class ReportExcel : BaseExcel
    {
        #region プロパティ

        /// <summary>
        /// 帳票
        /// </summary>
        public ReportStruct Report { get; set; }

        /// <summary>
        /// 帳票構成
        /// </summary>
        public List<ReportConstitutionStruct> ReportDetails { get; set; } = new List<ReportConstitutionStruct>();

        #endregion プロパティ

        #region コンストラクタ

        /// <summary>
        /// ファイルパスを指定して初期化
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="excelVersion">Excelバージョン</param>
        public ReportExcel(string filePath, ReportExcelVersion excelVersion)
            : base(new FilePathElement(filePath), excelVersion)
        {
            // The workbook is open only while checking and reading; what is needed afterwards is
            // held in Report and ReportDetails when the using block disposes it.
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                //Excelの書式が正しいかどうか判定
                if (!IsValidFormat(workbook))
                {
                    // Reading is skipped on a format failure because the readers depend on the
                    // sheet names checked there.
                    throw new Exception(GetFormatErrorString());
                }

                //「帳票」シート情報取得
                ReadReportSheet(workbook);

                //「帳票構成」シート情報取得
                ReadReportConstitutionSheet(workbook);

                //Excelのデータが正しいかどうか判定
                if (!IsValidData())
                {
                    // The data check runs only after both readers have filled Report and
                    // ReportDetails.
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
                // Returning here keeps the positional Worksheet(1..3) lookups below from running
                // on a workbook with a different sheet count.
                return false;
            }

            //1.帳票シートチェック
            {
                // Sheets are checked by position, so the tabs must stay in the order 基本情報, 構成,
                // バージョン.
                IXLWorksheet worksheet = workbook.Worksheet(1);
                SheetNameChecker(worksheet, "基本情報");
                FormatChecker(worksheet.Cell("A1"), "帳票コード（内部用）");
                FormatChecker(worksheet.Cell("A2"), "帳票名称");
            }

            //2.帳票構成シートチェック
            {
                IXLWorksheet worksheet = workbook.Worksheet(2);
                SheetNameChecker(worksheet, "構成");
                FormatChecker(worksheet.Cell("A1"), "テンプレートコード");
            }

            //3.バージョンシートチェック
            {
                IXLWorksheet worksheet = workbook.Worksheet(3);
                SheetNameChecker(worksheet, "バージョン");
                FormatChecker(worksheet.Cell("A1"), "名称");
                FormatChecker(worksheet.Cell("A2"), "バージョン");
            }

            //エラーなし
            if (!FormatErrors.Any())
            {
                // Success means FormatErrors is empty after all three sheet checks; the checkers'
                // return values are not used, and no check stops early, so every mismatch found
                // ends up in that list.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 「帳票」シート情報取得
        /// </summary>
        /// <param name="workbook">ワークブック</param>
        private void ReadReportSheet(XLWorkbook workbook)
        {
            {
                IXLWorksheet worksheet = workbook.Worksheet("基本情報");
                // Values sit in column B beside the labels checked in A1 and A2: B1 gives the
                // report code and B2 the name.
                var report = new ReportStruct()
                {
                    ReportCode = worksheet.Cell(1, 2).Value.ToString(),
                    ReportName = worksheet.Cell(2, 2).Value.ToString()
                };
                Report = report;
            }
        }

        /// <summary>
        /// 「帳票構成」シート情報退避
        /// </summary>
        /// <param name="workbook">ワークブック</param>
        private void ReadReportConstitutionSheet(XLWorkbook workbook)
        {
            {
                IXLWorksheet worksheet = workbook.Worksheet("構成");
                // Row 1 is the header checked in A1, so data starts at row 2. With only the header
                // present the loop doesn't run and ReportDetails stays empty. Every row up to the
                // last used one yields an entry, blank rows in between included.
                for (int i = 2; i <= worksheet.LastRowUsed().RowNumber(); i++)
                {
                    // ConstitutionSequence is read from the list count before the new element is
                    // added, so it is the zero-based position: rows 2, 3 and 4 get 0, 1 and 2.
                    ReportDetails.Add(new ReportConstitutionStruct
                    {
                        ReportTemplateCode = worksheet.Cell(i, 1).Value.ToString(),
                        ConstitutionSequence = (short)ReportDetails.Count(),
                    });
                }
            }
        }

        #endregion コンストラクタ

        #region 構造体

        /// <summary>
        /// 帳票構成
        /// </summary>
        public struct ReportConstitutionStruct
        {
            /// <summary>
            /// Template code as typed in column A of the 構成 sheet.
            /// </summary>
            public string ReportTemplateCode;
            /// <summary>
            /// Zero-based position of the row among the 構成 data rows.
            /// </summary>
            public short ConstitutionSequence;
        }

        /// <summary>
        /// 帳票
        /// </summary>
        public struct ReportStruct
        {
            public string ReportCode;
            public string ReportName;
        }

        #endregion 構造体
    }
}
