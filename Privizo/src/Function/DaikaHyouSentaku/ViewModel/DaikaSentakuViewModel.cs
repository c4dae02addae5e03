/*
 * Drives a screen for choosing price tables and registering them into the construction document.
 * List and search selections feed one visible selection, and a single "selection fixed" table's
 * error flags decide which registration buttons are enabled. `PriceTableSelectionManager` holds
 * the tables and their screen layers. This class moves through those layers with `GoToNext` and
 * `ReturnHome`, and wraps every registration in an undo/redo transaction that ends with
 * `ExitTransactionMode` or `BreakTransactionMode`. `StartJyoukenSaisettei` switches to
 * condition-reset mode, which changes the button state `ControlRegistrationButtonEnables`
 * maintains. Notifier events trigger recalculation, and after `Dispose` the manager is null, so no
 * member that uses it may run.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.PDFSource;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.StackData;
using Privizo.Core.UndoRedo;
using Privizo.Function.Common.ViewModel;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Nodes;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.ScreenSources;
using Privizo.Function.DaikaHyouSentaku.Model.Interfaces;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Model.Notifiers;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Model.RecentStackOrders;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
#endregion

namespace Privizo.Function.DaikaHyouSentaku.ViewModel
{
    /// <summary>
    /// Prism builds a fresh instance per navigation because `IsNavigationTarget` returns false.
    /// `Dispose` must run, since app-wide singleton events hold references to this instance's
    /// handlers and would keep it alive.
    /// </summary>
    public class DaikaSentakuViewModel : BindableBase, INavigationAware, IDisposable
    {
        #region Constants

        /// <summary>
        /// Returned by `GetCanNotRegisterMessage` when the report tab flag is true; it is the first
        /// check and wins over the others.
        /// </summary>
        private const string CanNotRegisterToReportTab = "帳票データには登録できません";
        /// <summary>
        /// Returned by `GetCanNotRegisterMessage` when the displayed stack is any of the three
        /// construction package stack types.
        /// </summary>
        private const string CanNotRegisterToConstructionPackage = "施工パッケージには登録できません";
        /// <summary>
        /// Returned in overwrite mode when there is no selected stack, the selected stack equals
        /// the displayed one, or the selected stack is the root.
        /// </summary>
        protected const string CanNotRegisterToStackEditMode = "明細行を選択してください";

        #endregion

        #region Properties

        /// <summary>
        /// Exposes `ReportDocumentManager`'s own instance rather than a copy, so every binding here
        /// shares that one flag.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsReportTabVisible => ReportDocumentManager.RpIsReportTabVisible;

        /// <summary>
        /// 描画できないことを示すフラグ
        /// </summary>
        public ReactivePropertySlim<bool> RpIsBusy { get; }

        public ReadOnlyReactivePropertySlim<bool> RpIsVisibleRegistrations { get; private set; }

        /// <summary>
        /// True while conditions of an existing entry are being set again. `StartJyoukenSaisettei`
        /// sets it and `OnNavigatedTo` with path "new" clears it. While true, changes to the
        /// visible selection keep the fixed table, and `ControlRegistrationButtonEnables` only
        /// updates `RpIsDaikaJyoukenSaisetteiButton`.
        /// </summary>
        public ReactiveProperty<bool> RpIsDaikaJyoukenSaisettei { get; }

        /// <summary>
        /// Enabled state of the condition-reset confirm button. It is true only when a fixed table
        /// exists and neither its `HasError` nor the manager's `TemporaryHasError` is set.
        /// </summary>
        public ReactiveProperty<bool> RpIsDaikaJyoukenSaisetteiButton { get; }

        public ReactiveCommand RcDaikaJyoukenSaisetteiButton { get; }

        public ReactivePropertySlim<YearMonthRevisionListItemViewModel> RpSelectedPriceTableStandardYear { get; }

        public ReactivePropertySlim<PriceTableOrdererCategoryListItemViewModel> RpSelectedPriceTableOrdererCategory { get; }

        public ReactivePropertySlim<PriceTableStandardCategoryListItemViewModel> RpSelectedPriceTableStandardCategory { get; }

        /// <summary>
        /// Result headers in their unsorted order. `OnTemporaryRegistrationButton` keeps those
        /// matching the visible selection on seven key fields, then reorders them by recent use.
        /// </summary>
        public IEnumerable<PriceTableHeaderEntity> ViewNotOrderedPriceTables { get; set; }

        /// <summary>
        /// Chooses whether the search selection or the list selection is copied into
        /// `RpViewListSelectedPriceTables` when either one changes.
        /// </summary>
        public ReactiveProperty<bool> RpIsShowSearchView { get; }

        /// <summary>
        /// The selection the rest of the class reads, such as `GoToPriceTable`,
        /// `ControlRegistrationButtonEnables` and temporary registration. `Dispose` detaches its
        /// change handler before disposing it.
        /// </summary>
        public ReactiveProperty<IEnumerable<PriceTableListItemViewModel>> RpViewListSelectedPriceTables { get; }

        public ReactiveProperty<IEnumerable<PriceTableListItemViewModel>> RpListSelectedPriceTables { get; set; }

        public ReactiveProperty<IEnumerable<PriceTableListItemViewModel>> RpSearchSelectedPriceTables { get; set; }

        /// <summary>
        /// The one table currently being configured. `SetSelectionFixedPriceTable` and
        /// `RemoveSelectionFixedPriceTable` keep exactly one `HasError` subscription on whatever it
        /// holds.
        /// </summary>
        public ReactiveProperty<PriceTablePriceTableSelectionEntity> RpSelectionFixedPriceTable { get; }

        public ReactiveProperty<int> RpPriceTableCount { get; }

        public ReactiveProperty<bool> RpIsResultCountVisible { get; }

        /// <summary>
        /// Stack view shown beside the PDF source. `StartJyoukenSaisettei` resets it to null and
        /// fills it only when the source stack carries a `PriceTablePDFSourceEntity`.
        /// </summary>
        public ReactiveProperty<StackNodeViewModel> RpPDFStackViewModel { get; }

        public ReactiveProperty<bool> RpIsFooterVisible { get; }

        /// <summary>
        /// Written only by `ControlRegistrationButtonEnables`. While a table is fixed it equals the
        /// OR of both error flags, and `RpIsEnabledRegistrationButton` is set to its negation.
        /// </summary>
        public ReactiveProperty<bool> RpIsEnabledTemporaryRegistrationButton { get; }

        public ReactiveCommand RcTemporaryRegistrationButton { get; }

        public ReactiveProperty<bool> RpIsEnabledRegistrationButton { get; }

        public ReactiveCommand RcRegistrationButton { get; }

        /// <summary>
        /// Holds the chosen tables, their screen layers and document registration. `Dispose`
        /// disposes it and sets it to null.
        /// </summary>
        public PriceTableSelectionManager PriceTableSelectionManager { get; private set; }

        /// <summary>
        /// Called at the end of `OnDaikaJyoukenSaisetteiButton` with the replaced stack ID, or null
        /// when the replacement returned nothing. `Dispose` clears it.
        /// </summary>
        public Action<StackIdElement> WindowClose { get; set; }

        /// <summary>
        /// Invoked by `OnNavigatedTo` only for path "new", with a null check, so it may be left
        /// unset.
        /// </summary>
        public Action ShowDaikaSentakuTableView { get; set; }

        /// <summary>
        /// Read through the main window view model on each access, so it always reflects the
        /// orderer that object currently holds.
        /// </summary>
        protected PriceTableRecentStackOrderer PriceTableRecentStackOrderer => App.PrivizoMainWindowViewModel.PriceTableRecentStackOrderer;

        #endregion

        #region internal Properties

        /// <summary>
        /// `Received` recalculates every table via `CalculateAllByRefresh(true)`; `Dispose`
        /// detaches the handler and disposes the notifier.
        /// </summary>
        private RoundSettingNotifier RoundSettingNotifier { get; }

        /// <summary>
        /// `Received` triggers the manager's site-closing correction recalculation; `Dispose`
        /// detaches the handler and disposes the notifier.
        /// </summary>
        private SiteClosingCorrectionSettingNotifier SiteClosingCorrectionSettingNotifier { get; }

        public ReadOnlyReactivePropertySlim<bool> RpIsVisibleRegistrationButton { get; }

        public ReadOnlyReactivePropertySlim<string> RpCanNotStackMessage { get; private set; }

        #endregion

        #region Fields

        /// <summary>
        /// Stack object whose ID equals the construction's display stack ID. It is null when no
        /// stack node matches.
        /// </summary>
        public ReactivePropertySlim<IBaseStack> RpDisplayStack { get; }

        /// <summary>
        /// Stack object whose ID equals the construction's selected stack ID, resolved the same way
        /// as `RpDisplayStack`.
        /// </summary>
        public ReactivePropertySlim<IBaseStack> RpSelectedStack { get; }

        #endregion

        #region Initialize

        /// <summary>
        /// Creates the selection state over a new PriceTableSelectionManager of the open estimate,
        /// binds the commands (the registrations only while they are enabled; the temporary
        /// registration, previous and next list are subscribed by the view) and attaches the
        /// notifiers, synchronised with the displayed and selected stacks.
        /// </summary>
        public DaikaSentakuViewModel()
        {
            this.RpIsBusy = new ReactivePropertySlim<bool>();
            this.RpIsDaikaJyoukenSaisettei = new ReactiveProperty<bool>();
            this.RpIsDaikaJyoukenSaisetteiButton = new ReactiveProperty<bool>();
            this.RcDaikaJyoukenSaisetteiButton = this.RpIsDaikaJyoukenSaisetteiButton.ToReactiveCommand();
            this.RcDaikaJyoukenSaisetteiButton.Subscribe(_ => this.OnDaikaJyoukenSaisetteiButton());
            this.RpIsVisibleRegistrations = this.RpIsDaikaJyoukenSaisettei.Select(x => !x).ToReadOnlyReactivePropertySlim();
            this.RpSelectedPriceTableStandardYear = new ReactivePropertySlim<YearMonthRevisionListItemViewModel>();
            this.RpSelectedPriceTableOrdererCategory = new ReactivePropertySlim<PriceTableOrdererCategoryListItemViewModel>();
            this.RpSelectedPriceTableStandardCategory = new ReactivePropertySlim<PriceTableStandardCategoryListItemViewModel>();
            this.RpIsShowSearchView = new ReactiveProperty<bool>();
            this.RpViewListSelectedPriceTables = new ReactiveProperty<IEnumerable<PriceTableListItemViewModel>>();
            this.RpListSelectedPriceTables = new ReactiveProperty<IEnumerable<PriceTableListItemViewModel>>();
            this.RpSearchSelectedPriceTables = new ReactiveProperty<IEnumerable<PriceTableListItemViewModel>>();
            this.RpSelectionFixedPriceTable = new ReactiveProperty<PriceTablePriceTableSelectionEntity>();
            this.RpPriceTableCount = new ReactiveProperty<int>();
            this.RpIsResultCountVisible = new ReactiveProperty<bool>(true);
            this.RpPDFStackViewModel = new ReactiveProperty<StackNodeViewModel>();
            this.RpIsFooterVisible = new ReactiveProperty<bool>(true);
            this.RpIsEnabledTemporaryRegistrationButton = new ReactiveProperty<bool>();
            this.RcTemporaryRegistrationButton = this.RpIsEnabledTemporaryRegistrationButton.ToReactiveCommand();
            this.RpIsEnabledRegistrationButton = new ReactiveProperty<bool>();
            this.RcRegistrationButton = this.RpIsEnabledRegistrationButton.ToReactiveCommand();
            this.RcRegistrationButton.Subscribe(_ => this.OnRegistrationButton());
            this.RpPriceTableCountFrom = new ReactiveProperty<int>();
            this.RpPriceTableCountTo = new ReactiveProperty<int>();
            this.RpCurrentPageIndex = new ReactiveProperty<int>();
            this.RpHasPreviousList = new ReactiveProperty<bool>();
            this.RpHasNextList = new ReactiveProperty<bool>();
            this.RcPreviousList = this.RpHasPreviousList.ToReactiveCommand();
            this.RcNextList = this.RpHasNextList.ToReactiveCommand();
            this.RpDisplayStack = new ReactivePropertySlim<IBaseStack>();
            this.RpSelectedStack = new ReactivePropertySlim<IBaseStack>();
            this.RoundSettingNotifier = new RoundSettingNotifier();
            this.SiteClosingCorrectionSettingNotifier = new SiteClosingCorrectionSettingNotifier();
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject())) return;

            this.RpCanNotStackMessage = this.RpIsReportTabVisible
                .CombineLatest(App.PrivizoMainWindowViewModel.RpStackEditMode, this.RpViewListSelectedPriceTables, this.RpDisplayStack, this.RpSelectedStack, this.GetCanNotRegisterMessage)
                .ToReadOnlyReactivePropertySlim();
            this.RpIsVisibleRegistrationButton = this.RpCanNotStackMessage.Select(string.IsNullOrEmpty).ToReadOnlyReactivePropertySlim();

            this.PriceTableSelectionManager = new PriceTableSelectionManager(CoreContext.StackManager);
            this.PriceTableSelectionManager.TemporaryHasError.PropertyChanged += this.PriceTableTemporaryHasError_PropertyChanged;

            this.RpViewListSelectedPriceTables.PropertyChanged += this.RpViewListSelectedPriceTables_PropertyChanged;
            this.RpListSelectedPriceTables.PropertyChanged += this.RpListSelectedPriceTables_PropertyChanged;
            this.RpSearchSelectedPriceTables.PropertyChanged += this.RpSearchSelectedPriceTables_PropertyChanged;

            BasicUnitPriceAggregateNotifierSingleton.Instance.Edited += this.BasicUnitPriceAggregate_Edited;
            BasicUnitPriceAggregateNotifierSingleton.Instance.AllRemoved += this.BasicUnitPriceAggregate_AllRemoved;
            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised += this.UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised += this.UndoRedo_RefreshRaised;
            this.RoundSettingNotifier.Received += this.RoundSettingNotifier_Received;
            this.SiteClosingCorrectionSettingNotifier.Received += this.SiteClosingCorrectionSettingNotifier_Received;

            CoreContext.Construction.RpDisplayStackId.PropertyChanged += this.RpCoreContextDisplayStackId_PropertyChanged;
            CoreContext.Construction.RpSelectedStackId.PropertyChanged += this.RpCoreContextSelectedStackId_PropertyChanged;
            this.RpCoreContextDisplayStackId_PropertyChanged(this, null);
            this.RpCoreContextSelectedStackId_PropertyChanged(this, null);
        }

        /// <summary>
        /// Outside condition-reset mode, a new visible selection drops the fixed table, releasing
        /// its `HasError` handler, and recomputes the buttons. In reset mode the table from
        /// `StartJyoukenSaisettei` is kept.
        /// </summary>
        private void RpViewListSelectedPriceTables_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(!this.RpIsDaikaJyoukenSaisettei.Value)
            {
                this.RemoveSelectionFixedPriceTable();

                this.ControlRegistrationButtonEnables();
            }
        }

        /// <summary>
        /// The list handler and the search handler apply the same rule. With the search view shown,
        /// a list change therefore still copies the search selection.
        /// </summary>
        private void RpListSelectedPriceTables_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.RpViewListSelectedPriceTables.Value = this.RpIsShowSearchView.Value ? this.RpSearchSelectedPriceTables.Value : this.RpListSelectedPriceTables.Value;
        }

        /// <summary>
        /// Mirrors the list handler so that a change on either side re-evaluates which selection is
        /// visible.
        /// </summary>
        private void RpSearchSelectedPriceTables_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.RpViewListSelectedPriceTables.Value = this.RpIsShowSearchView.Value ? this.RpSearchSelectedPriceTables.Value : this.RpListSelectedPriceTables.Value;
        }

        /// <summary>
        /// A rounding change recalculates every held table through the manager.
        /// </summary>
        private void RoundSettingNotifier_Received(object sender, EventArgs e)
        {
            this.PriceTableSelectionManager.CalculateAllByRefresh(true);
        }

        /// <summary>
        /// A site-closing correction change recalculates through the manager's dedicated method
        /// instead of a full refresh.
        /// </summary>
        private void SiteClosingCorrectionSettingNotifier_Received(object sender, EventArgs e)
        {
            this.PriceTableSelectionManager.CalculateAllBySiteClosingCorrctionSetting();
        }

        #endregion

        #region Terminate

        /// <summary>
        /// `SingleOrDefault` gives null when no node matches and throws if two nodes share the
        /// display stack ID. `UndoRedo_RefreshRaised` also calls this directly.
        /// </summary>
        private void RpCoreContextDisplayStackId_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.RpDisplayStack.Value = CoreContext.Construction.StackNodes.SingleOrDefault(x => x.Stack.StackId.Value == CoreContext.Construction.RpDisplayStackId.Value.Value)?.Stack;
        }

        /// <summary>
        /// Same lookup as the display handler, but against the selected stack ID.
        /// </summary>
        private void RpCoreContextSelectedStackId_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.RpSelectedStack.Value = CoreContext.Construction.StackNodes.SingleOrDefault(x => x.Stack.StackId.Value == CoreContext.Construction.RpSelectedStackId.Value.Value)?.Stack;
        }

        #endregion

        #region Method

        #region INavigationAware

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // 画面遷移した際にビューを破棄するため、falseを返却する。
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Only a "path" parameter of "new" leaves reset mode and shows the table view. A missing
        /// parameter or any other value changes nothing.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            //初期処理
            var value = navigationContext.Parameters["path"];

            //　遷移元 = 作成 の場合
            if (value != null && value.ToString() == "new")
            {
                // 画面遷移時は、常に代価条件再設定になっていないようにする。
                RpIsDaikaJyoukenSaisettei.Value = false;
                ShowDaikaSentakuTableView?.Invoke();
            }
        }
        #endregion


        #region IDisposable

        /// <summary>
        /// Order matters. The fixed table and the manager's error handler are released before the
        /// manager is disposed and set to null. After this, any call that uses the manager throws
        /// `NullReferenceException`.
        /// </summary>
        public void Dispose()
        {
            #region Properties

            // Detaches this instance from the fixed table's `HasError` event before the table is
            // forgotten.
            this.RemoveSelectionFixedPriceTable();

            this.RpViewListSelectedPriceTables.PropertyChanged -= this.RpViewListSelectedPriceTables_PropertyChanged;
            this.RpViewListSelectedPriceTables.Dispose();

            this.RpSearchSelectedPriceTables.Dispose();

            // The handler is removed while the manager still exists; after the next two lines it
            // can no longer be reached.
            this.PriceTableSelectionManager.TemporaryHasError.PropertyChanged -= this.PriceTableTemporaryHasError_PropertyChanged;
            this.PriceTableSelectionManager.Dispose();
            this.PriceTableSelectionManager = null;

            this.RpIsVisibleRegistrations.Dispose();

            this.RpCanNotStackMessage.Dispose();
            this.RcRegistrationButton.Dispose();

            #endregion

            #region Notifier

            // Singleton notifiers live for the whole application. Unsubscribing here is what lets
            // this instance be collected.
            BasicUnitPriceAggregateNotifierSingleton.Instance.Edited -= this.BasicUnitPriceAggregate_Edited;
            BasicUnitPriceAggregateNotifierSingleton.Instance.AllRemoved -= this.BasicUnitPriceAggregate_AllRemoved;

            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised -= this.UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised -= this.UndoRedo_RefreshRaised;

            this.RoundSettingNotifier.Received -= this.RoundSettingNotifier_Received;
            this.RoundSettingNotifier.Dispose();

            this.SiteClosingCorrectionSettingNotifier.Received -= this.SiteClosingCorrectionSettingNotifier_Received;
            this.SiteClosingCorrectionSettingNotifier.Dispose();

            #endregion

            #region Terminate

            // These may already have been removed by `UndoRedo_RemoveReferenceRaised`; removing a
            // handler that is not attached has no effect.
            CoreContext.Construction.RpDisplayStackId.PropertyChanged -= this.RpCoreContextDisplayStackId_PropertyChanged;
            CoreContext.Construction.RpSelectedStackId.PropertyChanged -= this.RpCoreContextSelectedStackId_PropertyChanged;

            #endregion

            // Nulling the callbacks releases whatever those delegates captured.
            this.WindowClose = null;
            this.ShowDaikaSentakuTableView = null;
        }

        #endregion

        #region 代価条件再設定用

        /// <summary>
        /// Enters condition-reset mode for an existing stack. It builds a new table with the
        /// source's conditions applied and copies notation code, display sub code, condition link
        /// ID and link-source flag. It commits the conditions, fixes the table, then opens the
        /// condition screen, or the detail screen when there are no conditions.
        /// </summary>
        public void StartJyoukenSaisettei(StackIdElement stackIDElement, StackNodeEntity sourceStack = null)
        {
            this.PriceTableSelectionManager.IsReselectCondition = true;
            this.RpIsDaikaJyoukenSaisettei.Value = true;
            this.RpIsResultCountVisible.Value = false;
            this.RpPDFStackViewModel.Value = null;

            // A result that is null or not an `IPriceTableStack` throws a bare `Exception`, before
            // any table is created.
            var sourceStackHandler = (App.RpConstructionManager.Value.Construction.StackNodes.GetStack(stackIDElement) as IPriceTableStack) ?? throw new Exception();
            // The manager builds a fresh stack from the source's conditions. A result that is not
            // a `PriceTablePriceTableSelectionEntity` throws.
            var reselectPriceTableStack = (this.PriceTableSelectionManager.CreateNewPriceTableWithApplingConditionsDueToConditionEdit(sourceStackHandler).Stack as PriceTablePriceTableSelectionEntity) ?? throw new Exception();
            reselectPriceTableStack.NotationCode.Value = sourceStackHandler.NotationCode.Value;
            reselectPriceTableStack.DisplaySubCode.Value = sourceStackHandler.DisplaySubCode.Value;
            // A new `StackIdElement` is built from the source's value, so the copy does not share
            // the source's element instance.
            reselectPriceTableStack.ConditionLinkStackId = new StackIdElement(sourceStackHandler.ConditionLinkStackId.Value);
            reselectPriceTableStack.IsConditionLinkSource.Value = sourceStackHandler.IsConditionLinkSource.Value;

            // 代価表を条件値コミット済みの状態にして初期化
            reselectPriceTableStack.ConditionManager.CommitCondition();

            // Fixing here releases any previously fixed table and subscribes to this one's
            // `HasError`. From this point the reset button follows its errors.
            this.SetSelectionFixedPriceTable(reselectPriceTableStack);

            // The PDF view is built only when a source stack was passed and its `PDFSource` is a
            // price-table PDF. It wraps the original `sourceStack`, not the copy; stack types
            // other than the three listed give null.
            if ((sourceStack?.Stack as IPriceTableStack)?.PDFSource is PriceTablePDFSourceEntity)
            {
                this.RpPDFStackViewModel.Value = reselectPriceTableStack.StackType.Value switch
                {
                    StackType.Yardstick => new YardstickStackNodeViewModel(sourceStack, false),
                    StackType.MachineOperation => new MachineOperationStackNodeViewModel(sourceStack, false),
                    StackType.ConstructionPackage => new ConstructionPackageStackNodeViewModel(sourceStack, false),
                    _ => null
                };
            }

            // 条件が一つでもあるかどうか
            if (reselectPriceTableStack.ConditionManager.HasAnyConditions)
            {
                // The condition screen is pushed first so that the condition values can be edited
                // before pricing.
                var screenSource = reselectPriceTableStack.ConditionManager.GetScreenSourceNode();
                this.PriceTableSelectionManager.ScreenLayerManager.GoToNext(screenSource);
            }
            else
            {
                // 代価算出画面へ移動
                var details = this.PriceTableSelectionManager.GetPriceTableDetail(reselectPriceTableStack.StackId) as IPriceTableSelectionScreenSource ?? throw new Exception();
                // With no conditions, the detail screen is built from the manager's detail lookup
                // for the new stack ID. A detail that is not a screen source throws.
                var screenSource = new PriceTableDetailNodeScreenSourceEntity(reselectPriceTableStack.StackId, details);
                this.PriceTableSelectionManager.ScreenLayerManager.GoToNext(screenSource);
            }
        }

        #endregion

        #region デバックデータ

        private void SetDesignDummyData()
        {
        }

        #endregion

        #region 代価確定ページ遷移用

        /// <summary>
        /// Opens a table for configuration. A non-null item is used directly. With null, it uses
        /// the first visible item, but only when the selection is non-empty and a year and standard
        /// category are chosen; otherwise it returns. For example, null with selection [A, B] opens
        /// A only.
        /// </summary>
        public void GoToPriceTable(PriceTableListItemViewModel value)
        {
            PriceTableDetailNodeEntity rootPriceTable;
            if (value != null)
            {
                rootPriceTable = this.CreatePriceTable(this.RpSelectedPriceTableStandardYear.Value, value);
            }
            else
            {
                if (this.RpViewListSelectedPriceTables.Value is null || !this.RpViewListSelectedPriceTables.Value.Any() || this.RpSelectedPriceTableStandardYear.Value is null || this.RpSelectedPriceTableStandardCategory.Value is null)
                {
                    return;
                }

                // Only the first item is opened, even when several are selected.
                rootPriceTable = this.CreatePriceTable(this.RpSelectedPriceTableStandardYear.Value, this.RpViewListSelectedPriceTables.Value.First());
            }

            this.RpIsResultCountVisible.Value = false;
            var priceTable = rootPriceTable.Stack as PriceTablePriceTableSelectionEntity;
            // Fixing the new table replaces any earlier one, so the button state follows this
            // table from here on.
            this.SetSelectionFixedPriceTable(priceTable);

            // 条件があるかどうか
            if (priceTable.ConditionManager.HasAnyConditions)
            {
                // 条件種別画面へ移動
                var screenSource = priceTable.ConditionManager.GetScreenSourceNode();
                this.PriceTableSelectionManager.ScreenLayerManager.GoToNext(screenSource);
            }
            else
            {
                // 代価算出画面へ移動
                var screenSource = priceTable.GetScreenSourceNode();
                this.PriceTableSelectionManager.ScreenLayerManager.GoToNext(screenSource);
            }
        }

        /// <summary>
        /// The Enter key with at least one selected row runs temporary registration. `Count()`
        /// enumerates the whole sequence.
        /// </summary>
        public void DataGridEnterDownActionImpl(IEnumerable<PriceTableListItemViewModel> selectedPriceTables)
        {
            if (selectedPriceTables.Count() == 0)
            {
                return;
            }
            this.OnTemporaryRegistrationButton();
        }

        /// <summary>
        /// Null input gives null. Element types inside the inclusive range
        /// `Yardstick`..`OriginalConstructionPackage` are built by the manager; others throw. The
        /// range depends on the numeric order of `PriceTableElementType` members, so a member
        /// declared between those bounds falls inside it.
        /// </summary>
        private PriceTableDetailNodeEntity CreatePriceTable(YearMonthRevisionListItemViewModel yearsList, PriceTableListItemViewModel priceTableListItemViewModel)
        {
            return priceTableListItemViewModel is null
                        ? null
                        : priceTableListItemViewModel.ElementType switch
                        {
                            >= PriceTableElementType.Yardstick and <= PriceTableElementType.OriginalConstructionPackage => this.PriceTableSelectionManager.CreateNewPriceTable(new PriceTableStandardEntity(yearsList), priceTableListItemViewModel.ToStandardCategoryEntity(), priceTableListItemViewModel.ToPriceTableListValueEntity(), true),
                            _ => throw new Exception()
                        };
        }

        /// <summary>
        /// Same type range as `CreatePriceTable`, but through the manager's no-learning builder. It
        /// returns null when the visible selection is empty, whatever the argument is.
        /// </summary>
        private PriceTableDetailNodeEntity CreatePriceTableWithoutApplingLearning(YearMonthRevisionListItemViewModel yearsList, PriceTableListItemViewModel priceTableListItemViewModel)
        {
            if (this.RpViewListSelectedPriceTables.Value is null || !this.RpViewListSelectedPriceTables.Value.Any())
            {
                return null;
            }

            return priceTableListItemViewModel.ElementType switch
            {
                >= PriceTableElementType.Yardstick and <= PriceTableElementType.OriginalConstructionPackage => this.PriceTableSelectionManager.CreateNewPriceTableWithoutApplingLearning(new PriceTableStandardEntity(yearsList), priceTableListItemViewModel.ToStandardCategoryEntity(), priceTableListItemViewModel.ToPriceTableListValueEntity(), true),
                _ => throw new Exception()
            };
        }

        /// <summary>
        /// Delegates entirely to the manager's `Clear`; this class's own fixed table and flags are
        /// not touched.
        /// </summary>
        public void ClearPriceTable()
        {
            this.PriceTableSelectionManager.Clear();
        }

        #endregion

        #region Notifyer

        /// <summary>
        /// Recalculates only by the edited aggregate's key, with approval passed as true.
        /// </summary>
        private void BasicUnitPriceAggregate_Edited(object sender, BasicUnitPriceAggregateEditEventArgs e)
        {
            this.PriceTableSelectionManager.CalculateAllByEditedBasicUnitPriceAggregates(e.Key, /*isApproved*/true);
        }

        private void BasicUnitPriceAggregate_AllRemoved(object sender, EventArgs e)
        {
            // 基礎単価一覧全削除の場合は基礎単価一覧全更新
            this.PriceTableSelectionManager.CalculateAllByRefreshBasicUnitPriceAggregates(/*isApproved*/true);
        }

        /// <summary>
        /// Detaches the stack-ID handlers while undo/redo swaps references;
        /// `UndoRedo_RefreshRaised` re-attaches them.
        /// </summary>
        private void UndoRedo_RemoveReferenceRaised(object sender, EventArgs e)
        {
            CoreContext.Construction.RpDisplayStackId.PropertyChanged -= this.RpCoreContextDisplayStackId_PropertyChanged;
            CoreContext.Construction.RpSelectedStackId.PropertyChanged -= this.RpCoreContextSelectedStackId_PropertyChanged;
        }

        /// <summary>
        /// Points the manager at the current `CoreContext.StackManager`, then recalculates: a full
        /// aggregate refresh for aggregate-caused entries, otherwise
        /// `CalculateAllByRefresh(false)`. Re-adding the handlers assumes `RemoveReferenceRaised`
        /// ran first; otherwise each handler would be attached twice.
        /// </summary>
        private void UndoRedo_RefreshRaised(object sender, AddUndoStackEventArgs e)
        {
            this.PriceTableSelectionManager.ExchangeConstructionReference(CoreContext.StackManager);

            if (e.Reason == AddUndoStackReasonType.BasicUnitPriceAggregate)
            {
                // 基礎単価一覧全更新
                this.PriceTableSelectionManager.CalculateAllByRefreshBasicUnitPriceAggregates(/*isApproved*/true);
            }
            else
            {
                // 元に戻すだと計算が未計算になるので
                this.PriceTableSelectionManager.CalculateAllByRefresh(false);
            }

            CoreContext.Construction.RpDisplayStackId.PropertyChanged += this.RpCoreContextDisplayStackId_PropertyChanged;
            CoreContext.Construction.RpSelectedStackId.PropertyChanged += this.RpCoreContextSelectedStackId_PropertyChanged;

            // Called directly with placeholder arguments the handlers ignore, so `RpDisplayStack`
            // and `RpSelectedStack` match the restored IDs without waiting for a change.
            this.RpCoreContextDisplayStackId_PropertyChanged(new object(), new System.ComponentModel.PropertyChangedEventArgs($@"{nameof(UndoRedo_RefreshRaised)}"));
            this.RpCoreContextSelectedStackId_PropertyChanged(new object(), new System.ComponentModel.PropertyChangedEventArgs($@"{nameof(UndoRedo_RefreshRaised)}"));
        }

        #endregion

        #region SearchData, Paging
        /// <summary>
        /// First result number of the current page, copied from the paging snapshot by
        /// `SetPageInformation`.
        /// </summary>
        public ReactiveProperty<int> RpPriceTableCountFrom { get; }

        public ReactiveProperty<int> RpPriceTableCountTo { get; }

        public ReactiveProperty<int> RpCurrentPageIndex { get; }

        public ReactiveProperty<bool> RpHasPreviousList { get; }

        public ReactiveProperty<bool> RpHasNextList { get; }

        public ReactiveCommand RcPreviousList { get; }

        public ReactiveCommand RcNextList { get; }

        /// <summary>
        /// Copies every field of the paging snapshot as given, including the busy flag from
        /// `IsLoading`. Nothing is derived here, so range, page index and next/previous flags must
        /// already agree with `PriceTableCount`.
        /// </summary>
        public void SetPageInformation(PriceTablePagingInformation info)
        {
            // messageより上部に出るローディング
            this.RpIsBusy.Value = info.IsLoading;
            this.RpPriceTableCount.Value = info.PriceTableCount;
            this.RpCurrentPageIndex.Value = info.CurrentPageIndex;
            this.RpPriceTableCountFrom.Value = info.CountFrom;
            this.RpPriceTableCountTo.Value = info.CountTo;
            this.RpHasPreviousList.Value = info.HasPreviousPage;
            this.RpHasNextList.Value = info.HasNextPage;
        }

        #endregion

        #region Registration
        /// <summary>
        /// 代価選択担当の代価確定インスタンスを設定する
        /// </summary>
        /// <param name="priceTable"></param>
        private void SetSelectionFixedPriceTable(PriceTablePriceTableSelectionEntity priceTable)
        {
            // The old table's handler is released first, so at most one table ever has this
            // handler attached. Passing null just clears the fixed table.
            if (this.RpSelectionFixedPriceTable.Value is not null)
            {
                this.RemoveSelectionFixedPriceTable();
            }

            if (priceTable is null)
            {
                return;
            }

            this.RpSelectionFixedPriceTable.Value = priceTable;
            this.RpSelectionFixedPriceTable.Value.HasError.PropertyChanged += this.PriceTableRootHasError_PropertyChanged;
        }

        /// <summary>
        /// 代価選択担当の代価確定インスタンスを解除する
        /// </summary>
        public void RemoveSelectionFixedPriceTable()
        {
            // Calling this with nothing fixed does nothing, so it can run repeatedly, as `Dispose`
            // and the selection handler do.
            if (this.RpSelectionFixedPriceTable.Value != null)
            {
                this.RpSelectionFixedPriceTable.Value.HasError.PropertyChanged -= this.PriceTableRootHasError_PropertyChanged;
                this.RpSelectionFixedPriceTable.Value = null;
            }
        }

        /// <summary>
        /// Errors on the fixed table re-evaluate both button modes.
        /// </summary>
        private void PriceTableRootHasError_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.ControlRegistrationButtonEnables();
        }

        /// <summary>
        /// Errors on the manager's temporary registrations re-evaluate both button modes as well.
        /// </summary>
        private void PriceTableTemporaryHasError_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.ControlRegistrationButtonEnables();
        }

        /// <summary>
        /// Checks run in this order: report tab, then overwrite target validity, then a
        /// construction package shown. An empty string means registration is allowed. For example,
        /// overwrite mode with displayed and selected IDs both 5 returns the row-selection message.
        /// </summary>
        private string GetCanNotRegisterMessage(bool isReportTab, StackEditMode stackEditMode, IEnumerable<PriceTableListItemViewModel> selectedItems, IBaseStack displayStack, IBaseStack selectedStack)
        {
            if (isReportTab)
            {
                return CanNotRegisterToReportTab;
            }

            // 上書き
            if (stackEditMode == StackEditMode.Overwrite)
            {
                if (selectedStack is null || displayStack?.StackId.Value == selectedStack.StackId.Value || selectedStack.StackType.Value == StackType.Root)
                {
                    return CanNotRegisterToStackEditMode;
                }
            }

            // 施工パッケージ編集中
            if (displayStack?.StackType.Value is StackType.ConstructionPackage or StackType.SpecialConstructionPackage or StackType.OriginalConstructionPackage)
            {
                return CanNotRegisterToConstructionPackage;
            }

            return string.Empty;
        }

        // 仮登録追加→完了ボタン
        public void ControlRegistrationButtonEnables()
        {
            // Normal mode covers three cases: a fixed table (error-driven), a non-empty selection
            // without one (only temporary enabled), or nothing (both off). Reset mode only sets
            // the reset button. For example, no fixed table and two selected rows gives temporary
            // true and registration false.
            if (!this.RpIsDaikaJyoukenSaisettei.Value)
            {
                if (this.RpSelectionFixedPriceTable.Value is not null)
                {
                    // For example, `HasError` false and `TemporaryHasError` false give temporary
                    // false and registration true.
                    this.RpIsEnabledTemporaryRegistrationButton.Value = this.RpSelectionFixedPriceTable.Value.HasError.Value || this.PriceTableSelectionManager.TemporaryHasError.Value;
                    this.RpIsEnabledRegistrationButton.Value = !this.RpIsEnabledTemporaryRegistrationButton.Value;
                }
                else if (this.RpViewListSelectedPriceTables.Value != null && this.RpViewListSelectedPriceTables.Value.Any())
                {
                    this.RpIsEnabledTemporaryRegistrationButton.Value = true;
                    this.RpIsEnabledRegistrationButton.Value = false;
                }
                else
                {
                    this.RpIsEnabledTemporaryRegistrationButton.Value = false;
                    this.RpIsEnabledRegistrationButton.Value = false;
                }
            }
            else
            {
                if (this.RpSelectionFixedPriceTable.Value is not null)
                {
                    // Both error flags must be false for the reset button to be enabled.
                    this.RpIsDaikaJyoukenSaisetteiButton.Value = !this.RpSelectionFixedPriceTable.Value.HasError.Value && !this.PriceTableSelectionManager.TemporaryHasError.Value;
                }
                else
                {
                    this.RpIsDaikaJyoukenSaisetteiButton.Value = false;
                }
            }
        }

        /// <summary>
        /// If the screen layers hold a table's stack ID, that single table is registered; otherwise
        /// every visible selected row is registered in recent-use order. Each path runs in one
        /// transaction, recorded as `ReplaceStack` in overwrite mode and `AddStack` otherwise. A
        /// null or empty result breaks the transaction, so no undo entry is added.
        /// </summary>
        public void OnTemporaryRegistrationButton()
        {
            if (this.PriceTableSelectionManager.ScreenLayerManager.GetLastPriceTableStackId() is not null)
            {
                // 変化前状態取得
                var transactionId = UndoRedo.StartTransactionMode();
                // The before-IDs are cloned before registration can change them; the after-IDs are
                // read when the transaction exits, so the undo view gets both.
                var prevDisplayStackId = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
                var prevSelectedStackId = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;

                // 複製？単品？
                var stack = this.PriceTableSelectionManager.TemporarySingleRegistToDocument(App.PrivizoMainWindowViewModel.RpStackEditMode.Value, true);
                if (stack is not null)
                {
                    // UndoRedoスタックに変化フラグ追加
                    if (App.PrivizoMainWindowViewModel.RpStackEditMode.Value == StackEditMode.Overwrite)
                    {
                        // 登録終了(上書き)
                        UndoRedo.ExitTransactionMode(transactionId, AddUndoStackReasonType.ReplaceStack, new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, prevDisplayStackId, prevSelectedStackId, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
                    }
                    else
                    {
                        // 登録終了(新規)
                        UndoRedo.ExitTransactionMode(transactionId, AddUndoStackReasonType.AddStack, new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, prevDisplayStackId, prevSelectedStackId, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
                    }

                    var stackNode = CoreContext.Construction.StackNodes.GetStack(stack.StackId);
                    // The registered stack's node is looked up by its new ID and recorded as
                    // recently used.
                    App.PrivizoMainWindowViewModel.PriceTableRecentStackOrderer.AddRecent(stackNode);
                }
                else
                {
                    UndoRedo.BreakTransactionMode();
                }
            }
            else
            {
                // A header is kept when some visible item matches it on code, node, year, month,
                // revision, orderer category and standard category. Kept headers are reordered by
                // the recent orderer and wrapped as list items for the selected year.
                var orderedPriceTables = this.PriceTableRecentStackOrderer.GetOrderedItems(this.ViewNotOrderedPriceTables.Where(x => this.RpViewListSelectedPriceTables.Value.Any(y => y.PriceTableCode == x.PriceTableCode && y.Node == x.Node && y.PriceTableYear == x.Year && y.PriceTableMonth == x.Month && y.PriceTableRevision == x.Revision && y.PriceTableOrdererCategoryCode == x.OrdererCategoryCode && y.PriceTableStandardCategoryCode == x.StandardCategoryCode)), false).Select(x => new PriceTableListItemViewModel(x, this.RpSelectedPriceTableStandardYear.Value));

                // 変化前状態取得
                var transactionId = UndoRedo.StartTransactionMode();
                var prevDisplayStackId = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
                var prevSelectedStackId = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;

                // 複製？複数？
                var stackCollection = this.PriceTableSelectionManager.TemporaryMultiRegistToDocument(this.RpSelectedPriceTableStandardYear.Value, orderedPriceTables.ToArray(), App.PrivizoMainWindowViewModel.RpStackEditMode.Value, true);
                if (stackCollection is not null && stackCollection.Any())
                {
                    // UndoRedoスタックに変化フラグ追加
                    if (App.PrivizoMainWindowViewModel.RpStackEditMode.Value == StackEditMode.Overwrite)
                    {
                        // 登録終了(上書き)
                        UndoRedo.ExitTransactionMode(transactionId, AddUndoStackReasonType.ReplaceStack, new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, prevDisplayStackId, prevSelectedStackId, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
                    }
                    else
                    {
                        // 登録終了(新規)
                        UndoRedo.ExitTransactionMode(transactionId, AddUndoStackReasonType.AddStack, new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, prevDisplayStackId, prevSelectedStackId, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
                    }

                    // The recent list is updated only when exactly one stack was registered; a
                    // multi-table registration leaves it unchanged.
                    if (stackCollection.Count() == 1)
                    {
                        App.PrivizoMainWindowViewModel.PriceTableRecentStackOrderer.AddRecent(stackCollection.First());
                    }
                }
                else
                {
                    UndoRedo.BreakTransactionMode();
                }
            }

            // `ReturnHome` runs only when more than the home layer is open. The focus flag is
            // false only while it runs; an exception from `ReturnHome` would leave it false.
            if (this.PriceTableSelectionManager.ScreenLayerManager.ScreenLayers.Count() > 1)
            {
                this.PriceTableSelectionManager.ScreenLayerManager.IsFocusWhenCollectionChangeRaise = false;
                this.PriceTableSelectionManager.ScreenLayerManager.ReturnHome();
                this.PriceTableSelectionManager.ScreenLayerManager.IsFocusWhenCollectionChangeRaise = true;
            }
        }

        /// <summary>
        /// Learnings are saved before the transaction starts, so they are outside it. Registration
        /// overwrites when the edit mode is `Overwrite`. Unlike temporary registration,
        /// `ReturnHome` always runs here, whatever the layer count.
        /// </summary>
        private void OnRegistrationButton()
        {
            // 学習値保存
            this.PriceTableSelectionManager.SaveLearnings();

            // 変化前状態取得
            var transactionId = UndoRedo.StartTransactionMode();
            var prevDisplayStackId = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
            var prevSelectedStackId = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;

            // 登録実行
            var stack = this.PriceTableSelectionManager.RegistToDocument(App.PrivizoMainWindowViewModel.RpStackEditMode.Value == StackEditMode.Overwrite);
            if (stack is not null)
            {
                // UndoRedoスタックに変化フラグ追加
                if (App.PrivizoMainWindowViewModel.RpStackEditMode.Value == StackEditMode.Overwrite)
                {
                    // 登録終了(上書き)
                    UndoRedo.ExitTransactionMode(transactionId, AddUndoStackReasonType.ReplaceStack, new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, prevDisplayStackId, prevSelectedStackId, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
                }
                else
                {
                    // 登録終了(新規)
                    UndoRedo.ExitTransactionMode(transactionId, AddUndoStackReasonType.AddStack, new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, prevDisplayStackId, prevSelectedStackId, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
                }

                // Only a successful registration is recorded as recently used.
                App.PrivizoMainWindowViewModel.PriceTableRecentStackOrderer.AddRecent(stack);
            }
            else
            {
                UndoRedo.BreakTransactionMode();
            }

            // リセット場合描画
            this.PriceTableSelectionManager.ScreenLayerManager.IsFocusWhenCollectionChangeRaise = false;
            this.PriceTableSelectionManager.ScreenLayerManager.ReturnHome();
            this.PriceTableSelectionManager.ScreenLayerManager.IsFocusWhenCollectionChangeRaise = true;
        }

        // 代価条件再設定用
        private void OnDaikaJyoukenSaisetteiButton()
        {
            // `isSelected` is captured before replacement, because replacement may change the
            // selected and display IDs this compares.
            var construction = CoreContext.Construction;
            var isSelected = construction.RpSelectedStackId.Value.Value == construction.RpDisplayStackId.Value.Value;

            this.PriceTableSelectionManager.SaveLearnings();

            // 変化前状態取得
            var transactionId = UndoRedo.StartTransactionMode();
            var prevDisplayStackId = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
            var prevSelectedStackId = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;

            // Returns the replaced stack's ID or null. When the selected and display IDs were
            // equal, navigation happens before the transaction exits, so the recorded after-IDs
            // include it. Both branches record `ReplaceStack`.
            var registStackId = this.PriceTableSelectionManager.ReplaceSaisetteiDocument();
            if (registStackId is not null)
            {
                if (isSelected)
                {
                    // 代価確定一覧へ行かずに帳票へ遷移
                    DocumentManager.NavigateToStackView(registStackId, null);

                    // UndoRedoスタックに変化フラグ追加
                    UndoRedo.ExitTransactionMode(transactionId, AddUndoStackReasonType.ReplaceStack, new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, prevDisplayStackId, prevSelectedStackId, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
                }
                else
                {
                    // 登録終了
                    UndoRedo.ExitTransactionMode(transactionId, AddUndoStackReasonType.ReplaceStack, new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, prevDisplayStackId, prevSelectedStackId, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
                }
            }
            else
            {
                // No replacement means no undo entry; the window is still closed below, with a
                // null ID.
                UndoRedo.BreakTransactionMode();
            }

            // ウィンドウを閉じる
            this.WindowClose(registStackId);
        }

        #endregion
        #endregion
    }
}
