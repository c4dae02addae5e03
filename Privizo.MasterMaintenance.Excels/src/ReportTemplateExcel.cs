/*
 * Loads the report template master workbook. The constructor verifies three sheets, 帳票テンプレート,
 * バージョン and Master in that order, and the header labels of the first two. It then turns every data
 * row of the template sheet into a ReportTemplateStruct, translating the type column from its
 * display name to a numeric code. Unknown type names are collected in DataErrors instead of
 * stopping the read, and the constructor throws afterwards if IsValidData returns false. A format
 * failure throws before any row is read, since the reader finds its sheet by name.
 */
using ClosedXML.Excel;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.MasterMaintenance.Excels
{
    /// <summary>
    /// 帳票テンプレートマスタExcelファイルクラス
    /// </summary>
    public class ReportTemplateExcel : BaseExcel
    {
        #region プロパティ

        /// <summary>
        /// 帳票テンプレート
        /// </summary>
        public List<ReportTemplateStruct> ReportTemplates { get; set; } = new List<ReportTemplateStruct>();

        #endregion プロパティ

        #region コンストラクタ

        /// <summary>
        /// ファイルパスを指定して初期化
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="excelVersion">Excelバージョン</param>
        public ReportTemplateExcel(string filePath, ReportTemplateExcelVersion excelVersion)
            : base(new FilePathElement(filePath), excelVersion)
        {
            // The workbook is open only while checking and reading; results stay in
            // ReportTemplates.
            using (var workbook = new XLWorkbook(ExcelFilePath.Value))
            {
                //Excelの書式が正しいかどうか判定
                if (!IsValidFormat(workbook))
                {
                    throw new Exception(GetFormatErrorString());
                }

                //「帳票テンプレート」シート情報取得
                ReadReportTemplateSheet(workbook);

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
                // Stops before the positional Worksheet(1..3) lookups when the sheet count is not
                // as expected.
                return false;
            }

            //1.帳票テンプレートシートチェック
            {
                // Columns A to C of row 1 must carry the code, name and type headers; the reader
                // takes its values in this same column order.
                IXLWorksheet worksheet = workbook.Worksheet(1);
                SheetNameChecker(worksheet, "帳票テンプレート");
                FormatChecker(worksheet.Cell("A1"), "帳票テンプレートコード");
                FormatChecker(worksheet.Cell("B1"), "帳票テンプレート名称");
                FormatChecker(worksheet.Cell("C1"), "帳票テンプレートタイプ");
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
                // Only the Master sheet's name is checked; none of its cells are read by this
                // class.
                SheetNameChecker(worksheet, "Master");
            }

            //エラーなし
            if (!FormatErrors.Any())
            {
                // Success means FormatErrors is empty after every sheet check ran; no check
                // returns early, so all mismatches found are in the list together.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 「帳票テンプレート」シート情報取得
        /// </summary>
        /// <param name="workbook">ワークブック</param>
        private void ReadReportTemplateSheet(XLWorkbook workbook)
        {
            {
                IXLWorksheet worksheet = workbook.Worksheet("帳票テンプレート");
                //帳票テンプレートシートは、2行からの開始
                for (int i = 2; i <= worksheet.LastRowUsed().RowNumber(); i++)
                {
                    // Code and name are copied as typed from columns A and B; only column C is
                    // interpreted.
                    var reportTemplate = new ReportTemplateStruct()
                    {
                        ReportTemplateCode = worksheet.Cell(i, 1).Value.ToString(),
                        ReportTemplateName = worksheet.Cell(i, 2).Value.ToString()
                    };

                    //帳票テンプレートタイプ
                    var reportTemplateTypeDisplayName = worksheet.Cell(i, 3).Value.ToString();
                    // The display name must match exactly, with no trimming. The seven known names
                    // map to 0 through 6 in the order listed, e.g. 経費タイトル gives 1 and 諸経費計算書 gives
                    // 6.
                    switch (reportTemplateTypeDisplayName)
                    {
                        case "帳票タイトル":
                            reportTemplate.ReportTemplateType = 0;
                            break;
                        case "経費タイトル":
                            reportTemplate.ReportTemplateType = 1;
                            break;
                        case "本工事内訳書":
                            reportTemplate.ReportTemplateType = 2;
                            break;
                        case "内訳書積上":
                            reportTemplate.ReportTemplateType = 3;
                            break;
                        case "単価詳細表":
                            reportTemplate.ReportTemplateType = 4;
                            break;
                        case "登録単価一覧表":
                            reportTemplate.ReportTemplateType = 5;
                            break;
                        case "諸経費計算書":
                            reportTemplate.ReportTemplateType = 6;
                            break;
                        default:
                            // An unsupported name doesn't end the loop; the row is still appended
                            // below, and the message waits in DataErrors for the data check.
                            DataErrors.Add($"帳票タイプ：{reportTemplateTypeDisplayName} はサポートしていません");
                            break;
                    }
                    // Every row from 2 to the last used row is appended, so ReportTemplates keeps
                    // the sheet's row order.
                    ReportTemplates.Add(reportTemplate);
                }
            }
        }

        #endregion コンストラクタ

        #region 構造体

        /// <summary>
        /// 帳票テンプレート
        /// </summary>
        public struct ReportTemplateStruct
        {
            public string ReportTemplateCode;
            public string ReportTemplateName;
            /// <summary>
            /// Numeric type code set by the switch, 0 to 6 for recognized names.
            /// </summary>
            public short ReportTemplateType;
        }

        #endregion 構造体
    }
}
