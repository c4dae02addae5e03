/*
 * Drives the progress page of the import dialog through two runs that must happen in order.
 * ToXMLDataAsync converts the chosen files to XML, parses them into the shared dialog's XMLParses
 * and then moves to the overview, failure or file-selection page. ToTsumiageDataAsync reads those
 * parse results, builds a new construction from them and recalculates it, then closes the dialog
 * or returns to the overview. Both runs share one CancellationTokenSource, which exists only while
 * a run is active, so the cancel command and Dispose only have an effect during a run.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Function.NewCreatePDFExcel.Model;
using Privizo.Pages.Start.ViewModel;
using Privizo.Properties;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using XMLParserLibrary.Entities;

namespace Privizo.Function.NewCreatePDFExcel.ViewModel
{
    public class ProgressBarViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// Shared dialog state: ToXMLDataAsync stores its parse results in XMLParses here,
        /// ToTsumiageDataAsync reads them, and both switch pages through RpDialogManager.
        /// </summary>
        public NewCreatePDFExcelDialogViewModel DialogViewModel { get; set; }

        /// <summary>
        /// キャンセルするか判定するオブジェクト
        /// </summary>
        private CancellationTokenSource CancellationTokenSource { get; set; }

        /// <summary>
        /// メッセージの内容
        /// </summary>
        public ReactiveProperty<string> RpMessage { get; set; }
            = new ReactiveProperty<string>(String.Empty);

        /// <summary>
        /// プログレスバーの状態
        /// </summary>
        public ReactiveProperty<ProgressViewModel> RpProgress { get; }
            = new ReactiveProperty<ProgressViewModel>();

        /// <summary>
        /// 詳細メッセージの内容
        /// </summary>
        public ReactiveProperty<string> RpDetailMessage { get; set; }
            = new ReactiveProperty<string>(String.Empty);

        /// <summary>
        /// キャンセルボタン押下時に処理するコマンド
        /// </summary>
        public ReactiveCommand RcCancelButton { get; } = new ReactiveCommand();

        public ProgressBarViewModel(NewCreatePDFExcelDialogViewModel dialogViewModel)
        {
            // The cancel command's subscription is not added to Disposable, so it lasts as long as
            // the command.
            this.DialogViewModel = dialogViewModel;

            //中止ボタン押下時に処理実行
            RcCancelButton.Subscribe(() => CancelButton());
        }

        /// <summary>
        /// XMLデータに変換
        /// </summary>
        public async void ToXMLDataAsync(AddFilesViewModel addFilesViewModel)
        {
            RpMessage.Value = "ファイルの形式を解析中";
            RpDetailMessage.Value = String.Empty;

            //プログレスバーの最大値を設定
            RpProgress.Value = new ProgressViewModel(addFilesViewModel.RcFiles.Count() * 2);

            // The token is created before the background work starts so that the cancel command
            // can reach it while conversion and parsing run.
            this.CancellationTokenSource = new CancellationTokenSource();

            //pdfからxmlへ変換
            var pdfToXMLFiles = await Task.Run(() => this.DialogViewModel.NewCreatePDFExcelDialogM.ToXMLFile(addFilesViewModel.RcFiles, this.CancellationTokenSource.Token, RpProgress.Value), this.CancellationTokenSource.Token);


            //中止なら
            if (this.CancellationTokenSource.IsCancellationRequested)
            {
                // When cancelled during conversion, parsing is skipped and the user returns to
                // file selection.
                this.DialogViewModel.RpDialogManager.Value.ShowAddFiles();

            }
            else
            {
                //解析
                this.DialogViewModel.XMLParses = await Task.Run(() => this.DialogViewModel.NewCreatePDFExcelDialogM.ToParseData(pdfToXMLFiles.Select(n => n.PDFExcelImportPath), this.CancellationTokenSource.Token, RpProgress.Value), this.CancellationTokenSource.Token);

                //中止なら
                if (this.CancellationTokenSource.IsCancellationRequested)
                {
                    // Parsing can also be cancelled; the page goes back to file selection in the
                    // same way.
                    this.DialogViewModel.RpDialogManager.Value.ShowAddFiles();

                }
                //成功したものがあれば
                else if (addFilesViewModel.DialogViewModel.XMLParses.Any(n => n.PDFExcelImportPath.Result == 0
                && n.ParseResult == XMLExcelParseResultType.Success
                && n.ParseData.ParsePoint > 0))
                {
                    //ページ分割群の設定
                    this.DialogViewModel.NewCreatePDFExcelDialogM.AddFilesViewBasicSetting(addFilesViewModel);

                    //概要ページへ
                    this.DialogViewModel.RpDialogManager.Value.ShowOverView();

                }
                //解析に失敗
                else
                {
                    //概要情報を表示できなかった場合のページへ
                    this.DialogViewModel.RpDialogManager.Value.ShowFailedImportView();
                }
            }

            // Resetting the progress bar and nulling the token source turns the cancel button into
            // a no-op until the next run.
            RpProgress.Value = new ProgressViewModel();
            this.CancellationTokenSource.Dispose();
            this.CancellationTokenSource = null;
        }

        /// <summary>
        /// スクルド用データに変換
        /// </summary>
        public async void ToTsumiageDataAsync(DataSettingOverViewModel dataSettingOverViewModel)
        {
            RpMessage.Value = "スクルド用のデータに変換中";
            RpDetailMessage.Value = String.Empty;
            // A new token source is needed because ToXMLDataAsync disposed and nulled the one it
            // used.
            this.CancellationTokenSource = new CancellationTokenSource();


            // Merging runs off the UI thread because it walks every parse result; the merged
            // counts also size the progress bar.
            var mergedPurseData = await Task.Run(() => new MergedXMLPurseData(dataSettingOverViewModel.DialogViewModel.XMLParses), this.CancellationTokenSource.Token);



            //プログレスバーの最大値を設定
            RpProgress.Value = new ProgressViewModel(mergedPurseData.OverViewDatas.Count() + mergedPurseData.ExpenseValueDatas.Count() + mergedPurseData.TourokutankaDatas.Count() + mergedPurseData.UchiwakeDatas.Count() + UtilityToNode.RecursionGetLeafNode(mergedPurseData.UchiwakeDatas.ToList()).Count() + 3);

            //スクルドで工事情報を作成
            // The stack managers read the construction through CoreContext while the import fills it.
            Privizo.Core.CoreContext.SetInstance(this.DialogViewModel.NewCreatePDFExcelDialogM.ConstructionManagerData);
            this.DialogViewModel.NewCreatePDFExcelDialogM.ConstructionManagerData.
                CreateNewConstruction(new ConstructionNameElement(this.DialogViewModel.NewCreatePDFExcelDialogM.InnerKouzimei.Value),
                new ConstructionTypeElement(0),
                new BusinessClassificationTypeElement(this.DialogViewModel.NewCreatePDFExcelDialogM.TankakubunSettingVM.RpBusinessClassificationType.Value),
                new LicenseDistrictCodeElement(this.DialogViewModel.NewCreatePDFExcelDialogM.TankakubunSettingVM.RpSelectedLicenseDistrict.Value.Key,
                this.DialogViewModel.NewCreatePDFExcelDialogM.TankakubunSettingVM.RpSelectedLicenseDistrict.Value.Value),
                new OrdererCodeElement(this.DialogViewModel.NewCreatePDFExcelDialogM.TankakubunSettingVM.RpSelectedOrderer.Value.Key,
                this.DialogViewModel.NewCreatePDFExcelDialogM.TankakubunSettingVM.RpSelectedOrderer.Value.Value),
                new UnitPriceDistrictCodeElement(this.DialogViewModel.NewCreatePDFExcelDialogM.TankakubunSettingVM.RpSelectedUnitPriceDistrict.Value.Key,
                this.DialogViewModel.NewCreatePDFExcelDialogM.TankakubunSettingVM.RpSelectedUnitPriceDistrict.Value.Value),
                new UnitPriceYearEntity(new UnitPriceYearElement(this.DialogViewModel.NewCreatePDFExcelDialogM.TankakubunSettingVM.RpSelectedUnitPriceYear.Value.Year),
                new UnitPriceMonthElement(this.DialogViewModel.NewCreatePDFExcelDialogM.TankakubunSettingVM.RpSelectedUnitPriceMonth.Value.Month),
                new UnitPriceRevisionElement(this.DialogViewModel.NewCreatePDFExcelDialogM.TankakubunSettingVM.RpSelectedUnitPriceRevision.Value.Revision)),
                this.DialogViewModel.NewCreatePDFExcelDialogM.TankakubunSettingVM.RpSelectedOrderer.Value.DefaultStackViewType,
                this.DialogViewModel.NewCreatePDFExcelDialogM.TankakubunSettingVM.RpSelectedOrderer.Value.DefaultStackFixLevel);

            // Lazy queries: they read XMLParses only when PDFSourceReflect enumerates them, and
            // files without overview or expense data are skipped.
            var overViews = dataSettingOverViewModel.DialogViewModel.XMLParses
                .Where(x => x.ParseData.OverViewData != null)
                .Select(x => x.ParseData.OverViewData);

            var expenses = dataSettingOverViewModel.DialogViewModel.XMLParses
                .Where(x => x.ParseData.Expenses != null)
                .Select(x => x.ParseData.Expenses);

            // Stays null when there are no breakdown rows, because Max on an empty sequence throws
            // InvalidOperationException.
            int? uchiwakeDatasMaxLevel = null;
            if (mergedPurseData.UchiwakeDatas.Count() > 0)
            {
                uchiwakeDatasMaxLevel = mergedPurseData.UchiwakeDatas
                .Max(x => x.Level);
            }

            // One original path per parse result, including results that have no overview or
            // expense data.
            var sourceFiles = dataSettingOverViewModel.DialogViewModel.XMLParses
                .Select(x => x.ParseData.OriginalPath);

            // Read after CreateNewConstruction so that construction refers to the newly created
            // project, which the catch block also resets.
            var constructionManager = this.DialogViewModel.NewCreatePDFExcelDialogM.ConstructionManagerData;
            var construction = constructionManager.Construction;

            try
            {
                // Every step below runs on one background thread in a fixed order: source settings
                // first, then expense kinds, registered unit prices, breakdowns and price tables,
                // and finally the whole-tree calculation over the finished nodes.
                await Task.Run(() =>
                {

                    //工事の情報を設定
                    RpMessage.Value = "工事情報の設定中";
                    // Copies the overview, expenses, breakdown depth and the import options read
                    // from user settings onto the new construction before any nodes are built.
                    this.DialogViewModel.NewCreatePDFExcelDialogM.ConstructionManagerData.Construction.PDFSourceReflect(
                        overViews,
                        expenses,
                        mergedPurseData.UchiwakeDatas.Count() > 0,
                        uchiwakeDatasMaxLevel,
                        new Core.Entities.PDFSource.PDFImportingOption(Settings.Default.IsExpenseKindConditionMatching,
                        Settings.Default.IsPriceTableSearch,
                        Settings.Default.IsPriceTableConditionMatching,
                        Settings.Default.IsExpenseKindAggregateAndCorrection,
                        Settings.Default.IsSameConditionSetConditionLink,
                        Settings.Default.IsSiteClosingCorrectionStateMatching,
                        Settings.Default.IsUnitEmptyToMemo),
                        sourceFiles);

                    //経費区分を設定
                    RpMessage.Value = "経費区分の設定中";
                    // The construct methods get the token and the progress property so they can
                    // advance the bar per item and stop when the user cancels.
                    this.DialogViewModel.NewCreatePDFExcelDialogM.KeihikubunConstruct(mergedPurseData, constructionManager, RpProgress, this.CancellationTokenSource.Token);

                    //登録基礎単価を設定
                    RpMessage.Value = "登録基礎単価の設定中";
                    // Unit prices are registered before the breakdown and price-table nodes that
                    // follow are built.
                    this.DialogViewModel.NewCreatePDFExcelDialogM.TourokutankaConstruct(mergedPurseData, constructionManager, RpProgress, RpDetailMessage, this.CancellationTokenSource.Token);

                    //内訳を積上
                    RpMessage.Value = "内訳を積上中";
                    this.DialogViewModel.NewCreatePDFExcelDialogM.UchiwakeNodeConstruct(mergedPurseData, constructionManager, RpProgress, RpDetailMessage, this.CancellationTokenSource.Token);

                    //代価表を積上
                    RpMessage.Value = "代価表を積上中";
                    // Price tables are stacked after the breakdown, which is the last step that
                    // reports per-item detail text.
                    this.DialogViewModel.NewCreatePDFExcelDialogM.DaikahyouNodeConstruct(mergedPurseData, constructionManager, RpProgress, RpDetailMessage, this.CancellationTokenSource.Token);


                    // Clears the per-item detail left by the construct steps before the whole-tree
                    // calculation.
                    RpDetailMessage.Value = String.Empty;

                    RpMessage.Value = "全体を計算中";

                    // Applies site-closing correction to the finished tree before the totals are
                    // calculated.
                    this.DialogViewModel.NewCreatePDFExcelDialogM.SiteClosingCorrectionStatenConstruct(mergedPurseData, constructionManager);

                    RpProgress.Value.RpValue.Value++;
                    // All three passes start from the root stack: lower values are calculated,
                    // then aggregated upward, then upper values are calculated, each followed by
                    // one progress step.
                    constructionManager.StackManager.CalculateLower(construction.StackNodes.RootNode.Stack.StackId, false);
                    RpProgress.Value.RpValue.Value++;
                    constructionManager.StackManager.AggregateLower(construction.StackNodes.RootNode.Stack.StackId);
                    RpProgress.Value.RpValue.Value++;
                    constructionManager.StackManager.CalculateUpper(construction.StackNodes.RootNode.Stack.StackId, false);
                    RpProgress.Value.RpValue.Value++;

                    RpMessage.Value = "積上のエラーを評価中";
                    // Error evaluation runs last so that it sees the recalculated totals.
                    constructionManager.StackManager.EvaluateLowerErrors(construction.StackNodes.RootStackId);
                }, this.CancellationTokenSource.Token);
            }
            catch (OperationCanceledException) {
                //中止した場合元に戻す
                construction.BasicUnitPriceAccessor.Reset();
                construction.PriceTableAccessor.Reset();

            }

            //中止ボタンを押した場合
            if (this.CancellationTokenSource.IsCancellationRequested)
            {
                // On cancellation the new project is left unfinished and the user goes back to the
                // overview page, where the import can be run again.
                this.DialogViewModel.RpDialogManager.Value.ShowOverView();
            }
            else
            {
                // Closing with true happens only when the build was not cancelled.
                this.DialogViewModel.Close(true);

                //Appconfigの設定によって作業フォルダーをリセット
                if ((Boolean.Parse(ConfigurationManager.AppSettings["IsTempDirectoryReset"])))
                {
                    // The setting is appended to the current directory as a plain string, so it
                    // must begin with a path separator, and "IsTempDirectoryReset" must parse as
                    // true or false. Only files at the top level are removed; subfolders stay.
                    var fileEntries = Directory.GetFiles(Directory.GetCurrentDirectory() + ConfigurationManager.AppSettings["TempDirectory"].ToString());
                    foreach (var filePath in fileEntries)
                    {
                        // Each deletion is tried on its own, so a locked or missing file is
                        // skipped without stopping the rest or failing the import.
                        try
                        {
                            File.Delete(filePath);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }

            // Disposing and nulling the token source makes later cancel presses do nothing.
            this.CancellationTokenSource.Dispose();
            this.CancellationTokenSource = null;

        }

        /// <summary>
        /// キャンセルボタンを押した場合の挙動
        /// </summary>
        private void CancelButton()
        {
            // A null token source means no run is active, so there is nothing to cancel.
            if (this.CancellationTokenSource != null)
            {
                this.CancellationTokenSource.Cancel();
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Its IsDisposed flag lets Dispose act only on its first call.
        /// </summary>
        private CompositeDisposable Disposable { get; } = new CompositeDisposable();
        public void Dispose()
        {
            if (!Disposable.IsDisposed)
            {
                Disposable.Dispose();

                //中止時に実行を停止
                if (this.CancellationTokenSource != null)
                {
                    // Cancels a run still in progress so that background work stops when the view
                    // model is disposed.
                    this.CancellationTokenSource.Cancel();
                }
            }
        }
        #endregion
    }
}
