/*
 * Gathers the report templates of a price edition, joins one report's templates into a single page
 * report, supplies its data sets and writes the result out as Excel or PDF. LoadReportViewModels
 * reads every report database of the edition and matches the recently used records against that
 * list. CreatePageReport gets the templates for the chosen item from GetReportTemplates and places
 * them one after another with no gap. It takes the header and footer from the first template it
 * adds and hooks OnLocateDataSource, which answers each data set name with data from the shared
 * report data manager when the document is rendered. ExportExcelPDF renders that document and
 * keeps any existing file at the target path until rendering succeeds.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Export.Excel.Page;
using GrapeCity.ActiveReports.Export.Pdf.Page;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using Privizo.Pages.ReportTemplate.ViewModel;
using Privizo.Core.Managers;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Core.Entities.Report;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using Privizo.Model.RecentUsedReport;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Privizo.Pages.ReportTemplate.Model
{
    /// <summary>
    /// Has no state of its own and all members are static, so callers need no instance; every
    /// member that reads report data goes through App.ReportManager, which must be set up first.
    /// </summary>
    public static class ReportTemplateManager
    {
        /// <summary>
        /// Read anew on every access instead of being cached, so template filtering and data set
        /// lookups see whatever data manager App.ReportManager holds at that moment.
        /// </summary>
        private static ReportDataManager ReportData { get { return App.ReportManager.ReportDataManager; } }

        /// <summary>
        /// 総括表一覧リストを作成する
        /// </summary>
        /// <param name="unitPriceKind">単価情報</param>
        /// <param name="recentList">直近版リスト</param>
        /// <returns>総括表一覧リストを返す</returns>
        public static List<ReportTemplateItemViewModel> LoadReportViewModels(UnitPriceKindEntity unitPriceKind, out List<ReportTemplateItemViewModel> recentList)
        {
            // Filled from all of the edition's reports; it is also returned as it stands, possibly
            // half filled, when reading fails.
            var list = new List<ReportTemplateItemViewModel>();

            #region 総括表DBからデータを読み込む
            // An edition with no reports gives two empty lists without opening any database.
            if (unitPriceKind.Reports == null || !unitPriceKind.Reports.Any())
            {
                recentList = new List<ReportTemplateItemViewModel>();
                return list;
            }

            try
            {
                foreach (var reportUnitPriceKind in unitPriceKind.Reports)
                {
                    var year = reportUnitPriceKind.ReportYear.Value;
                    var month = reportUnitPriceKind.ReportMonth.Value;
                    var rev = reportUnitPriceKind.ReportRevision.Value;
                    var code = reportUnitPriceKind.ReportCategoryCode.Value;
                    // Each report entry opens its own database, chosen by year, month, revision
                    // and category code. Every row becomes a view model that carries the same key,
                    // and the library is disposed before the next entry.
                    using (ReportDBLibrary reportDB = new ReportDBLibrary(year, month, rev, code))
                        list.AddRange(reportDB.SelectAll().Select(x => new ReportTemplateItemViewModel(year, month, rev, code, x)));
                }
                #endregion 総括表DBからデータを読み込む

                #region 直近版リストを作成
                var recentUsedReportDBEntities = RecentUsedReportDBManager.Select(unitPriceKind);
                // Inner join keyed on year, month, revision and report code. The category code is
                // not part of the key, so one recent record matches every loaded view model with
                // those four values, and recent records with no loaded counterpart drop out. The
                // results follow the order of the recent records: recent records B then A give [B,
                // A], whatever their places in list.
                recentList = recentUsedReportDBEntities.Join(list,
                                    x => (x.ReportYear, x.ReportMonth, x.ReportRevision, x.ReportCode),
                                    y => (y.RpReportYear.Value, y.RpReportMonth.Value, y.RpReportRevision.Value, y.RpReportCode.Value),
                                    (recents, viewModels) => viewModels).ToList();
                #endregion 直近版リストを作成

                return list;
            }
            catch
            {
                // Any failure, whether in the database reads or in the join, leaves the recent
                // list empty and returns the view models added before the failure.
                recentList = new List<ReportTemplateItemViewModel>();
                return list;
            }
        }

        /// <summary>
        /// PageReport(0in間隔)を作る
        /// </summary>
        /// <param name="templateItemVM">設定した単価版の総括表</param>
        public static PageReport CreatePageReport(ReportTemplateItemViewModel templateItemVM)
        {
            // A null item gives no report instead of an exception.
            if (templateItemVM == null) return null;

            // Templates whose layout text is null or empty are dropped here, so only templates
            // that have layout text reach the StringReader below.
            var templates = GetReportTemplates(templateItemVM).Where(x => !string.IsNullOrEmpty(x.ReportTemplateData));
            if (templates == null) return null;

            // A zero step together with the zero gap passed to AddReport puts each template
            // directly after the previous one, with no blank space between them.
            var combiner = new ReportCombiner { DefaultStep = "0in" };
            GrapeCity.ActiveReports.PageReportModel.DataSource headerFooterDataSource = null;
            GrapeCity.ActiveReports.PageReportModel.IDataSet headerFooterDataSet = null;
            var headerFooter = new GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter();
            var footerFooter = new GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter();
            // Counts only the templates actually added. Skipped templates do not advance it, so
            // the header and footer come from the first template that passes the checks below, not
            // from the first one in the list.
            int num = 0;
            foreach (var template in templates)
            {
                #region 項目追加次第、IF文の追加

                // 階層別型式書のデータが無い場合、「総括表_階層別型式書」を除く
                if (template.ReportTemplateType == ReportTemplateType.HierarchicalType
                    && !ReportData.HierarchicalTypeEntities.Any())
                    continue;

                // The classification type template follows the same rule: it is left out when its
                // entity list is empty, so the combined report gets no section without rows.
                if (template.ReportTemplateType == ReportTemplateType.ClassificationType
                    && !ReportData.ClassificationTypeClassificationEntities.Any())
                    continue;

                // The price table template is likewise dropped when its entity list is empty.
                if (template.ReportTemplateType == ReportTemplateType.ClassificationTypePriceTable
                    && !ReportData.ClassificationTypePriceTableEntities.Any())
                    continue;

                #endregion 項目追加次第、IF文の追加

                #region PageReportを連結する
                // The stored layout text is parsed straight from memory; the reader is only needed
                // while the PageReport is being built.
                using (var reader = new StringReader(template.ReportTemplateData))
                {
                    var page = new PageReport(reader);
                    // Only the first added template is searched for the shared header and footer.
                    // If it lacks HeaderFooterDataSource, later templates are not searched, and
                    // the result has no shared header or footer.
                    if (num == 0)
                    {
                        if (page.Report.DataSources != null)
                        {
                            if (page.Report.DataSources.Any(x => x.Name == "HeaderFooterDataSource"))
                                headerFooterDataSource = page.Report.DataSources.Where(x => x.Name == "HeaderFooterDataSource").First();
                        }
                        if (page.Report.DataSets != null)
                        {
                            if (page.Report.DataSets.Any(x => x.Name == "HeaderFooterData"))
                                headerFooterDataSet = page.Report.DataSets.Where(x => x.Name == "HeaderFooterData").First();
                        }
                        // Header items are copied only when the data source was found, because
                        // they are attached to the combined report together with it.
                        // PrintOnFirstPage and PrintOnLastPage put the header on the first and
                        // last pages too, not only on the pages between.
                        if (headerFooterDataSource != null && page.Report.PageHeader != null)
                        {
                            headerFooter.Height = page.Report.PageHeader.Height;
                            headerFooter.PrintOnFirstPage = true;
                            headerFooter.PrintOnLastPage = true;
                            headerFooter.Style = page.Report.PageHeader.Style;
                            headerFooter.ReportItems.AddRange(page.Report.PageHeader.ReportItems);
                        }
                        // footerFooter is the footer counterpart and is filled the same way from
                        // the first template's PageFooter.
                        if (headerFooterDataSource != null && page.Report.PageFooter != null)
                        {
                            footerFooter.Height = page.Report.PageFooter.Height;
                            footerFooter.PrintOnFirstPage = true;
                            footerFooter.PrintOnLastPage = true;
                            footerFooter.Style = page.Report.PageFooter.Style;
                            footerFooter.ReportItems.AddRange(page.Report.PageFooter.ReportItems);
                        }
                    }
                    combiner.AddReport(page, new LocationOptions { Gap = "0in" });
                    num++;
                }
                #endregion
            }
            var report = combiner.BuildReport();
            // The data source, data set, header and footer are attached only when both the source
            // and the set were found. A first template with the source but no set therefore passes
            // on neither its header items nor its footer items.
            if (headerFooterDataSource != null && headerFooterDataSet != null)
            {
                report.Report.DataSources.Add(headerFooterDataSource);
                report.Report.DataSets.Add(headerFooterDataSet);
                report.Report.PageHeader = headerFooter;
                report.Report.PageFooter = footerFooter;
            }
            // Data is supplied on demand: the handler runs when the document resolves each data
            // set, so it reads ReportData at render time, not when this method runs.
            report.Document.LocateDataSource += OnLocateDataSource;
            return report;
        }

        /// <summary>
        /// データセット名に応じて帳票のデータを設定する
        /// </summary>
        private static void OnLocateDataSource(object sender, LocateDataSourceEventArgs args)
        {
            // Picks data by data set name, which must match the names used in the templates; a
            // name not listed here leaves args.Data unset.
            switch (args.DataSet.Name)
            {
                // HeaderFooter
                case "HeaderFooterData":
                    // A table with one row. Rows.Add assigns values by position, so the argument
                    // order below must follow the column order; for example, the fifth value goes
                    // into IsPrintContactName.
                    var headerFooterTable = new System.Data.DataTable("HeaderFooter");
                    headerFooterTable.Columns.Add("IsPrintCompanyName", typeof(bool));
                    headerFooterTable.Columns.Add("CompanyName", typeof(string));
                    headerFooterTable.Columns.Add("IsPrintSectionName", typeof(bool));
                    headerFooterTable.Columns.Add("SectionName", typeof(string));
                    headerFooterTable.Columns.Add("IsPrintContactName", typeof(bool));
                    headerFooterTable.Columns.Add("ContactName", typeof(string));
                    headerFooterTable.Columns.Add("IsPrintStaffsName", typeof(bool));
                    headerFooterTable.Columns.Add("StaffsName", typeof(string));
                    headerFooterTable.Columns.Add("IsPrintPage", typeof(bool));
                    headerFooterTable.Columns.Add("FirstPageNum", typeof(int));
                    headerFooterTable.Columns.Add("IsPrintDate", typeof(bool));
                    headerFooterTable.Rows.Add(
                        ReportData.ConstructionReportSetting.ReportSettingEntity.IsPrintCompanyName,
                        ReportData.ConstructionReportSetting.ReportSettingEntity.CompanyName,
                        ReportData.ConstructionReportSetting.ReportSettingEntity.IsPrintSectionName,
                        ReportData.ConstructionReportSetting.ReportSettingEntity.SectionName,
                        ReportData.ConstructionReportSetting.ReportSettingEntity.IsPrintContactName,
                        ReportData.ConstructionReportSetting.ReportSettingEntity.ContactName,
                        ReportData.ConstructionReportSetting.ReportSettingEntity.IsPrintStaffsName,
                        ReportData.ConstructionReportSetting.ReportSettingEntity.StaffsName,
                        ReportData.ConstructionReportSetting.ReportSettingEntity.IsPrintPage,
                        ReportData.ConstructionReportSetting.ReportSettingEntity.FirstPageNum,
                        ReportData.ConstructionReportSetting.ReportSettingEntity.IsPrintDate);
                    args.Data = headerFooterTable;
                    break;

                // 様式第一号甲 建設工事経歴書（総括表）
                case "OverViewData":
                    // The same positional rule applies here: 26 columns and 26 values in matching
                    // order, all in one row of overview fields.
                    var overViewTable = new System.Data.DataTable("OverView");
                    overViewTable.Columns.Add("YearJapaneseCalendar", typeof(string));
                    overViewTable.Columns.Add("FilingDate", typeof(string));
                    overViewTable.Columns.Add("ConstructionPeriod", typeof(string));
                    overViewTable.Columns.Add("CompanyName", typeof(string));
                    overViewTable.Columns.Add("SectionName", typeof(string));
                    overViewTable.Columns.Add("ContactName", typeof(string));
                    overViewTable.Columns.Add("Staffs", typeof(string));
                    overViewTable.Columns.Add("ConstructionName", typeof(string));
                    overViewTable.Columns.Add("ConstructionPlace", typeof(string));
                    overViewTable.Columns.Add("ConstructionDescription", typeof(string));
                    overViewTable.Columns.Add("ConstructionReason", typeof(string));
                    overViewTable.Columns.Add("TotalDesignMoney", typeof(string));
                    overViewTable.Columns.Add("TotalConstructionPrice", typeof(string));
                    overViewTable.Columns.Add("IsPerformancePeriod", typeof(bool));
                    overViewTable.Columns.Add("IsDeadline", typeof(bool));
                    overViewTable.Columns.Add("PerformancePeriodOrDeadlineContents", typeof(string));
                    overViewTable.Columns.Add("IsFixedContract", typeof(bool));
                    overViewTable.Columns.Add("IsApproximateContract", typeof(bool));
                    overViewTable.Columns.Add("OtherSpecialProvisions", typeof(string));
                    overViewTable.Columns.Add("IsSiteExplanation", typeof(bool));
                    overViewTable.Columns.Add("SiteExplanationContract", typeof(string));
                    overViewTable.Columns.Add("IsPrepaid", typeof(bool));
                    overViewTable.Columns.Add("IsPartialPayment", typeof(bool));
                    overViewTable.Columns.Add("PartialPaymentDetails", typeof(string));
                    overViewTable.Columns.Add("PartialPaymentCriteria", typeof(string));
                    overViewTable.Columns.Add("BusinessContent", typeof(string));
                    overViewTable.Rows.Add(
                        ReportData.OverView.YearJapaneseCalendar, ReportData.OverView.FilingDate, ReportData.OverView.ConstructionPeriod,
                        ReportData.OverView.CompanyName, ReportData.OverView.SectionName, ReportData.OverView.ContactName, ReportData.OverView.Staffs,
                        ReportData.OverView.ConstructionName, ReportData.OverView.ConstructionPlace, ReportData.OverView.ConstructionDescription, ReportData.OverView.ConstructionReason,
                        ReportData.OverView.TotalDesignMoney, ReportData.OverView.TotalConstructionPrice,
                        ReportData.OverView.IsPerformancePeriod, ReportData.OverView.IsDeadline, ReportData.OverView.PerformancePeriodOrDeadlineContents,
                        ReportData.OverView.IsFixedContract, ReportData.OverView.IsApproximateContract, ReportData.OverView.OtherSpecialProvisions,
                        ReportData.OverView.IsSiteExplanation, ReportData.OverView.SiteExplanationContract,
                        ReportData.OverView.IsPrepaid, ReportData.OverView.IsPartialPayment,
                        ReportData.OverView.PartialPaymentDetails, ReportData.OverView.PartialPaymentCriteria,
                        ReportData.OverView.BusinessContent
                        );
                    args.Data = overViewTable;
                    break;

                // 総括表＿階層別型式書
                case "HierarchicalTypeTableData":
                    // Entity collections are passed to the report directly as its data.
                    args.Data = ReportData.HierarchicalTypeEntities;
                    break;

                // 総括表＿分類別型式書
                case "ReportClassificationType":
                    args.Data = ReportData.ClassificationTypeClassificationEntities;
                    break;

                // 総括表＿分類別型式書_グリッド（全て集めたもの）
                case "ReportClassificationTypeGrid":
                    // Flattens the grid rows of every classification entity into one sequence in
                    // entity order; for example, entities with 2 and 3 rows give 5 rows.
                    // SelectMany is deferred, so the sequence is built only when the report reads
                    // it.
                    args.Data = ReportData.ClassificationTypeClassificationEntities.SelectMany(x => x.ReportClassificationTypeGridRows);
                    break;

                // 総括表＿分類別型式書＿工種別内訳表
                case "ReportClassificationTypePriceTable":
                    args.Data = ReportData.ClassificationTypePriceTableEntities;
                    break;

                // 総括表＿分類別型式書＿工種別内訳表_グリッド（全て集めたもの）
                case "ReportClassificationTypeGridPriceTable":
                    // Flattens the price table grid rows in the same way, one entity after
                    // another.
                    args.Data = ReportData.ClassificationTypePriceTableEntities.SelectMany(x => x.ReportClassificationTypeGridRows);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 単価情報・総括表DBのEntityから一致した総括表テンプレートを返す
        /// </summary>
        /// <param name="viewModel">ReportTemplateItemViewModel</param>
        /// <returns>総括表テンプレートを返す</returns>
        private static IEnumerable<ReportTemplateDBEntity> GetReportTemplates(ReportTemplateItemViewModel viewModel)
        {
            // Year, month, revision and category code choose the template database, and the report
            // code filters its templates. ToList copies the rows into a list before the using
            // block disposes the library, so callers can enumerate them after it is closed.
            using (var templateDB = new ReportTemplateDBLibrary(viewModel.RpReportYear.Value, viewModel.RpReportMonth.Value, viewModel.RpReportRevision.Value, viewModel.RpReportCategoryCode.Value))
                return templateDB.SelectFromReportCode(viewModel.RpReportCode.Value).ToList();
        }

        /// <summary>
        /// Renders document into the folder of filePath and keeps any file already at that path
        /// aside until rendering has finished.
        /// </summary>
        public static void ExportExcelPDF(string filePath, bool isExcel, PageDocument document)
        {
            var destinationPath = Path.GetDirectoryName(filePath);
            // A missing output folder is created first, so the stream provider has somewhere to
            // write.
            if (!Directory.Exists(destinationPath)) { Directory.CreateDirectory(destinationPath); }
            string tempPath = string.Empty;
            // An existing file is moved aside instead of overwritten, so it can be put back if
            // rendering throws.
            if (File.Exists(filePath))
            {
                string tempFile = Path.GetTempFileName();
                // A random name is appended to the temp file's path, and a new one is tried until
                // that path is free, so the move below does not run into an existing file.
                tempPath = tempFile + Path.GetRandomFileName();
                while (File.Exists(tempPath))
                    tempPath = tempFile + Path.GetRandomFileName();
                File.Delete(tempFile);
                File.Move(filePath, tempPath);
            }
            try
            {
                if (isExcel)
                {
                    // Excel output: xlsx in the Strict Open XML standard, sheet name Page,
                    // multiple sheets allowed, default palette and toggles turned off.
                    var chacheFile = new ExcelRenderingExtensionSettings { FileFormat = FileFormat.Xlsx, UseDefaultPalette = true, MultiSheet = true, SheetName = "Page", OpenXmlStandard = OpenXmlStandard.Strict, EnableToggles = false };
                    var rendererExtension = new ExcelRenderingExtension();
                    // The stream provider writes into the target folder and uses the file name of
                    // filePath, without its extension, as the base name.
                    var fileStreamProvider = new GrapeCity.ActiveReports.Rendering.IO.FileStreamProvider(new DirectoryInfo(destinationPath), Path.GetFileNameWithoutExtension(filePath));
                    document.Render(rendererExtension, fileStreamProvider, chacheFile.GetSettings());
                }
                else
                {
                    // PDF output uses default settings.
                    var chacheFile = new Settings();
                    var rendererExtension = new PdfRenderingExtension();
                    var fileStreamProvider = new GrapeCity.ActiveReports.Rendering.IO.FileStreamProvider(new DirectoryInfo(destinationPath), Path.GetFileNameWithoutExtension(filePath));
                    document.Render(rendererExtension, fileStreamProvider, chacheFile);
                }
                // On success the copy that was moved aside is no longer needed.
                if (!string.IsNullOrEmpty(tempPath)) File.Delete(tempPath);
            }
            catch (Exception)
            {
                // On failure, any output at filePath is removed and the moved-aside copy is put
                // back, then the exception is rethrown. When there was no earlier file, tempPath
                // is empty, File.Exists is false and nothing is restored.
                if (File.Exists(tempPath))
                {
                    File.Delete(filePath);
                    File.Move(tempPath, filePath);
                }
                throw;
            }
        }
    }
}
