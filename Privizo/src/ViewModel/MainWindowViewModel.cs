using ActiproSoftware.Windows.Controls.Docking;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Unity;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Entities;
using Privizo.Core.UndoRedo;
using Privizo.Files;
using Privizo.Function.Backup.View;
using Privizo.Function.DataCollect.Views;
using Privizo.Function.HasuuSettei.View;
using Privizo.Function.StackSetting.View;
using Privizo.Pages.Start.View;
using Privizo.Panels.StackSearchPanel.ViewModel;
using Privizo.Types;
using Privizo.ViewModel.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Practices.Unity;
using Microsoft.Practices.ServiceLocation;
using Privizo.Properties;
using Privizo.Function.Common.Utility;
using Privizo.Function.EditOriginalBasicUnitPrice.View;
using Privizo.Function.EditOriginalPriceTable.View;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Model.RecentStackOrders;
using Privizo.Model.Utilities;
using Privizo.Pages.Start.ViewModel;
using Privizo.Core.Managers;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace Privizo.ViewModel
{
    public partial class MainWindowViewModel : BindableBase
    {
        private Subject<bool> existsLicenseDB = new Subject<bool>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainWindowViewModel()
        {
            App.RpConstructionManager.PropertyChanged += ConstructionManager_PropertyChanged;
            App.RpIsChanged.PropertyChanged += RpIsChanged_PropertyChanged;
            App.RpServerStatus.PropertyChanged += RpServerStatus_PropertyChanged;
            App.RpValidTemporaryTerm.PropertyChanged += RpValidTemporaryTerm_PropertyChanged;

            // ウィンドウタイトル：システム名、バージョン、接続先（変更・オフライン表示は RpIsChanged_PropertyChanged が付け足す）
            SystemName = Assembly.GetExecutingAssembly().GetName().Name;
            SystemNamePlusVerPlusConnection = $"{SystemName} Ver.{FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion} 接続先:{System.Configuration.ConfigurationManager.AppSettings["WebApi:RootUrl"]}";
            RpIsChanged_PropertyChanged(this, null);


            UndoRedo.UndoRedoStateChanged += UndoRedo_UndoRedoStateChanged;

            KeywordComplementRecentStackOrderer = new KeywordComplementRecentStackOrderer(PriceTableRecentStackOrderer, BasicUnitPriceRecentStackOrderer);
            UnknownRecentStackOrderer = new UnknownRecentStackOrderer(PriceTableRecentStackOrderer, BasicUnitPriceRecentStackOrderer);
            CrossSearchRecentStackOrderer = new CrossSearchRecentStackOrderer(PriceTableRecentStackOrderer, BasicUnitPriceRecentStackOrderer);

            RcRendered = new ReactiveCommand();
            RcRendered.Subscribe(Rendered);
            RcCreateNew = new ReactiveCommand().WithSubscribe(CreateNew);
            RcReadPDF = new ReactiveCommand().WithSubscribe(ReadPDF);
            RcOpen = new ReactiveCommand().WithSubscribe(Open);
            RcOpenBackup = new ReactiveCommand().WithSubscribe(OpenBackup);
            RcClose = new ReactiveCommand().WithSubscribe(Close);
            RcSave = new ReactiveCommand().WithSubscribe(() => Save(true));
            RcExportJohdekiBest = new ReactiveCommand().WithSubscribe(ExportJohdekiBest);
            RcExportExtrendMusashi = new ReactiveCommand().WithSubscribe(ExportExtrendMusashi);
            RcExportDekispart = new ReactiveCommand().WithSubscribe(ExportDekispart);
            RcSaveAs = new ReactiveCommand().WithSubscribe(() => Save(false));

            RcOpenPrintExcelReport = new ReactiveCommand().WithSubscribe(OpenReport);

            RcUndo = new ReactiveCommand().WithSubscribe(Undo);
            RcRedo = new ReactiveCommand().WithSubscribe(Redo);
            RcCut = new ReactiveCommand().WithSubscribe(Cut);
            RcCopy = new ReactiveCommand().WithSubscribe(Copy);
            RcPaste = new ReactiveCommand().WithSubscribe(Paste);
            RcConditionLinkPaste = new ReactiveCommand().WithSubscribe(ConditionLinkPaste);
            RcRemove = new ReactiveCommand().WithSubscribe(Remove);
            RcSelectAll = new ReactiveCommand().WithSubscribe(SelectAll);

            RcSetClassificationToSummary = new ReactiveCommand().WithSubscribe(SetClassificationToSummary);

            RcShowPriceTableSelectionPanel = new ReactiveCommand().WithSubscribe(ShowPriceTableSelectionPanel);
            RcShowBasicUnitPriceSelectionPanel = new ReactiveCommand().WithSubscribe(ShowBasicUnitPriceSelectionPanel);
            RcShowExpenseKindSettingPanel = new ReactiveCommand().WithSubscribe(ShowExpenseKindSettingPanel);
            RcShowPropertyPanel = new ReactiveCommand().WithSubscribe(ShowPropertyPanel);
            RcShowClassificationSummaryPanel = new ReactiveCommand().WithSubscribe(ShowClassificationSummaryPanel);
            RcShowUnitPriceSummaryPanel = new ReactiveCommand().WithSubscribe(ShowUnitPriceSummaryPanel);
            RcShowSimulationPanel = new ReactiveCommand().WithSubscribe(ShowSimulationPanel);
            RcShowInverseCalculationPanel = new ReactiveCommand().WithSubscribe(ShowInverseCalculationPanel);
            RcShowHistoryPanel = new ReactiveCommand().WithSubscribe(ShowHistoryPanel);
            RcShowStackSearchPanel = new ReactiveCommand().WithSubscribe(ShowStackSearchPanel);

            RcShowErrorPanel = new ReactiveCommand().WithSubscribe(ShowErrorPanel);


            RcShowRoundSettingPanel = new ReactiveCommand().WithSubscribe(ShowRoundSettingPanel);
            RcShowUnitPriceKindSetting = new ReactiveCommand().WithSubscribe(ShowUnitPriceKindSetting);
            RcShowOldDataDownload = new ReactiveCommand().WithSubscribe(ShowOldDataDownload);
            RcShowAutoDownloadSetting = new ReactiveCommand().WithSubscribe(ShowAutoDownloadSetting);
            RcShowStackSetting = new ReactiveCommand().WithSubscribe(ShowStackSetting);
            RcShowOriginalBasicUnitPriceEditView = new ReactiveCommand().WithSubscribe(ShowOriginalBasicUnitPriceEditView);
            RcShowOriginalPriceTableEditView = new ReactiveCommand().WithSubscribe(ShowOriginalPriceTableEditView);

            RcRemoteSupport = new ReactiveCommand().WithSubscribe(RemoteSupport);
            RcContactUs = new ReactiveCommand().WithSubscribe(ContactUs);
            RcFaq = new ReactiveCommand().WithSubscribe(Faq);
            RcReportProblems = new ReactiveCommand().WithSubscribe(ReportProblems);
            RcProposeFunctions = new ReactiveCommand().WithSubscribe(ProposeFunctions);
            RcUploadFile = new AsyncReactiveCommand().WithSubscribe(UploadFile);

            RcShowDebugPanel = new ReactiveCommand().WithSubscribe(ShowDebugPanel);

            RpSetClassificationToSummaryEnabled = new ReactiveProperty<bool>()
                .SetValidateAttribute(() => RpSetClassificationToSummaryEnabled);

            // スタック検索関連
            RcStackSearchNavigatePrevious = new ReactiveCommand().WithSubscribe(StackSearchPanel.NavigatePrevious);
            RcStackSearchNavigateNext = new ReactiveCommand().WithSubscribe(StackSearchPanel.NavigateNext);
            StackSearchPanel.ActiveDockWin.Subscribe(x => RpActiveDockWin.Value = x);

            //単価種別の変更
            RcChangeUnitPriceKind = new ReactiveCommand().WithSubscribe(ChangeUnitPriceKind);

            RpIsBusy = new ReactivePropertySlim<bool>(false);
            RpStackEditMode = new ReactivePropertySlim<StackEditMode>((StackEditMode)Settings.Default.StackEditMode);
#if PRIVIZO_REVIEW_SCOPE
            var obsStackEditMode = (from stackIdEntities in CoreContext.Construction.StackId.ExpenseStackIdElementSelectedStore.LastValueChangedByOperationAsObservable
                                    select
                                        from stackId in stackIdEntities
                                        from expenseStack in App.RpConstructionManager.Value.StackManager.DictExpenses[stackId]
                                        select
                                            expenseStack.RpStackEditMode.Value)
                .Switch();

            //View特有の初期化
            RpStackEditMode = new ReactivePropertySlim<StackEditMode>(StackEditMode.None);
            obsStackEditMode.Subscribe((x) => RpStackEditMode.Value = x);
#endif
        }

        #region ViewModel化対象
        public ReactiveCommand RcRendered { get; }
        public ReactiveCommand RcCreateNew { get; }
        public ReactiveCommand RcReadPDF { get; }
        public ReactiveCommand RcOpen { get; }
        public ReactiveCommand RcOpenBackup { get; }
        public ReactiveCommand RcClose { get; }
        public ReactiveCommand RcSave { get; }
        public ReactiveCommand RcExportJohdekiBest { get; }
        public ReactiveCommand RcExportExtrendMusashi { get; }
        public ReactiveCommand RcExportDekispart { get; }
        public ReactiveCommand RcSaveAs { get; }

        public ReactiveCommand RcOpenPrintExcelReport { get; }

        public ReactiveCommand RcUndo { get; }
        public ReactiveCommand RcRedo { get; }
        public ReactiveCommand RcCut { get; }
        public ReactiveCommand RcCopy { get; }
        public ReactiveCommand RcPaste { get; }
        public ReactiveCommand RcConditionLinkPaste { get; }
        public ReactiveCommand RcRemove { get; }
        public ReactiveCommand RcSelectAll { get; }

        public ReactiveCommand RcShowPriceTableSelectionPanel { get; }
        public ReactiveCommand RcShowBasicUnitPriceSelectionPanel { get; }
        public ReactiveCommand RcShowExpenseKindSettingPanel { get; }
        public ReactiveCommand RcShowPropertyPanel { get; }
        public ReactiveCommand RcShowClassificationSummaryPanel { get; }
        public ReactiveCommand RcShowUnitPriceSummaryPanel { get; }
        public ReactiveCommand RcShowSimulationPanel { get; }
        public ReactiveCommand RcShowInverseCalculationPanel { get; }
        public ReactiveCommand RcShowHistoryPanel { get; }
        public ReactiveCommand RcShowStackSearchPanel { get; }
        public ReactiveCommand RcShowErrorPanel { get; }

        public ReactiveCommand RcShowRoundSettingPanel { get; }
        public ReactiveCommand RcShowUnitPriceKindSetting { get; }
        public ReactiveCommand RcShowOldDataDownload { get; }
        public ReactiveCommand RcShowAutoDownloadSetting { get; }
        public ReactiveCommand RcShowStackSetting { get; }

        public ReactiveCommand RcShowOriginalBasicUnitPriceEditView { get; }
        public ReactiveCommand RcShowOriginalPriceTableEditView { get; }

        public ReactiveCommand RcSetClassificationToSummary { get; }

        public ReactiveCommand RcRemoteSupport { get; }
        public ReactiveCommand RcContactUs { get; }
        public ReactiveCommand RcFaq { get; }
        public ReactiveCommand RcReportProblems { get; }
        public ReactiveCommand RcProposeFunctions { get; }
        public AsyncReactiveCommand RcUploadFile { get; }

        public ReactiveCommand RcStackSearchNavigatePrevious { get; }
        public ReactiveCommand RcStackSearchNavigateNext { get; }

        public ReactiveCommand RcChangeUnitPriceKind { get; }

        private string SystemName { get; }
        private string SystemNamePlusVerPlusConnection { get; }

        [Dependency]
        public PrivizoFileMigration FileMigration { get; set; }

        [Dependency]
        public LicenseManager LicenseManager { get; set; }
        #endregion

        #region ViewModel用外部変数の受け皿
        public ReactivePropertySlim<DockingWindow> RpActiveDockWin { get; } = new ReactivePropertySlim<DockingWindow>();

        /// <summary>
        /// ウィンドウタイトル
        /// </summary>
        public ReactivePropertySlim<string> RpTitle { get; private set; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<Visibility> RpMenuVisibility { get; } = new ReactivePropertySlim<Visibility>(Visibility.Collapsed);
        public ReactivePropertySlim<Visibility> RpMainViewVisibility { get; } = new ReactivePropertySlim<Visibility>(Visibility.Collapsed);
        public ReactivePropertySlim<Visibility> RpStartViewVisibility { get; } = new ReactivePropertySlim<Visibility>(Visibility.Collapsed);

        public ReactiveProperty<bool> RpUndoEnabled { get; } = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> RpRedoEnabled { get; } = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> RpCutEnabled { get; set; } = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> RpCopyEnabled { get; set; } = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> RpPasteEnabled { get; set; } = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> RpSelectAllEnabled { get; } = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> RpConditionLinkPasteEnabled { get; set; } = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> RpRemoveEnabled { get; set; } = new ReactiveProperty<bool>();

        /// <summary>
        /// 開始前/開始後共通というか、アプリケーション標準的なメニュー
        /// </summary>
        public ReactiveProperty<bool> RpIsEnabledMenuOnStarted { get; private set; } = new ReactiveProperty<bool>();

        public ReactiveProperty<bool> RpSetClassificationToSummaryEnabled { get; set; } = new ReactiveProperty<bool>();

        /// <summary>
        /// DB状態（新）
        /// </summary>
        public ReactivePropertySlim<bool> RpExistsUnitPriceKindDB { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 代価表最近使用スタック
        /// </summary>
        public PriceTableRecentStackOrderer PriceTableRecentStackOrderer { get; } = new PriceTableRecentStackOrderer();
        /// <summary>
        /// 基礎単価最近使用スタック
        /// </summary>
        public BasicUnitPriceRecentStackOrderer BasicUnitPriceRecentStackOrderer { get; } = new BasicUnitPriceRecentStackOrderer();
        /// <summary>
        /// 不足補完最近使用スタック
        /// </summary>
        public KeywordComplementRecentStackOrderer KeywordComplementRecentStackOrderer { get; }
        /// <summary>
        /// 都度請負最近使用スタック
        /// </summary>
        public UnknownRecentStackOrderer UnknownRecentStackOrderer { get; }
        /// <summary>
        /// 異分野複合最近使用スタック
        /// </summary>
        public CrossSearchRecentStackOrderer CrossSearchRecentStackOrderer { get; }

        /// <summary>
        /// バックアップファイルの有無がないか確認に使用
        /// </summary>
        public ReactivePropertySlim<bool> RpIsExistBackUp { get; private set; } = new ReactivePropertySlim<bool>();

        public StackSearchPanelViewModel StackSearchPanel { get; } = ServiceLocator.Current.GetInstance<StackSearchPanelViewModel>();
        public ReactivePropertySlim<bool> RpIsBusy { get; }
        public ReactivePropertySlim<StackEditMode> RpStackEditMode { get; }
        #endregion

        #region ViewModel用サブスクライブ関数
        private void ConstructionManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // DBが存在するかチェックが終わったことを通知
            existsLicenseDB.OnNext(DBUtility.ExistsLicenseDB());


            // プロパーティ変更
            if (App.RpConstructionManager.Value == null)
            {
                // 開始ビューが有効なので、メインビューを排除と開始ビューを展開
                RpMenuVisibility.Value = Visibility.Collapsed;
                RpMainViewVisibility.Value = Visibility.Collapsed;
                RpStartViewVisibility.Value = Visibility.Visible;

                RpIsEnabledMenuOnStarted.Value = false;
                RpExistsUnitPriceKindDB.Value = false;

                StackSearchPanel.Clear();
                FocusRequestIdStore.Initialize();
                UndoRedo.UndoRedoInitialize(DocumentViewType.None, null, null);
            }
            else
            {
                // 開始ビューを排除する
                RpMenuVisibility.Value = Visibility.Visible;
                RpMainViewVisibility.Value = Visibility.Visible;
                RpStartViewVisibility.Value = Visibility.Collapsed;

                RpIsEnabledMenuOnStarted.Value = true;



                // データベースが存在しているならば、nullじゃないように見えるよ
                RpExistsUnitPriceKindDB.Value = App.RpConstructionManager.Value.Construction.ExistsUnitPriceKindDB.Value;


                FocusRequestIdStore.Initialize();
                UndoRedo.UndoRedoInitialize(
                    CoreContext.Construction.DocumentViewType.DocumentViewType.Value,
                    App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value,
                    App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value);

                NavigationParameters parameters = new NavigationParameters
                {
                    { "Title", App.RpConstructionManager.Value.Construction.ConstructionName }
                };

                // 工事単位で遷移
                switch (App.RpConstructionManager.Value.Construction.ConstructionType.Value)
                {
                    case ConstructionType.Single:
                        DocumentManager.NavigateToNextDocument(parameters);
                        break;
                    case ConstructionType.Merger:
                        break;

                    default:
                        throw new NotSupportedException();
                }
            }
        }

        private void RpIsChanged_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var isChanged =
                new StringBuilder()
                .Append(SystemNamePlusVerPlusConnection);

            if (App.RpIsChanged.Value)
                isChanged.Append(" *");

            // オフライン時
            if (App.RpServerStatus.Value == ServerStatus.NotConnection)
            {
                if (string.IsNullOrEmpty(App.RpValidTemporaryTerm.Value))
                {
                    isChanged.Append("　（オフラインで実行中）");
                }
                else
                {
                    isChanged.Append("　（オフラインで実行中 " + App.RpValidTemporaryTerm.Value + "）");
                }
            }

            // オフライン時
            else if (App.RpServerStatus.Value == ServerStatus.MaintenanceMode)
            {
                isChanged.Append("　（サーバーメンテナンス中のためオフラインで実行中）");
            }

            RpTitle.Value = isChanged.ToString();
        }

        private void RpServerStatus_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RpIsChanged_PropertyChanged(sender, e);
        }

        private void RpValidTemporaryTerm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RpIsChanged_PropertyChanged(sender, e);
        }

        /// <summary>
        /// ファイルメニューが開かれたとき
        /// </summary>
        public void FileMenuItem_SubmenuOpened()
        {
            // バックアップファイルのチェック
            RpIsExistBackUp.Value = BackupFile.GetAllBackupInfo().Any();
        }

        /// <summary>
        /// UndoRedoの状態が変わったとき
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベント引数</param>
        private void UndoRedo_UndoRedoStateChanged(object sender, UndoRedoStateChangedEventArgs e)
        {
            // 元に戻す・やり直しの活性状態（Undo()/Redo()が参照する）
            RpUndoEnabled.Value = UndoRedo.PrivizoUndoRedoHistory.CurrentStackIndex.Value >= 0;
            RpRedoEnabled.Value = UndoRedo.PrivizoUndoRedoHistory.CurrentStackIndex.Value + 1 < UndoRedo.PrivizoUndoRedoHistory.UndoRedoStacks.Count;

            switch (e.EventType)
            {
                case UndoRedoEventType.AddUndo:
                    App.RpIsChanged.Value = true;

                    switch (e.View?.CurrentDocumentViewType)
                    {
                        case DocumentViewType.Stack:
                            DocumentManager.NavigateToStackViewFromOtherView(null);
                            break;
                        case DocumentViewType.Expense:
                            DocumentManager.NavigateToExpenseDetailFromOtherView(null);
                            break;
                        case DocumentViewType.Home:
                            DocumentManager.NavigateToHome(null);
                            break;
                        default:
                            throw new NotSupportedException();
                    }

                    break;
                case UndoRedoEventType.Undo:
                    App.RpIsChanged.Value = true;
                    if (e.View?.BeforeDisplayStackId != null)
                        App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value = e.View?.BeforeDisplayStackId;
                    if (e.View?.BeforeSelectedStackId != null)
                        App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value = e.View?.BeforeSelectedStackId;
                    switch (e.View?.BeforeDocumentViewType)
                    {
                        case DocumentViewType.Stack:
                            DocumentManager.NavigateToStackView(null);
                            break;
                        case DocumentViewType.Expense:
                            DocumentManager.NavigateToExpenseDetail(null);
                            break;
                        case DocumentViewType.Home:
                            DocumentManager.NavigateToHome(null);
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                    BackupFile.BackupCycleOperation(null);
                    break;
                case UndoRedoEventType.Redo:
                    App.RpIsChanged.Value = true;
                    if (e.View?.CurrentDisplayStackId != null)
                        App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value = e.View?.CurrentDisplayStackId;
                    if (e.View?.CurrentSelectedStackId != null)
                        App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value = e.View?.CurrentSelectedStackId;
                    switch (e.View?.CurrentDocumentViewType)
                    {
                        case DocumentViewType.Stack:
                            DocumentManager.NavigateToStackView(null);
                            break;
                        case DocumentViewType.Expense:
                            DocumentManager.NavigateToExpenseDetail(null);
                            break;
                        case DocumentViewType.Home:
                            DocumentManager.NavigateToHome(null);
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                    BackupFile.BackupCycleOperation(null);
                    break;
                case UndoRedoEventType.Initialize:
                    // アプリケーションの起動時くらいにしか呼ばれていないかも
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        private void Rendered(object obj)
        {
            // メインビューを隠し、開始ビューを表示する
            RpMenuVisibility.Value = Visibility.Collapsed;
            RpMainViewVisibility.Value = Visibility.Collapsed;
            RpStartViewVisibility.Value = Visibility.Visible;


            // 描画後に開始ビューを表示する
            App.PrivizoRegionManager.RequestNavigate(ViewRegions.MainViewFull, nameof(InitializeView));
        }

        /// <summary>
        /// 新規作成
        /// </summary>
        private void CreateNew()
        {
            Console.WriteLine(MethodInfo.GetCurrentMethod().Name);

            if (ConfirmSavingChanges() == MessageBoxResult.Cancel)
                return;

            RecentFile.Save(App.RpConstructionManager.Value.Construction.Expense);

            App.ShowNewCreateDialog();
        }

        /// <summary>
        /// PDF・Excelの読み込み
        /// </summary>
        private void ReadPDF()
        {
            Console.WriteLine(MethodInfo.GetCurrentMethod().Name);

            if (ConfirmSavingChanges() == MessageBoxResult.Cancel)
                return;

            RecentFile.Save(App.RpConstructionManager.Value.Construction.Expense);

            App.ShowReadPDFExcelDialog();
        }

        /// <summary>
        /// 開く
        /// </summary>
        private async void Open()
        {
            // 変更点の保存確認
            if (ConfirmSavingChanges() == MessageBoxResult.Cancel)
                return;

            string filePath = App.ShowOpenFileDialog();
            if (string.IsNullOrEmpty(filePath))
                return;

            RpIsBusy.Value = true;

            try
            {
                var constructionEntity = PrivizoFile.Deserialize(await FileMigration.Execute(filePath));
                constructionEntity.ExistsUnitPriceKindDB.Value = DBUtility.ExistsUnitPriceKindDB(constructionEntity);
                constructionEntity.IsNeedToUpdateUnitPriceKind.Value = UnitPriceKindUtility.IsNeedToUpdateUnitPriceKind(constructionEntity);

                CloseConstruction();
                App.ReflectConstruction(constructionEntity, filePath);
            }
            finally
            {
                RpIsBusy.Value = false;
            }
        }

        /// <summary>
        /// バックアップ を開く
        /// </summary>
        private async void OpenBackup()
        {
            // 変更点の保存確認
            if (ConfirmSavingChanges() == MessageBoxResult.Cancel)
                return;

            (string filePath, string backupFilePath, string backupReason) = BackupSelectView.Show();
            if (string.IsNullOrEmpty(backupFilePath))
                return;

            RpIsBusy.Value = true;

            try
            {
                var constructionEntity = PrivizoFile.Deserialize(await FileMigration.Execute(backupFilePath));
                constructionEntity.ExistsUnitPriceKindDB.Value = DBUtility.ExistsUnitPriceKindDB(constructionEntity);

                // 工事データを再び読み込んでいるが、CurrentFilePathは読み込み前に値を保存していたほうを使う
                CloseConstruction();
                App.ReflectConstruction(constructionEntity, filePath);

                BackupFile.CurrentBackupFilePath = backupFilePath;
                BackupFile.CurrentNewFileBackUpReason = backupReason;
                App.RpIsChanged.Value = true;
                App.InitializeWhenLoadBackup();
            }
            finally
            {
                RpIsBusy.Value = false;
            }
        }

        private void OpenReport()
        {
            ReportDocumentManager.AddReportTab();
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        private void Close()
        {
            Console.WriteLine(MethodInfo.GetCurrentMethod().Name);

            // 変更点の保存確認
            if (ConfirmSavingChanges() == MessageBoxResult.Cancel)
                return;

            CloseConstruction();

            // 開始準備のタブを開く
            NavigationParameters param = new NavigationParameters();
            param.Add("ConstructionClosed", true);
            App.PrivizoRegionManager.RequestNavigate(ViewRegions.MainViewFull, nameof(StartView), param);
        }

        private void CloseConstruction()
        {
            RecentFile.Save(App.RpConstructionManager.Value.Construction.Expense, isClosing: true);

            App.RpConstructionManager.Value?.Construction?.BasicUnitPriceAccessor.Reset();
            App.RpConstructionManager.Value?.Construction?.PriceTableAccessor.Reset();

            App.RpIsForceClose.Value = true;

            App.PrivizoMainWindow.ClearToolWindows();
            ReportBasicUnitPriceAggregateDocumentManager.ClearReportBasicUnitPriceAggregateTab();
            ReportDocumentManager.ClearReportTab();
            DocumentManager.ClearDocumentTab();


            if (App.RpIsChanged.Value)
                BackupFile.Save(true);

            App.IsBackupMessage = false;

            App.Initialize();
        }

        /// 上出来Best連携ファイル出力
        private void ExportJohdekiBest()
        {
            //未入力のExpenseスタックから入力を取得して連携ファイル出力する問題対応
            DocumentHelper.ForceUpdate();

            // 想定しているのはSingleの場合
            ConstructionManager constructionManager = App.RpConstructionManager.Value;
            constructionManager.Construction.Expense.CalculateAll();

            string johdekiBestFilePath = App.ShowExportJohdekiBestDialog();
            if (string.IsNullOrEmpty(johdekiBestFilePath))
                return;

            if (!JohdekiBestFile.Save(constructionManager.StackManager, johdekiBestFilePath))
            {
                MessageBox.Show(App.PrivizoMainWindow,
                    @"上出来Bestの連携ファイル出力に失敗しました。" + Environment.NewLine +
                    "ファイルの保存先やファイル名が正しいか、またファイルが読み取り専用になっていないかを確認してください。",
                    "ファイル保存エラー", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// Dekispart連携ファイル出力
        private void ExportDekispart()
        {
            //未入力のExpenseスタックから入力を取得して連携ファイル出力する問題対応
            DocumentHelper.ForceUpdate();

            // 想定しているのはSingleの場合
            ConstructionManager constructionManager = App.RpConstructionManager.Value;
            constructionManager.Construction.Expense.CalculateAll();

            string dekispartFilePath = App.ShowExportDekispartDialog();
            if (string.IsNullOrEmpty(dekispartFilePath))
                return;

            if (!DekispartFile.Save(constructionManager.StackManager, dekispartFilePath))
            {
                MessageBox.Show(App.PrivizoMainWindow,
                    @"デキスパート連携ファイル出力に失敗しました。" + Environment.NewLine +
                    "ファイルの保存先やファイル名が正しいか、またファイルが読み取り専用になっていないかを確認してください。",
                    "ファイル保存エラー", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// ExtrendMusashi連携ファイル出力
        private void ExportExtrendMusashi()
        {
            //未入力のExpenseスタックから入力を取得して連携ファイル出力する問題対応
            DocumentHelper.ForceUpdate();

            // 想定しているのはSingleの場合
            ConstructionManager constructionManager = App.RpConstructionManager.Value;
            constructionManager.Construction.Expense.CalculateAll();

            string extrendMusashiFilePath = App.ShowExportExtrendMusashiDialog();
            if (string.IsNullOrEmpty(extrendMusashiFilePath))
                return;

            if (!ExtrendMusashiFile.Save(constructionManager.StackManager, extrendMusashiFilePath))
            {
                MessageBox.Show(App.PrivizoMainWindow,
                    @"EX-TREND武蔵連携ファイル出力に失敗しました。" + Environment.NewLine +
                    "ファイルの保存先やファイル名が正しいか、またファイルが読み取り専用になっていないかを確認してください。",
                    "ファイル保存エラー", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 上書き保存／名前をつけて保存
        /// </summary>
        /// <param name="isOverWrite">上書きならTrue、名前をつけて保存ならFalse</param>
        private void Save(bool isOverWrite)
        {
            //未入力のExpenseスタックから入力を取得して上書き保存する問題対応
            DocumentHelper.ForceUpdate();

            // 想定しているのはSingleの場合
            ConstructionManager constructionManager = App.RpConstructionManager.Value;
            constructionManager.Construction.Expense.CalculateAll();

            string applyFilePath;

            if (isOverWrite)
            {
                applyFilePath = App.RpCurrentFilePath.Value;

                // 初めて保存だから保存場所を指定する
                if (string.IsNullOrEmpty(applyFilePath))
                {
                    applyFilePath = App.ShowSaveFileDialog();
                }
            }
            else
            {
                applyFilePath = App.ShowSaveFileDialog();
            }

            // ダイアログでキャンセルされたとき
            if (string.IsNullOrEmpty(applyFilePath))
                return;

            if (!PrivizoFile.Save(constructionManager.Construction, applyFilePath))
            {
                MessageBox.Show(App.PrivizoMainWindow,
                    @"ファイルの保存に失敗しました。" + Environment.NewLine +
                    "ファイルの保存先やファイル名が正しいか、またファイルが読み取り専用になっていないかを確認してください。",
                    "ファイル保存エラー", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                BackupFile.DeleteCurrent();
                App.RpCurrentFilePath.Value = applyFilePath;
                BackupFile.CurrentNewFileBackUpReason = string.Empty;
                RecentFile.Save(App.RpConstructionManager.Value.Construction.Expense);
                App.RpIsChanged.Value = false;
                App.RpIsForceClose.Value = false;
            }
        }

        private void Undo()
        {
            //Undoできない場合は実行しない
            if (!DocumentManager.ExistsAnyDocument() || !RpUndoEnabled.Value)
                return;

            // Undo登録を解除してから、Undoを行う
            UndoRedoNotifierSingleton.Instance.RemoveReference();
            var addUndoStackReason = UndoRedo.Undo();
            UndoRedoNotifierSingleton.Instance.Refresh(addUndoStackReason);
        }

        private void Redo()
        {
            //やりなおせない場合は実行しない
            if (!DocumentManager.ExistsAnyDocument() || !RpRedoEnabled.Value)
                return;

            // Redo登録を解除してから、Redoを行う
            UndoRedoNotifierSingleton.Instance.RemoveReference();
            var addUndoStackReason = UndoRedo.Redo();
            UndoRedoNotifierSingleton.Instance.Refresh(addUndoStackReason);
        }

        private void Cut()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;
            App.RpConstructionManager.Value.CopyManager.CutAction?.Invoke();
        }

        private void Copy()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;
            App.RpConstructionManager.Value.CopyManager.CopyAction?.Invoke();
        }

        private void Paste()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;
            App.RpConstructionManager.Value.CopyManager.PasteAction?.Invoke();
        }

        private void ConditionLinkPaste()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;
            App.RpConstructionManager.Value.CopyManager.ConditionLinkPasteAction?.Invoke();
        }

        private void SelectAll()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;
            App.RpConstructionManager.Value.CopyManager.SelectAllAction?.Invoke();
        }

        private void Remove()
        {
            Console.WriteLine(MethodInfo.GetCurrentMethod().Name);
            if (!DocumentManager.ExistsAnyDocument())
                return;
            App.RpConstructionManager.Value.StackManager.RemoveAction?.Invoke();
        }

        /// <summary>
        /// 集計表指定をする
        /// </summary>
        private void SetClassificationToSummary()
        {
            SetClassificationToSummaryCommandSingleton.Instance.Execute(null);
        }

        /// <summary>
        /// 入力履歴の切り替え
        /// </summary>
        private void ShowHistoryPanel()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;

            App.PrivizoMainWindow.SwitchPanelHistory();
        }

        /// <summary>
        /// 代価表選択の切り替え
        /// </summary>
        private void ShowPriceTableSelectionPanel()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;

            App.PrivizoMainWindow.SwitchPanelDaikaHyouSentaku();
        }

        /// <summary>
        /// 基礎単価選択の切り替え
        /// </summary>
        private void ShowBasicUnitPriceSelectionPanel()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;

            App.PrivizoMainWindow.SwitchPanelKisoTankaSentaku();
        }

        /// <summary>
        /// 費目別レベルの切り替え
        /// </summary>
        private void ShowExpenseKindSettingPanel()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;

            App.PrivizoMainWindow.SwitchPanelExpenseKindSetting();
        }

        /// <summary>
        /// プロパティの切り替え
        /// </summary>
        private void ShowPropertyPanel()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;

            App.PrivizoMainWindow.SwitchPanelProperty();
        }

        /// <summary>
        /// 分類集計の切り替え
        /// </summary>
        private void ShowClassificationSummaryPanel()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;

            App.PrivizoMainWindow.SwitchPanelClassificationSummary();
        }

        /// <summary>
        /// 単価表集計の切り替え
        /// </summary>
        private void ShowUnitPriceSummaryPanel()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;

            App.PrivizoMainWindow.SwitchPanelUnitPriceSummary();
        }

        /// <summary>
        /// シミュレーションの切り替え
        /// </summary>
        private void ShowSimulationPanel()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;

            App.PrivizoMainWindow.SwitchPanelSimulation();
        }

        /// <summary>
        /// インバース計算の切り替え
        /// </summary>
        private void ShowInverseCalculationPanel()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;

            App.PrivizoMainWindow.SwitchPanelInverseCalculation();
        }

        /// <summary>
        /// スタック検索パネルの表示・非表示を切り替える
        /// </summary>
        private void ShowStackSearchPanel()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;

            App.PrivizoMainWindow.SwitchStackSearchPanel();
        }

        /// <summary>
        /// エラーリストの切り替え
        /// </summary>
        private void ShowErrorPanel()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;

            App.PrivizoMainWindow.SwitchPanelError();
        }

        /// <summary>
        /// 単価の種別のダイアログ表示
        /// </summary>
        private void ShowUnitPriceKindSetting()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;

            App.PrivizoMainWindow.ShowUnitPriceKindSetting();
        }

        /// <summary>
        /// 単価の種別の変更 (as the document pages' RcChangeUnitPriceKind)
        /// </summary>
        private void ChangeUnitPriceKind()
        {
            App.PrivizoMainWindow.ShowUnitPriceKindSetting();
        }

        /// <summary>
        /// 旧データダウンロードダイアログ表示
        /// </summary>
        private void ShowOldDataDownload()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;

            App.PrivizoMainWindow.ShowOldDataDownload();
        }

        /// <summary>
        /// 自動ダウンロード設定ダイアログ表示
        /// </summary>
        private void ShowAutoDownloadSetting()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;

            App.PrivizoMainWindow.ShowAutoDownloadSetting();
        }

        /// <summary>
        /// スタック設定ダイアログ表示
        /// </summary>
        private void ShowStackSetting()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;

            var stackSetting = ServiceLocator.Current.GetInstance<StackSettingView>();
            stackSetting.Owner = App.PrivizoMainWindow;
            stackSetting.ShowDialog();
        }

        /// <summary>
        /// 端数設定パネルの表示
        /// </summary>
        private void ShowRoundSettingPanel()
        {
            if (!DocumentManager.ExistsAnyDocument())
                return;

            using (var hasuuSetteiView = new HasuuSetteiView
            {
                ShowInTaskbar = false,
                Owner = App.PrivizoMainWindow
            })
            {
                hasuuSetteiView.ShowDialog();
            }
        }

        /// <summary>
        /// 元基礎単価変更ダイアログ表示
        /// </summary>
        private void ShowOriginalBasicUnitPriceEditView()
        {
            var result = new OriginalBasicUnitPriceEditView
            {
                ShowInTaskbar = false,
                Owner = App.PrivizoMainWindow
            }.ShowDialog();

            if (result == true)
                App.PrivizoMainWindow.RefreshPanelKisoTankaSentaku();
        }

        /// <summary>
        /// 元代価表変更ダイアログ表示
        /// </summary>
        private void ShowOriginalPriceTableEditView()
        {
            var result = new OriginalPriceTableEditView
            {
                ShowInTaskbar = false,
                Owner = App.PrivizoMainWindow
            }.ShowDialog();

            if (result == true)
                App.PrivizoMainWindow.RefreshPanelDaikaSentaku();
        }

        /// <summary>
        /// 遠隔サポートを開く
        /// </summary>
        private void RemoteSupport()
        {
            Process.Start(@"https://remote-support.example/vendor");
        }

        /// <summary>
        /// お問い合わせを開く
        /// </summary>
        private void ContactUs()
        {
            Process.Start(@"https://vendor.example/contact/considerations/");
        }

        /// <summary>
        /// よくあるご質問を開く
        /// </summary>
        private void Faq()
        {
            Process.Start(@"https://product.example/faq/");
        }

        /// <summary>
        /// 不具合報告
        /// </summary>
        private void ReportProblems()
        {
            Process.Start(@"https://docs.google.com/forms/d/e/REPORT_FORM_ID_PLACEHOLDER/viewform?usp=sf_link");
        }

        /// <summary>
        /// 機能提案
        /// </summary>
        private void ProposeFunctions()
        {
            Process.Start(@"https://docs.google.com/forms/d/e/PROPOSAL_FORM_ID_PLACEHOLDER/viewform?usp=sf_link");
        }
        #endregion

        #region その他
        /// <summary>
        /// 変更があるか確認し、あるのであれば保存する
        /// </summary>
        /// <returns>ダイアログの答え</returns>
        public MessageBoxResult ConfirmSavingChanges()
        {
            // 変更がなければ確認せず終了
            if (!App.RpIsChanged.Value)
                return MessageBoxResult.None;

            // 強制終了の場合
            if (App.RpIsForceClose.Value)
                return MessageBoxResult.None;

            var msgResult = MessageBox.Show(App.PrivizoMainWindow, @"変更内容を保存しますか？", "変更データ保存確認", MessageBoxButton.YesNoCancel);
            if (msgResult == MessageBoxResult.Yes)
                RcSave.Execute();
            if (msgResult == MessageBoxResult.Yes && App.RpIsChanged.Value)
                return MessageBoxResult.Cancel;

            return msgResult;
        }

        /// <summary>
        /// 実装途中の何かを見るためのデバッグパネルを呼び出す
        /// </summary>
        public ReactiveCommand RcShowDebugPanel { get; }
        private void ShowDebugPanel()
            => App.PrivizoMainWindow.SwitchPanelDebug();

        public ReactiveProperty<bool> RpIsDebug => new ReactiveProperty<bool>(false);
        [Conditional("DEBUG")]
        private void GetDebugMode(ref bool isDebug) => isDebug = true;
        #endregion

        /// <summary>
        /// ファイルをアップロードする処理
        /// </summary>
        private async Task UploadFile()
        {
            var view = ServiceLocator.Current.GetInstance<FileUploadView>();
            view.Owner = Application.Current.MainWindow;
            view.ShowDialog();
        }
    }
}
