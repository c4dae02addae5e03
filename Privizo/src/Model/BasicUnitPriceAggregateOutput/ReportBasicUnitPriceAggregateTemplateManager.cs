/*
 * Produces the base unit price aggregate report from an embedded page report template, either as a
 * file or on a printer. OutputReport first picks the renderer, its settings and the file extension
 * for the requested output type. It then loads the template and fetches the output rows from the
 * application's report data manager. The rows reach the report through a LocateDataSource handler,
 * which builds a DataTable when the document asks for data. For a file the user picks a path in a
 * save dialog before rendering, and for printing the document goes straight to the print call;
 * failures in either case are shown in a message box and not rethrown.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Export.Excel.Page;
using GrapeCity.ActiveReports.Export.Pdf.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.IO;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Entities.Report;
using Privizo.Model.Utilities;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Privizo.Model.BasicUnitPriceAggregateOutput
{
    /// <summary>
    /// 基礎単価集計帳票
    /// </summary>
    public class ReportBasicUnitPriceAggregateTemplateManager : IDisposable
    {
        #region Constructor
        public ReportBasicUnitPriceAggregateTemplateManager()
        {

        }
        #endregion

        #region public method
        /// <summary>
        /// レポート出力を行います。
        /// </summary>
        /// <param name="reportBasicUnitPriceAggregateItemEntities"></param>
        /// <param name="reportOutputState"></param>
        public void OutputReport(
            IEnumerable<ReportBasicUnitPriceAggregateItemEntity> reportBasicUnitPriceAggregateItemEntities,
            ReportOutputType reportOutputState)
        {
            #region 初期設定
            IEnumerable<ReportBasicUnitPriceAggregateOutputEntity> reportDatas;
            // The manifest resource name is the executing assembly's name followed by the
            // template's folder path written with dots, so moving or renaming the template file
            // changes the name this must match.
            string customFileName = Assembly.GetExecutingAssembly().GetName().Name + ".Resources.ReportTemplate.BasicUnitPriceAggregateReportTemplate.rdlx";
            // Read when the method is called and used only for the suggested file name.
            string constructionName = CoreContext.Construction.ConstructionName.Value;
            string extensionName = string.Empty;
            IRenderingExtension renderingExtension = null;
            NameValueCollection property = null;
            // Printing needs none of these values, so the renderer and settings stay null and the
            // extension stays empty. An unknown type throws here, before any report work, which
            // means the default branch of the later switch is never reached.
            switch (reportOutputState)
            {
                case ReportOutputType.PDF:
                    renderingExtension = new PdfRenderingExtension();
                    property = new Settings();
                    extensionName = "pdf";
                    break;
                case ReportOutputType.EXCEL:
                    renderingExtension = new ExcelRenderingExtension();
                    // Excel output is written as an xlsx workbook with the sheet name Page; the
                    // typed settings object is converted to the name-value form that Render takes.
                    property = ((ISettings)new ExcelRenderingExtensionSettings()
                    {
                        FileFormat = FileFormat.Xlsx,
                        SheetName = "Page",
                    }).GetSettings();
                    extensionName = "xlsx";
                    break;
                case ReportOutputType.PRINTER:
                    break;
                default:
                    throw new NotSupportedException();
            }
            #endregion
            #region 帳票出力
            // Assemblyで読み込み
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(customFileName))
            using (StreamReader reader = new StreamReader(stream))
            using (PageReport report = new PageReport())
            {
                // レポートにStreamを読み込ませる
                report.Load(reader);
                // 帳票出力エンティティ取得
                reportDatas = App.ReportManager.ReportBasicUnitPriceAggregateDataManager.GetOutputReportData(reportBasicUnitPriceAggregateItemEntities);
                // The rows were fetched once, just above, and this handler captures them, so every
                // data request sees the same rows. The handler runs when the document needs its
                // data, during rendering or printing, and not when it is attached.
                report.Document.LocateDataSource += (sender, args) =>
                {
                    // 集計表示項目データ
                    DataTable dataTabel = new DataTable($"{nameof(ReportTemplateType.BasicUnitPriceAggregateDetailsReportTemplate)}");
                    // Rows are added by position, so the order of these columns must match the
                    // order of the values passed to Rows.Add below. Inserting or moving a column
                    // on only one side shifts every later value into the wrong column or fails on
                    // a type mismatch.
                    dataTabel.Columns.Add("Title", typeof(string));
                    dataTabel.Columns.Add("ConstructionName", typeof(string));
                    dataTabel.Columns.Add("CompanyName", typeof(string));
                    dataTabel.Columns.Add("DepartmentName", typeof(string));
                    dataTabel.Columns.Add("ContactName", typeof(string));
                    dataTabel.Columns.Add("StaffsName", typeof(string));
                    dataTabel.Columns.Add("IsPrintDate", typeof(bool));

                    dataTabel.Columns.Add("AggregateCategory", typeof(string));             // 区分
                    dataTabel.Columns.Add("DisplayCodeAndTotal", typeof(string));
                    dataTabel.Columns.Add("Name", typeof(string));
                    dataTabel.Columns.Add("StandardName", typeof(string));
                    dataTabel.Columns.Add("ActualQuantity", typeof(decimal));
                    dataTabel.Columns.Add("Unit", typeof(string));
                    dataTabel.Columns.Add("BaseUnitPrice", typeof(decimal));
                    dataTabel.Columns.Add("ActualPrice", typeof(decimal));
                    dataTabel.Columns.Add("PageNumber", typeof(int));
                    dataTabel.Columns.Add("IsSubTotal", typeof(bool));
                    dataTabel.Columns.Add("IsPrintPage", typeof(bool));
                    dataTabel.Columns.Add("TotalAmount", typeof(decimal));
                    dataTabel.Columns.Add("IsNotPrintUnitPrice", typeof(bool));
                    // 集計表示項目
                    foreach (ReportBasicUnitPriceAggregateOutputEntity reportData in reportDatas)
                    {
                        dataTabel.Rows.Add(
                            reportData.Title,                           // 帳票タイトル
                            reportData.ConstructionName,                // 工事名
                            reportData.CompanyName,                     // 会社名
                            reportData.DepartmentName,                  // 担当部署
                            reportData.ContactName,                     // 担当者
                            reportData.StaffsName,
                            reportData.IsPrintDate,                     // 日付印刷Flag

                            reportData.AggregateCategory,               // 区分（基礎単価集計）
                            reportData.DisplayCodeAndTotal,
                            reportData.Name,                            // 名称
                            reportData.StandardName,                    // 規格
                            reportData.ActualQuantity,                  // 数量
                            reportData.Unit,                            // 単位
                            reportData.BaseUnitPrice,                   // 単価
                            reportData.ActualPrice,                     // 金額
                            reportData.PageNumber,                      // ページ番号
                            reportData.IsSubTotal,                      // 小計行Flag
                            reportData.IsPrintPage,                     // ページ印刷Flag
                            reportData.TotalAmount,                     // 小計
                            reportData.IsNotPrintUnitPrice              // 単価入力なしFlag
                            );
                    }
                    args.Data = dataTabel;
                };
                #region ファイル生成
                string path;
                // ファイル生成
                switch (reportOutputState)
                {
                    case ReportOutputType.PDF:
                    case ReportOutputType.EXCEL:
                        // Only the last segment of the construction name is kept, and anything
                        // from its final dot onward is dropped; for example "Bridge.A" becomes
                        // "Bridge", and the suggested name is the fixed prefix followed by
                        // "Bridge".
                        string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(constructionName);
                        // FilterIndex is one-based, so the dialog preselects the second entry of
                        // the filter built for the extension.
                        var saveFileDialog = new SaveFileDialog()
                        {
                            Filter = ReportOutputUtility.GetSaveDialogFilter(extensionName),
                            FilterIndex = 2,
                            FileName = "（基礎単価集計）" + fileNameWithoutExtension,
                        };
                        // 保存先を指定されない場合は、終了
                        if (saveFileDialog.ShowDialog() != DialogResult.OK)
                        {
                            // Cancelling returns without rendering; the using block still disposes
                            // the report.
                            return;
                        }
                        path = saveFileDialog.FileName;
                        try
                        {
                            // The chosen path is split into its folder and its name without
                            // extension, which become the output location and the base name of the
                            // rendered file.
                            var provider = new FileStreamProvider(new DirectoryInfo(Path.GetDirectoryName(path)), Path.GetFileNameWithoutExtension(path));
                            // ファイルを上書きするかどうかを決めるフラグを指定
                            provider.OverwriteOutputFile = true;
                            report.Document.Render(renderingExtension, provider, property);
                            // The success message appears only after Render returns without an
                            // exception.
                            ShowMessageBox(path, reportOutputState);
                        }
                        catch (Exception)
                        {
                            // Any exception from rendering ends in this message, and the method
                            // then returns normally.
                            ReportMessageBox.ShowMessageBoxPDFExcelException();
                        }
                        break;
                    case ReportOutputType.PRINTER:
                        try
                        {
                            // The document is printed directly, with no file and no save dialog;
                            // any exception ends in the print error message.
                            PrintExtension.Print(report.Document, true, true, false);
                        }
                        catch (Exception)
                        {
                            ReportMessageBox.ShowMessageBoxPrintException();
                        }
                        break;
                    default:
                        throw new NotSupportedException();
                }
                #endregion
            }
            #endregion
        }
        #endregion
        #region private method
        /// <summary>
        /// Picks the success message for the output type; only PDF and EXCEL have one, and any
        /// other type throws.
        /// </summary>
        private void ShowMessageBox(string filePath, ReportOutputType reportOutputState)
        {
            switch (reportOutputState)
            {
                case ReportOutputType.PDF:
                    ReportMessageBox.ShowMessageBoxPDFOutput(filePath);
                    break;
                case ReportOutputType.EXCEL:
                    ReportMessageBox.ShowMessageBoxExcelOutput(filePath);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }
        #endregion
        #region IDisposable
        public void Dispose()
        {
        }
        #endregion
    }
}
