/*
 * Turns an expense screen's view model into a filled report. The view model's type picks an
 * embedded template and a report kind, the output type picks a PDF or Excel renderer or the
 * printer, and all three paths then share one sequence: load, fill, output. Detail-type reports
 * become rows per expense item and columns per target area; these are stored in instance fields
 * and handed to the report through its LocateDataSource event, while the inverse-calculation table
 * is built only when that event fires. For Excel, the template's table, page height and page label
 * are enlarged so every area and row sits in one group. PDF and Excel go through a save dialog,
 * printing through the print dialog, and failures there end in message boxes, not exceptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Entities.Expenses;
using Privizo.Model.ExpenseOutput.Entities;
using Privizo.Model.Utilities;
using Privizo.Pages.ExpenseDetails.ViewModel;
using Privizo.Pages.ReportExpenseDetails.ViewModel;
using Privizo.Panels.InverseCalculationPanel.ViewModel;
using Privizo.Panels.SimulationPanel.ViewModel;
using Privizo.Types;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Export.Pdf.Page;
using GrapeCity.ActiveReports.Export.Excel.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.IO;

namespace Privizo.Model.ExpenseOutput
{
    /// <summary>
    /// Keeps the last loaded detail rows between loading and rendering; the fields are replaced by
    /// each detail-type call and read later in that same call by the Excel resize code and the
    /// data-source handler.
    /// </summary>
    public class ExpenseOutputManager : IDisposable
    {
        /// <summary>
        /// 内訳帳票の詳細部の１頁内の`行'数
        /// </summary>
        private readonly int DetailRowCountPerPage = 33;

        /// <summary>
        /// 内訳帳票の詳細部の１頁内の`列'数
        /// </summary>
        private readonly int ColumnCountPerDetailRow = 4;

        /// <summary>
        /// 逆算帳票のの１頁内の`行'数
        /// </summary>
        private readonly int IC_DetailRowCountPerPage = 33;

        /// <summary>
        /// PDFを出力帳票の内訳(見積書-標準単価で計算する時)
        /// </summary>
        private List<ExpenseDetailsTableRowEntity> ExpenseDetailsTableRows = new List<ExpenseDetailsTableRowEntity>();

        /// <summary>
        /// PDFを出力帳票の内訳(見積書-標準単価で計算する時)
        /// </summary>
        private DataTable ExpenseDetailsDataTable = new DataTable();

        /// <summary>
        /// Nothing is prepared here; all state is set during OutputReport.
        /// </summary>
        public ExpenseOutputManager()
        {

        }

        /// <summary>
        /// 帳票を出力する
        /// </summary>
        /// <param name="dataContext">DataContext(帳票を出力画面のViewModel)</param>
        /// <param name="reportOutputState">帳票の形式</param>
        public void OutputReport(object dataContext, ReportOutputType reportOutputState)
        {
            // dataContext must be one of the four view model types below and reportOutputState one
            // of PDF, EXCEL or PRINTER; anything else throws NotSupportedException before a
            // template is loaded.
            string templateFIleName;
            string reportType;
            // Resource names of the embedded templates, looked up in the executing assembly; if a
            // name does not match a resource, GetManifestResourceStream returns null.
            string templateName1 = "Privizo.Resources.ReportTemplate.ExpenseDetailsReportTemplate.rdlx";
            string templateName2 = "Privizo.Resources.ReportTemplate.InverseCalculationReportTemplate.rdlx";

            // Stays null for the inverse-calculation panel, whose data is read from the view model
            // itself.
            ExpenseEntity expenseEntity = null;
            string constructionName = CoreContext.Construction.ConstructionName.Value;

            // Three view models use the details template with their own Expense; only the
            // inverse-calculation panel uses the second template.
            switch (dataContext)
            {
                case ExpenseDetailsViewModel expenseDetailsViewModel:
                    reportType = templateName1;
                    expenseEntity = expenseDetailsViewModel.Expense;
                    break;
                case InverseCalculationPanelViewModel _:
                    reportType = templateName2;
                    break;
                case SimulationPanelViewModel simulationPanelViewModel:
                    reportType = templateName1;
                    expenseEntity = simulationPanelViewModel.Expense;
                    break;
                case ReportExpenseDetailsViewModel reportExpenseDetailsViewModel:
                    reportType = templateName1;
                    expenseEntity = reportExpenseDetailsViewModel.Expense;
                    break;
                default:
                    throw new NotSupportedException();
            }

            ExpenseReportKindType expenseReportKindType;
            // The same type test is repeated to fix the report kind, which later selects the
            // header labels, the file name label and the data source.
            switch (dataContext)
            {
                case ExpenseDetailsViewModel expenseDetailsViewModel:
                    expenseReportKindType = ExpenseReportKindType.ExpenceDetail;
                    break;
                case InverseCalculationPanelViewModel _:
                    expenseReportKindType = ExpenseReportKindType.InverseCalculation;
                    break;
                case SimulationPanelViewModel simulationPanelViewModel:
                    expenseReportKindType = ExpenseReportKindType.Simulation;
                    break;
                case ReportExpenseDetailsViewModel reportExpenseDetailsViewModel:
                    expenseReportKindType = ExpenseReportKindType.ReportExpenses;
                    break;
                default:
                    throw new NotSupportedException();
            }

            // reportType holds the template resource name here, not the report kind; the kind is
            // kept in expenseReportKindType.
            templateFIleName = reportType;

            // デフォルトの出力ファイル名
            string exportType = string.Empty;
            // Both stay null when printing; only the file outputs use a renderer and its
            // parameters.
            IRenderingExtension renderer = null;
            NameValueCollection renderingParameters = null;

            // PDF and EXCEL set up their renderer and then jump with goto into the PRINTER case,
            // which holds the shared load and output code; the default label only rejects other
            // values, and its place among the labels does not change that.
            switch (reportOutputState)
            {
                case ReportOutputType.PDF:
                    // PDF出力
                    renderer = new PdfRenderingExtension();

                    // PDF出力のデフォルト設定
                    renderingParameters = new Settings();

                    exportType = "pdf";
                    goto case ReportOutputType.PRINTER;
                case ReportOutputType.EXCEL:
                    renderer = new ExcelRenderingExtension();

                    // The Excel settings are built as a typed object, forced to the Xlsx format
                    // and turned into the NameValueCollection passed to Render.
                    renderingParameters = ((ISettings)new ExcelRenderingExtensionSettings
                    {
                        FileFormat = GrapeCity.ActiveReports.Export.Excel.Page.FileFormat.Xlsx
                    }).GetSettings();

                    exportType = "xlsx";
                    goto case ReportOutputType.PRINTER;
                default:
                    throw new NotSupportedException();

                // Reached directly for printing and through goto for PDF and Excel;
                // reportOutputState still tells the three apart from here on.
                case ReportOutputType.PRINTER:
                    // *******以下は出力する帳票*******

                    using (var st = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(templateFIleName))
                    // The report is disposed when output ends, on every path including the early
                    // return after a print failure.
                    using (var report = new PageReport())
                    {
                        // The template is loaded before any layout change, since the resize code
                        // below edits this loaded report definition.
                        using (var reader = new StreamReader(st))
                        {
                            report.Load(reader);
                        }

                        // Only detail-type reports load data here; the inverse-calculation data is
                        // produced later, inside the data-source handler.
                        switch (expenseReportKindType)
                        {
                            case ExpenseReportKindType.ExpenceDetail:
                            case ExpenseReportKindType.ReportExpenses:
                            case ExpenseReportKindType.Simulation:

                                // For Excel the data is loaded first because the sizes below
                                // depend on the loaded rows; every row is put in group 0, so the
                                // single page must grow to hold all columns and rows.
                                if (reportOutputState == ReportOutputType.EXCEL)
                                {
                                    ExpenseDetailsLoadData(expenseEntity, expenseReportKindType, reportOutputState);

                                    // First() throws if the template has no item named FixedPage
                                    // or Tablix.
                                    FixedPage fixedpage = (FixedPage)report.Document.PageReport.Report.Body.ReportItems.Where(t => t.Name == "FixedPage").First();
                                    Tablix tablix = (Tablix)fixedpage.ReportItems.Where(item => item.Name == "Tablix").First();

                                    // A row with ColunmNumber 4 means more than four areas; e.g.
                                    // areas 0–6 give a largest ColunmNumber of 6, so 6 − 4 + 1 = 3
                                    // extra columns.
                                    if (ExpenseDetailsTableRows.Any(data => data.ColunmNumber == ColumnCountPerDetailRow))
                                    {
                                        int lastDetailsPageNo = ExpenseDetailsTableRows.Max(data => data.ColunmNumber) - ColumnCountPerDetailRow + 1;//追加するColumnの数

                                        //(既存Columnの幅 * 追加するColumnの数) + 既存Tableixの幅  => Tableix(帳票内訳表)の幅
                                        GrapeCity.ActiveReports.PageReportModel.Length length = tablix.TablixBody.TablixColumns[0].Width;
                                        // Lengths are parsed into a number and a unit string; the
                                        // new width is the old fixed width plus the first template
                                        // column's width for each extra column, written back in
                                        // the fixed width's own unit.
                                        double dblTablixColumnWidth = ReportOutputUtility.ConbertStrToDoubleAndUnit(length.ToString()).retDouble;
                                        length = report.Document.PageReport.Report.PageWidth;
                                        ReportOutputUtility.ConbertStrToDoubleAndUnit(length.ToString()); //仕様変更により、固定ページの幅は不要になったが、使用しない場合はWarningが発生する
                                        length = tablix.FixedWidth;
                                        var fixedReservationTableixWidthAtCatuion = ReportOutputUtility.ConbertStrToDoubleAndUnit(length.ToString());
                                        tablix.FixedWidth = fixedReservationTableixWidthAtCatuion.retDouble + dblTablixColumnWidth * lastDetailsPageNo + fixedReservationTableixWidthAtCatuion.unit;
                                    }

                                    // A row with RowNumber 33 means more than 33 item rows; e.g. a
                                    // largest RowNumber of 40 gives 40 − 33 + 1 = 8 extra rows,
                                    // each as high as the template's first row.
                                    if (ExpenseDetailsTableRows.Any(data => data.RowNumber == DetailRowCountPerPage))
                                    {

                                        int lastDetailsPageNo = ExpenseDetailsTableRows.Max(data => data.RowNumber) - DetailRowCountPerPage + 1;//追加するRowの数

                                        //(既存Rowの高さ * 追加するRowの数) + 既存ページの高さ  => ページ(帳票内訳の全行)に合わせて、ページの高さが調整させる
                                        GrapeCity.ActiveReports.PageReportModel.Length length = tablix.TablixBody.TablixRows[0].Height;
                                        double dblTablixRowHeight = ReportOutputUtility.ConbertStrToDoubleAndUnit(length.ToString()).retDouble * lastDetailsPageNo;
                                        //高さ
                                        length = report.Document.PageReport.Report.PageHeight;
                                        var fixedReservationPageHeightAtCatuion = ReportOutputUtility.ConbertStrToDoubleAndUnit(length.ToString());
                                        // The same extra height is added to the page height, to
                                        // the table's fixed height and to the LblPage top, so the
                                        // label keeps its distance below the grown table on the
                                        // taller page.
                                        report.Document.PageReport.Report.PageHeight = fixedReservationPageHeightAtCatuion.retDouble + dblTablixRowHeight + fixedReservationPageHeightAtCatuion.unit;


                                        //(既存Rowの高さ * 追加するRowの数) + 既存TablixTablixの高さ                    

                                        length = tablix.FixedHeight;
                                        var fixedReservationTableixHeightAtCatuion = ReportOutputUtility.ConbertStrToDoubleAndUnit(length.ToString());
                                        tablix.FixedHeight = fixedReservationTableixHeightAtCatuion.retDouble + dblTablixRowHeight + fixedReservationTableixHeightAtCatuion.unit;

                                        ReportItem lblPage = fixedpage.ReportItems.Where(item => item.Name == "LblPage").First();
                                        length = lblPage.Top;
                                        var lblTop = ReportOutputUtility.ConbertStrToDoubleAndUnit(length.ToString());
                                        lblPage.Top = (lblTop.retDouble + dblTablixRowHeight) + lblTop.unit;
                                    }

                                }
                                else
                                {
                                    // PDF and printing load the same rows but keep GroupCount in
                                    // RowGroup and ColumnPageGroup, so the areas stay split into
                                    // groups of four.
                                    ExpenseDetailsLoadData(expenseEntity, expenseReportKindType, reportOutputState);
                                }


                                break;
                        }


                        // Runs when the report asks for data during Render or Print; it returns
                        // ExpenseDetailsDataTable as filled above, or builds the
                        // inverse-calculation table from dataContext at that moment.
                        report.Document.LocateDataSource += new LocateDataSourceEventHandler((object sender, LocateDataSourceEventArgs args) =>
                        {
                            switch (expenseReportKindType)
                            {
                                case ExpenseReportKindType.ExpenceDetail:
                                case ExpenseReportKindType.Simulation:
                                case ExpenseReportKindType.ReportExpenses:
                                    args.Data = ExpenseDetailsDataTable;
                                    break;
                                case ExpenseReportKindType.InverseCalculation:
                                    args.Data = InverseCalculationLoadData((InverseCalculationPanelViewModel) dataContext);
                                    break;
                                default:
                                    throw new NotSupportedException();
                            }
                        });

                        switch (reportOutputState)
                        {
                            case ReportOutputType.PDF:
                            case ReportOutputType.EXCEL:
                                // ファイルの保存ダイアログを開き、保存先を選択する
                                var type = expenseReportKindType.GetType().GetField(expenseReportKindType.ToString());
                                System.Attribute attribute = System.Attribute.GetCustomAttribute(type, typeof(DescriptionAttribute));
                                // Path.GetFileNameWithoutExtension drops any text after the last
                                // dot in the construction name, e.g. a name "A.B" gives
                                // "（label）A".
                                string fileDisplayName = "（" + ((DescriptionAttribute)attribute).Description + "）" + Path.GetFileNameWithoutExtension(constructionName);
                                var dialog = new System.Windows.Forms.SaveFileDialog();
                                dialog.FileName = fileDisplayName + GetSaveDialogExtension(exportType);
                                dialog.Filter = GetSaveDialogFilter(exportType);

                                // Cancelling the dialog ends the method with no output and no
                                // message.
                                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                {
                                    try
                                    {
                                        // The chosen path is split into folder and base name for
                                        // the stream provider, which is set to overwrite an
                                        // existing output file.
                                        var dir = new DirectoryInfo(Path.GetDirectoryName(dialog.FileName));
                                        string file = Path.GetFileNameWithoutExtension(dialog.FileName);

                                        var fsp = new FileStreamProvider(dir, file);
                                        fsp.OverwriteOutputFile = true;
                                        report.Document.Render(renderer, fsp, renderingParameters);

                                        // The success message appears only after Render returns;
                                        // any exception during rendering is replaced by one
                                        // generic error message and not rethrown.
                                        ShowMessageBox(dialog.FileName, reportOutputState);
                                    }
                                    catch (Exception)
                                    {
                                        ReportMessageBox.ShowMessageBoxPDFExcelException();
                                    }
                                }
                                break;
                            case ReportOutputType.PRINTER:
                                try
                                {
                                    // Printing needs no renderer or settings; a failure shows the
                                    // print error message and leaves the method at once.
                                    report.Document.Print(true, true, false);//プリンタ画面が開くので、選択した後に印刷する
                                }
                                catch (Exception)
                                {
                                    // メッセージボックスを出し、処理を終える
                                    ReportMessageBox.ShowMessageBoxPrintException();
                                    return;
                                }
                                break;
                            default:
                                throw new NotSupportedException();
                        }                        
                    }
                    break;
            }
        }


        private string GetSaveDialogFilter(string exportType)
        {
            // Builds the dialog filter from the extension word, e.g. "pdf" gives "pdf files |
            // *.pdf".
            return exportType + " files | *." + exportType;
        }

        private string GetSaveDialogExtension(string exportType)
        {
            // Adds the leading dot, e.g. "xlsx" gives ".xlsx", for the suggested file name.
            return "." + exportType;
        }

        private void ShowMessageBox(string filePath, ReportOutputType reportOutputState)
        {
            // Only PDF and EXCEL have a completion message; OutputReport calls this only on those
            // paths, so the NotSupportedException is not reached from there.
            switch (reportOutputState)
            {
                case ReportOutputType.PDF:
                    // PDF出力完了メッセージ
                    ReportMessageBox.ShowMessageBoxPDFOutput(filePath);
                    break;
                case ReportOutputType.EXCEL:
                    // Excel出力完了メッセージ
                    ReportMessageBox.ShowMessageBoxExcelOutput(filePath);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Builds the detail rows, copies them into a DataTable whose column order matches the
        /// value order added per row, and stores both in the fields for OutputReport to use.
        /// </summary>
        private void ExpenseDetailsLoadData(ExpenseEntity expenceEntity, ExpenseReportKindType reportType, ReportOutputType reportOutputType)
        {
            //経費詳細_帳票内訳TABLE情報-を設定
            List<ExpenseDetailsTableRowEntity> expenseDetailsTableRows = SetExpenseDetailsData(expenceEntity, reportType);

            //帳票Reportを作成する
            DataTable dataTable = new DataTable("ExpenseDetailsReportTemplate");
            dataTable.Columns.Add(new DataColumn("RowGroup", typeof(int)));
            dataTable.Columns.Add(new DataColumn("ColumnPageGroup", typeof(int)));
            dataTable.Columns.Add(new DataColumn("ConstructionName", typeof(string)));
            dataTable.Columns.Add(new DataColumn("Condition", typeof(string)));
            dataTable.Columns.Add(new DataColumn("SiteClosingCorrectionState", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CombineType", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CD_Name", typeof(string)));
            dataTable.Columns.Add(new DataColumn("HeaderName", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CD_Money", typeof(string)));         
            dataTable.Columns.Add(new DataColumn("IsVisibleMainArea", typeof(bool)));

            foreach (var detailsRow in expenseDetailsTableRows)
            {
                // For Excel, RowGroup and ColumnPageGroup are 0 on every row so all areas share
                // one group; otherwise both get GroupCount, the area's column index divided by
                // four.
                dataTable.Rows.Add(new object[] { 
                   reportOutputType == ReportOutputType.EXCEL ? 0 : detailsRow.GroupCount,
                   reportOutputType == ReportOutputType.EXCEL ? 0 : detailsRow.GroupCount, 
                   detailsRow.ConstructionName, 
                   detailsRow.Condition, 
                   detailsRow.SiteClosingCorrectionState,
                   detailsRow.CombineType,
                   detailsRow.CD_Name,
                   detailsRow.HeaderName,
                   detailsRow.CD_Money,                   
                   detailsRow.IsVisibleMainArea });
            }
            // The fields are replaced only at the end, once the table is complete.
            ExpenseDetailsTableRows = expenseDetailsTableRows;
            ExpenseDetailsDataTable = dataTable;
        }

        /// <summary>
        /// 経費詳細_帳票内訳TABLE情報-を設定
        /// </summary>
        private List<ExpenseDetailsTableRowEntity> SetExpenseDetailsData(ExpenseEntity expenseEntity, ExpenseReportKindType reportType)
        {

            // Produces one row entity per pair of expense item and target area: the item's
            // position becomes RowNumber, the area's position becomes ColunmNumber.
            List<ExpenseDetailsTableRowEntity> expenseDetailsTableRows = new List<ExpenseDetailsTableRowEntity>();

            int intGroupCount = 1;
            
            string strConstructionName = string.Empty;
            string strCondition = string.Empty;
            string strSiteClosingCorrectionState = string.Empty;
            string strCombineType = string.Empty;
            int mainAreaIndex = 0;

            var expenseTargetAreaEntities = new List<ExpenseTargetAreaEntity>();

            // One target area is treated as a single construction; with two or more, the combined
            // area is added as an extra first column before the individual areas.
            bool isIndependentConstruction = expenseEntity.ExpenseTargetAreas.Count == 1; //個別の工事か、統合している工事か

            SetPageHeaderData(expenseEntity, reportType, isIndependentConstruction, out strConstructionName, out strCondition,
                    out strSiteClosingCorrectionState, out strCombineType);

            //内訳データ
            if (isIndependentConstruction)  //対象工事件数が 1の場合（単独工事）↓
            {
                //経費詳細-対象エリアを設定
                mainAreaIndex = -99;  //常にIsVisibleMainAreaは偽
                 // With a single area, mainAreaIndex + 1 is −98, which no column index matches, so
                 // IsVisibleMainArea is false in every cell.
                 expenseTargetAreaEntities.AddRange(expenseEntity.ExpenseTargetAreas);
            }
            else //対象工事件数が2以上の場合（合併工事）↓
            {
                // Finds the main area's position in ExpenseTargetAreas, and First() throws if
                // MainArea's id is not in the list; because the combined area is put in front, the
                // main area sits at column mainAreaIndex + 1, e.g. index 1 becomes column 2.
                mainAreaIndex = expenseEntity.ExpenseTargetAreas
                    .Select((area, index) => new { Area = area, Index = index })
                    .Where(c => c.Area.ExpenseTargetAreaId == expenseEntity.MainArea.ExpenseTargetAreaId).First().Index;

                expenseTargetAreaEntities.Add(expenseEntity.CombinedArea);
				expenseTargetAreaEntities.AddRange(expenseEntity.ExpenseTargetAreas);
            }

            var expenseItemsPerArea = new List<List<ExtExpenseItemViewModel>>();
            // Deferred query giving one item collection per column, in the column order built
            // above.
            var sortedCombinedItems = expenseTargetAreaEntities.Select(area => area.CombinedItems);
            var countOfCombinedIems = expenseEntity.CombinedArea.CombinedItems.ToArray();
            // The combined area's items fix the row order; for each, the item with the same
            // ConstitutionSequence is looked up in every column, FirstOrDefault passes null where
            // a column lacks it, and index == mainAreaIndex + 1 marks only the main area's column.
            for (var i = 0; i < countOfCombinedIems.Count(); i++)
            {
                var seq = countOfCombinedIems[i].ConstitutionSequence;
                var areaViewModels = sortedCombinedItems
                    .Select(area => new ExpenseItemViewModel(area.Where(item => item.ConstitutionSequence == seq).FirstOrDefault()))
                    .Select((item, index) => new ExtExpenseItemViewModel(item, index == mainAreaIndex + 1))
                    .ToList();

                expenseItemsPerArea.Add(areaViewModels);
            }

            
            var listConstructionName = new List<string>();
            // Header names follow the same column order, so a column index also indexes this list.
            listConstructionName = expenseTargetAreaEntities.Select(area => area.ExpenseTargetAreaName).ToList();

            foreach (var expenseItemsPerColumn in expenseItemsPerArea)
            {
                //大項目順に絞る
                foreach (var expenseItemViewModel in expenseItemsPerColumn)
                {
                    // IndexOf gives the column index within the item's row; e.g. column 5 gives
                    // GroupCount 5 / 4 = 1 by integer division.
                    intGroupCount = expenseItemsPerColumn.IndexOf(expenseItemViewModel) / ColumnCountPerDetailRow;
                    expenseDetailsTableRows.Add(new ExpenseDetailsTableRowEntity
                    {
                        GroupCount = intGroupCount,
                        ConstructionName = strConstructionName,
                        Condition = strCondition,
                        SiteClosingCorrectionState = strSiteClosingCorrectionState,
                        CombineType = strCombineType,
                        CD_Name = expenseItemViewModel.ExpenseItemViewModel.ExpenseKindItemName,
                        CD_Money = expenseItemViewModel.ExpenseItemViewModel.Price.Value.ToString(),
                        HeaderName = listConstructionName[expenseItemsPerColumn.IndexOf(expenseItemViewModel)],
                        IsVisibleMainArea = expenseItemViewModel.IsVisibleMainArea,
                        ColunmNumber = expenseItemsPerColumn.IndexOf(expenseItemViewModel),
                        RowNumber = expenseItemsPerArea.IndexOf(expenseItemsPerColumn)
                    });
                }
            }
            return expenseDetailsTableRows;
        }

        /// <summary>
        /// 帳票のヘッダーの部分に表示するのデータを設定する
        /// </summary>
        /// <param name="IsIndependentConstruction">単独工事か</param>
        /// <param name="strConstructionName">出力中のExpense Detailsの工事名を設定する</param>
        /// <param name="strCondition">条件を設定する</param>
        /// <param name="strSiteClosingCorrectionState">サイトクロージング補正を設定する</param>
        /// <param name="strCombineType">合併工事の名前を設定する</param>
        private void SetPageHeaderData(ExpenseEntity expenseEntity, ExpenseReportKindType reportType, bool IsIndependentConstruction, out string strConstructionName, out string strCondition,
            out string strSiteClosingCorrectionState, out string strCombineType)
        {
            //工事名を付ける -始-
            strConstructionName = CoreContext.Construction.ConstructionName.Value;

            // Each report kind sets its own condition label. The site-closing flag is shown as
            // ON/OFF, except for Simulation where it is blank. For a single construction only
            // ExpenceDetail puts a fixed label in the combine field, the others leave it blank;
            // combined constructions show CombineType's display name. InverseCalculation has no
            // case here and throws.
            switch (reportType)
            {
                case ExpenseReportKindType.ExpenceDetail:
                    strCondition = "経費詳細";
                    strSiteClosingCorrectionState = expenseEntity.SiteClosingCorrectionState.IsTarget.Value ? "ON" : "OFF";
                    strCombineType = IsIndependentConstruction ? "単独工事" : expenseEntity.CombineType.Value.GetDisplayName();
                    break;

                case ExpenseReportKindType.Simulation:
                    strCondition = "シミュレーション";
                    strSiteClosingCorrectionState = string.Empty;
                    strCombineType = IsIndependentConstruction ? string.Empty : expenseEntity.CombineType.Value.GetDisplayName();
                    break;

                case ExpenseReportKindType.ReportExpenses:
                    strCondition = "帳票経費";
                    strSiteClosingCorrectionState = expenseEntity.SiteClosingCorrectionState.IsTarget.Value ? "ON" : "OFF";
                    strCombineType = IsIndependentConstruction ? string.Empty : expenseEntity.CombineType.Value.GetDisplayName();
                    break;
                default:
                    throw new NotSupportedException();
            }
        }
        
        /// <summary>
        /// Called from the LocateDataSource handler, so this table is built during Render or Print
        /// each time the handler runs and is not kept in a field.
        /// </summary>
        private DataTable InverseCalculationLoadData(InverseCalculationPanelViewModel inverseCalculationPanelViewModel)
        {
            //逆算_ページ情報-を設定
            List<InverseCalculationDataTableColumns> inverseCalculationDataTableColumns = SetInverseCalculationData(inverseCalculationPanelViewModel);

            //帳票Reportを作成する
            DataTable dataTable = new DataTable("InverseCalculationReportTemplate");
            // All columns are strings, and their order must match the value order in Rows.Add
            // below.
            dataTable.Columns.Add(new DataColumn("ConstructionName", typeof(string)));
            dataTable.Columns.Add(new DataColumn("PlannedPrice", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CombineType", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CD_Name", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CD_UserPrice", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CD_High", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CD_Low", typeof(string)));
            dataTable.Columns.Add(new DataColumn("PageGroup", typeof(string)));

            foreach (var inverseCalculationData in inverseCalculationDataTableColumns)
            {
                dataTable.Rows.Add(new object[] { 
                    inverseCalculationData.ConstructionName, 
                    inverseCalculationData.PlannedPrice, 
                    inverseCalculationData.CombineType,
                    inverseCalculationData.CD_Name,
                    inverseCalculationData.CD_UserPrice,
                    inverseCalculationData.CD_High,
                    inverseCalculationData.CD_Low, 
                    inverseCalculationData.PageGroup });
            }

            return dataTable;
        }

        /// <summary>
        /// 逆算帳票のデータを設定する
        /// </summary>
        private List<InverseCalculationDataTableColumns> SetInverseCalculationData(InverseCalculationPanelViewModel inverseCalculationPanelViewModel)
        {
            // One row is built per expense item in list order; the construction name, planned
            // price and combine name repeat on every row.
            List<InverseCalculationDataTableColumns> inverseCalculationDataTableColumns = new List<InverseCalculationDataTableColumns>();

            string constructionName, plannedPrice, combineType;
            constructionName = CoreContext.Construction.ConstructionName.Value;
            // The combine column holds the selected area's name only when the panel has more than
            // one target area; otherwise it is blank.
            plannedPrice = inverseCalculationPanelViewModel.RpPlannedPrice.Value.ToString();
            //合併工事の名前
            combineType = inverseCalculationPanelViewModel.ExpenseTargetAreas.Count > 1 ?
                inverseCalculationPanelViewModel.RpSelectedExpenseTargetArea.Value.ExpenseTargetAreaName : string.Empty;

            for (int i = 0; i < inverseCalculationPanelViewModel.ExpenseItems.Count; i++)
            {
                string strExpenseKineItemName, strUserPrice, strLowerPrice, strHighPrice;
                strExpenseKineItemName = inverseCalculationPanelViewModel.ExpenseItems[i].ExpenseKindItemName;
                strUserPrice = inverseCalculationPanelViewModel.ExpenseItems[i].UserPrice.Value.ToString();
                // An item with an empty name gets blank low and high prices, so LowPrices and
                // HighPrices are read only for named items, and only their first element.
                strLowerPrice = strExpenseKineItemName != string.Empty ? inverseCalculationPanelViewModel.ExpenseItems[i].LowPrices[0].ToString() : string.Empty;
                strHighPrice = strExpenseKineItemName != string.Empty ? inverseCalculationPanelViewModel.ExpenseItems[i].HighPrices[0].ToString() : string.Empty;

                // PageGroup is i / 33 + 1 as text; e.g. items 0–32 give "1", item 33 gives "2" and
                // item 66 gives "3".
                inverseCalculationDataTableColumns.Add(new InverseCalculationDataTableColumns(
                        constructionName, plannedPrice, combineType, strExpenseKineItemName, strUserPrice, strLowerPrice, strHighPrice, (i / IC_DetailRowCountPerPage + 1).ToString()));
            }

            return inverseCalculationDataTableColumns;
        }

        /// <summary>
        /// Releases nothing; each PageReport is disposed by the using block inside OutputReport.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
