/*
 * Holds the bindable state of the unit-price-kind registration screen and builds its commands.
 * Each section (basic unit prices, machine losses, price table standards, expense kinds, stack
 * areas, corrections, site-closing corrections, expense aggregates, reports) has ReactiveProperty
 * lists and matching properties for the selected entry. The constructor derives each add or remove
 * command's enabled state from those selections. It also attaches PropertyChanged handlers to ten
 * of the selection properties and ends by loading the district list. Every list property except
 * UnitPriceDistricts starts with an empty collection, and every selection starts as null.
 */
namespace Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.ViewModels
{
    using Controls;
    using Common.ViewModels.Bases;
    using Common.ViewModels.Controls;
    using Prism.Regions;
    using Reactive.Bindings;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;

    /// <summary>
    /// 単価区分登録画面のViewModel
    /// </summary>
    internal partial class RegistrationUnitPriceKindViewModel : BaseViewModel
    {
        #region プロパティ

        #region 単価地区

        /// <summary>
        /// 単価地区プロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<KeyValueListViewModel>> UnitPriceDistricts { get; private set; } = new ReactiveProperty<ObservableCollection<KeyValueListViewModel>>();

        /// <summary>
        /// 選択中の単価地区プロパティ;
        /// </summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedUnitPriceDistrict { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>
        /// 年データプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<YearsListViewModel>> UnitPriceYears { get; private set; } = new ReactiveProperty<ObservableCollection<YearsListViewModel>>(new ObservableCollection<YearsListViewModel>());

        /// <summary>
        /// 選択中の年データプロパティ
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedUnitPriceYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        #endregion

        #region 基本単価

        /// <summary>
        /// 登録済み基本単価プロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<UnitPriceKindToBasicUnitPriceListItemViewModel>> RegisteredBasicUnitPrices { get; private set; } = new ReactiveProperty<ObservableCollection<UnitPriceKindToBasicUnitPriceListItemViewModel>>(new ObservableCollection<UnitPriceKindToBasicUnitPriceListItemViewModel>());

        /// <summary>
        /// 選択中の登録済み基本単価プロパティ
        /// </summary>
        public ReactiveProperty<UnitPriceKindToBasicUnitPriceListItemViewModel> SelectedRegisteredBasicUnitPrice { get; private set; } = new ReactiveProperty<UnitPriceKindToBasicUnitPriceListItemViewModel>();

        /// <summary>
        /// 年データプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<YearsListViewModel>> BasicUnitPriceYears { get; private set; } = new ReactiveProperty<ObservableCollection<YearsListViewModel>>(new ObservableCollection<YearsListViewModel>());

        /// <summary>
        /// 選択中の年データプロパティ
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedBasicUnitPriceYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// 基本単価カテゴリプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<KeyValueListViewModel>> BasicUnitPriceCategories { get; private set; } = new ReactiveProperty<ObservableCollection<KeyValueListViewModel>>(new ObservableCollection<KeyValueListViewModel>());

        /// <summary>
        /// 選択中の基本単価カテゴリプロパティ
        /// </summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedBasicUnitPriceCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        #endregion

        #region 機械損料

        /// <summary>
        /// 登録済み機械損料プロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<UnitPriceKindToMachineLossListItemViewModel>> RegisteredMachineLosses { get; private set; } = new ReactiveProperty<ObservableCollection<UnitPriceKindToMachineLossListItemViewModel>>(new ObservableCollection<UnitPriceKindToMachineLossListItemViewModel>());
        
        /// <summary>
        /// 選択中の登録済み機械損料プロパティ
        /// </summary>
        public ReactiveProperty<UnitPriceKindToMachineLossListItemViewModel> SelectedRegisteredMachineLoss { get; private set; } = new ReactiveProperty<UnitPriceKindToMachineLossListItemViewModel>();

        /// <summary>
        /// 年データプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<YearsListViewModel>> MachineLossYears { get; private set; } = new ReactiveProperty<ObservableCollection<YearsListViewModel>>(new ObservableCollection<YearsListViewModel>());

        /// <summary>
        /// 選択中の年データプロパティ
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedMachineLossYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// 機械損料カテゴリプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<KeyValueListViewModel>> MachineLossCategories { get; private set; } = new ReactiveProperty<ObservableCollection<KeyValueListViewModel>>(new ObservableCollection<KeyValueListViewModel>());

        /// <summary>
        /// 選択中の機械損料カテゴリプロパティ
        /// </summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedMachineLossCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        #endregion

        #region 予定価格調書

        /// <summary>
        /// 年データプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<YearsListViewModel>> PriceTableStandards { get; private set; } = new ReactiveProperty<ObservableCollection<YearsListViewModel>>(new ObservableCollection<YearsListViewModel>());

        /// <summary>
        /// 選択中の年データプロパティ
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedPriceTableStandard { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// 予定価格調書様式リストプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<UnitPriceKindToPriceTableListItemViewModel>> AllRegisteredPriceTableStandards { get; private set; } = new ReactiveProperty<ObservableCollection<UnitPriceKindToPriceTableListItemViewModel>>(new ObservableCollection<UnitPriceKindToPriceTableListItemViewModel>());

        /// <summary>
        /// 登録済み予定価格調書様式プロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<UnitPriceKindToPriceTableListItemViewModel>> RegisteredPriceTableStandards { get; private set; } = new ReactiveProperty<ObservableCollection<UnitPriceKindToPriceTableListItemViewModel>>(new ObservableCollection<UnitPriceKindToPriceTableListItemViewModel>());

        /// <summary>
        /// 選択中の予定価格調書様式プロパティ
        /// </summary>
        public ReactiveProperty<UnitPriceKindToPriceTableListItemViewModel> SelectedRegisteredPriceTableStandard { get; private set; } = new ReactiveProperty<UnitPriceKindToPriceTableListItemViewModel>();

        /// <summary>
        /// 年データプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<YearsListViewModel>> PriceTableYears { get; private set; } = new ReactiveProperty<ObservableCollection<YearsListViewModel>>(new ObservableCollection<YearsListViewModel>());

        /// <summary>
        /// 選択中の年データプロパティ
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedPriceTableYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// 発注者カテゴリプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<KeyValueListViewModel>> PriceTableOrdererCategories { get; private set; } = new ReactiveProperty<ObservableCollection<KeyValueListViewModel>>(new ObservableCollection<KeyValueListViewModel>());

        /// <summary>
        /// 選択中の発注者カテゴリプロパティ
        /// </summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedPriceTableOrdererCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        #endregion

        #region 共通仮設費

        /// <summary>
        /// 登録済み共通仮設費プロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<UnitPriceKindToExpenseKindListItemViewModel>> RegisteredExpenseKinds { get; private set; } = new ReactiveProperty<ObservableCollection<UnitPriceKindToExpenseKindListItemViewModel>>(new ObservableCollection<UnitPriceKindToExpenseKindListItemViewModel>());

        /// <summary>
        /// 選択中の登録済み共通仮設費プロパティ
        /// </summary>
        public ReactiveProperty<UnitPriceKindToExpenseKindListItemViewModel> SelectedRegisteredExpenseKind { get; private set; } = new ReactiveProperty<UnitPriceKindToExpenseKindListItemViewModel>();

        /// <summary>
        /// 年データプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<YearsListViewModel>> ExpenseKindYears { get; private set; } = new ReactiveProperty<ObservableCollection<YearsListViewModel>>(new ObservableCollection<YearsListViewModel>());

        /// <summary>
        /// 選択中の年データプロパティ
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedExpenseKindYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// 諸経費カテゴリプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<KeyValueListViewModel>> ExpenseKindCategories { get; private set; } = new ReactiveProperty<ObservableCollection<KeyValueListViewModel>>(new ObservableCollection<KeyValueListViewModel>());

        /// <summary>
        /// 選択中の諸経費カテゴリプロパティ
        /// </summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedExpenseKindCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        #endregion

        #region ストック原単位

        /// <summary>
        /// 登録済みストック原単位プロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<UnitPriceKindToStackAreaListItemViewModel>> RegisteredStackAreas { get; private set; } = new ReactiveProperty<ObservableCollection<UnitPriceKindToStackAreaListItemViewModel>>(new ObservableCollection<UnitPriceKindToStackAreaListItemViewModel>());

        /// <summary>
        /// 選択中の登録済みストック原単位プロパティ
        /// </summary>
        public ReactiveProperty<UnitPriceKindToStackAreaListItemViewModel> SelectedRegisteredStackArea { get; private set; } = new ReactiveProperty<UnitPriceKindToStackAreaListItemViewModel>();

        /// <summary>
        /// 年データプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<YearsListViewModel>> StackAreaYears { get; private set; } = new ReactiveProperty<ObservableCollection<YearsListViewModel>>(new ObservableCollection<YearsListViewModel>());

        /// <summary>
        /// 選択中の年データプロパティ
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedStackAreaYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// 発注者カテゴリプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<KeyValueListViewModel>> StackAreaOrdererCategories { get; private set; } = new ReactiveProperty<ObservableCollection<KeyValueListViewModel>>(new ObservableCollection<KeyValueListViewModel>());

        /// <summary>
        /// 選択中の発注者カテゴリプロパティ
        /// </summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedStackAreaOrdererCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        #endregion

        #region 施工補正

        /// <summary>
        /// 登録済み施工補正年データプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<YearsListViewModel>> RegisteredCorrections { get; private set; } = new ReactiveProperty<ObservableCollection<YearsListViewModel>>(new ObservableCollection<YearsListViewModel>());

        /// <summary>
        /// 登録済み施工補正選択年データプロパティ
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedRegisteredCorrection { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// 施工補正年データプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<YearsListViewModel>> Corrections { get; private set; } = new ReactiveProperty<ObservableCollection<YearsListViewModel>>(new ObservableCollection<YearsListViewModel>());

        /// <summary>
        /// 施工補正選択年データプロパティ
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedCorrection { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        #endregion

        #region 工事区域外

        /// <summary>
        /// 工事区域外プロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<UnitPriceKindToSiteClosingCorrectionListItemViewModel>> RegisteredSiteClosingCorrections { get; }
            = new ReactiveProperty<ObservableCollection<UnitPriceKindToSiteClosingCorrectionListItemViewModel>>(new ObservableCollection<UnitPriceKindToSiteClosingCorrectionListItemViewModel>());

        /// <summary>
        /// 選択中の工事区域外プロパティ
        /// </summary>
        public ReactiveProperty<UnitPriceKindToSiteClosingCorrectionListItemViewModel> SelectedRegisteredSiteClosingCorrection { get; }
            = new ReactiveProperty<UnitPriceKindToSiteClosingCorrectionListItemViewModel>();

        /// <summary>
        /// 年データプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<YearsListViewModel>> SiteClosingCorrectionYears { get; }
            = new ReactiveProperty<ObservableCollection<YearsListViewModel>>(new ObservableCollection<YearsListViewModel>());

        /// <summary>
        /// 選択中の年データプロパティ
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedSiteClosingCorrectionYears { get; }
            = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// 工事区域外カテゴリプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<KeyValueListViewModel>> SiteClosingCorrectionOrdererCategories { get; }
            = new ReactiveProperty<ObservableCollection<KeyValueListViewModel>>(new ObservableCollection<KeyValueListViewModel>());

        /// <summary>
        /// 選択中の工事区域外カテゴリプロパティ
        /// </summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedSiteClosingCorrectionOrdererCategory { get; }
            = new ReactiveProperty<KeyValueListViewModel>();

        #endregion

        #region 諸経費集計単位

        /// <summary>
        /// 登録済み諸経費集計単位プロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<YearsListViewModel>> RegisteredExpenseKindAggregates { get; private set; } = new ReactiveProperty<ObservableCollection<YearsListViewModel>>(new ObservableCollection<YearsListViewModel>());

        /// <summary>
        /// 選択中の登録済み諸経費集計単位プロパティ
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedRegisteredExpenseKindAggregate { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// 諸経費集計単位年データプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<YearsListViewModel>> ExpenseKindAggregates { get; private set; } = new ReactiveProperty<ObservableCollection<YearsListViewModel>>(new ObservableCollection<YearsListViewModel>());

        /// <summary>
        /// 諸経費集計単位選択年データプロパティ
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedExpenseKindAggregate { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        #endregion

        #region 報告書

        /// <summary>
        /// 登録済み報告書プロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<UnitPriceKindToReportListItemViewModel>> RegisteredReports { get; private set; } = new ReactiveProperty<ObservableCollection<UnitPriceKindToReportListItemViewModel>>(new ObservableCollection<UnitPriceKindToReportListItemViewModel>());

        /// <summary>
        /// 選択中の登録済み報告書プロパティ
        /// </summary>
        public ReactiveProperty<UnitPriceKindToReportListItemViewModel> SelectedRegisteredReport { get; private set; } = new ReactiveProperty<UnitPriceKindToReportListItemViewModel>();

        /// <summary>
        /// 年データプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<YearsListViewModel>> ReportYears { get; private set; } = new ReactiveProperty<ObservableCollection<YearsListViewModel>>(new ObservableCollection<YearsListViewModel>());

        /// <summary>
        /// 選択中の年データプロパティ
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedReportYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// 報告書カテゴリプロパティ
        /// </summary>
        public ReactiveProperty<ObservableCollection<KeyValueListViewModel>> ReportCategories { get; private set; } = new ReactiveProperty<ObservableCollection<KeyValueListViewModel>>(new ObservableCollection<KeyValueListViewModel>());

        /// <summary>
        /// 選択中の報告書カテゴリプロパティ
        /// </summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedReportCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        #endregion

        #region 右クリックメニュー

        /// <summary>
        /// コンテキストメニュー（コピー）の「有効状態」を保持するプロパティ
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnabledContextMenuCopy { get; private set; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// コンテキストメニュー（貼り付け）の「有効状態」を保持するプロパティ
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnabledContextMenuPaste { get; private set; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// コピーするデータのテキストを保持するプロパティ
        /// </summary>
        public ReactivePropertySlim<string> RpCopyDataText { get; private set; } = new ReactivePropertySlim<string>(string.Empty);

        #endregion

        /// <summary>
        /// タブインデックスプロパティ
        /// </summary>
        public ReactivePropertySlim<int> RpTabIndex { get; } = new ReactivePropertySlim<int>(0);

        #endregion
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="regionManager">リージョンマネージャ</param>
        public RegistrationUnitPriceKindViewModel(IRegionManager regionManager)
            : base(regionManager)
        {
            // Return has no CanExecute source, so a button bound to it is always enabled. Each
            // execution simply calls Return.
            this.ReturnCommand = new ReactiveCommand();
            // The command parameter is discarded because Return takes no argument.
            this.ReturnCommand.Subscribe(_ => this.Return());

            // Entry is also unconditional: the command itself checks nothing before Entry runs.
            this.EntryCommand = new ReactiveCommand();
            // Calls Entry and drops the command parameter.
            this.EntryCommand.Subscribe(_ => this.Entry());

            // Enabled only while both a basic-unit-price year and a category are selected. Each
            // selection becomes a non-null flag, and CombineLatest ANDs the latest pair. The true
            // passed to ToReactiveCommand only covers the time before the first emission.
            // ReactiveProperty replays its current value on subscribe, so with both selections
            // still null the command turns false at once. Example: year chosen and category null
            // gives true && false = false.
            this.AddBasicUnitPriceCommand = this.SelectedBasicUnitPriceYears
                .Select(x => x != null)
                .CombineLatest(this.SelectedBasicUnitPriceCategory.Select(x => x != null), (a, b) => a && b)
                .ToReactiveCommand(true);
            // A bound button calls AddBasicUnitPrice only while the gate above is true.
            this.AddBasicUnitPriceCommand.Subscribe(_ => this.AddBasicUnitPrice());

            // Removing needs only a selected row in the registered basic-unit-price list. Setting
            // the selection back to null disables the command again.
            this.RemoveBasicUnitPriceCommand = this.SelectedRegisteredBasicUnitPrice
                .Select(x => x != null)
                .ToReactiveCommand(true);
            // Calls RemoveBasicUnitPrice with the parameter dropped.
            this.RemoveBasicUnitPriceCommand.Subscribe(_ => this.RemoveBasicUnitPrice());

            // Uses the same two-selection gate as basic unit prices, here on the machine-loss year
            // and category.
            this.AddMachineLossCommand = this.SelectedMachineLossYears
                .Select(x => x != null)
                .CombineLatest(this.SelectedMachineLossCategory.Select(x => x != null), (a, b) => a && b)
                .ToReactiveCommand(true);
            // Calls AddMachineLoss.
            this.AddMachineLossCommand.Subscribe(_ => this.AddMachineLoss());

            // Enabled whenever a registered machine-loss row is selected.
            this.RemoveMachineLossCommand = this.SelectedRegisteredMachineLoss
                .Select(x => x != null)
                .ToReactiveCommand(true);
            // Calls RemoveMachineLoss without the parameter.
            this.RemoveMachineLossCommand.Subscribe(_ => this.RemoveMachineLoss());

            // Gated on the district and unit-price year at the top of the screen, not on anything
            // in the price-table section. Its availability therefore depends only on that
            // district/year pair.
            this.EntryPriceTableStandardCommand = this.SelectedUnitPriceDistrict
                .Select(x => x != null)
                .CombineLatest(this.SelectedUnitPriceYears.Select(x => x != null), (a, b) => a && b)
                .ToReactiveCommand(true);
            // Calls EntryPriceTableStandard.
            this.EntryPriceTableStandardCommand.Subscribe(_ => this.EntryPriceTableStandard());

            // Built from a separate CombineLatest chain identical to the entry command's. The two
            // commands are enabled and disabled together but hold independent subscriptions.
            this.DeletePriceTableStandardCommand = this.SelectedUnitPriceDistrict
                .Select(x => x != null)
                .CombineLatest(this.SelectedUnitPriceYears.Select(x => x != null), (a, b) => a && b)
                .ToReactiveCommand(true);
            // Calls DeletePriceTableStandard. Unlike RemovePriceTableStandard, it does not depend
            // on a selected registered row.
            this.DeletePriceTableStandardCommand.Subscribe(_ => this.DeletePriceTableStandard());

            // Three-way gate: the standard, the price-table year and the orderer category must all
            // be selected. CombineLatest with three sources emits once each source has emitted,
            // then again on any change; for example (true, true, false) gives false.
            this.AddPriceTableStandardCommand = this.SelectedPriceTableStandard
                .Select(x => x != null)
                .CombineLatest(this.SelectedPriceTableYears.Select(x => x != null), this.SelectedPriceTableOrdererCategory.Select(x => x != null), (a, b, c) => a && b && c)
                .ToReactiveCommand(true);
            // Calls AddPriceTableStandard.
            this.AddPriceTableStandardCommand.Subscribe(_ => this.AddPriceTableStandard());

            // Follows the same single-selection rule as the other remove commands, written on one
            // line.
            this.RemovePriceTableStandardCommand = this.SelectedRegisteredPriceTableStandard.Select(x => x != null).ToReactiveCommand(true);
            // Calls RemovePriceTableStandard.
            this.RemovePriceTableStandardCommand.Subscribe(_ => this.RemovePriceTableStandard());

            // Requires both a selected year and a selected category for expense kinds.
            this.AddExpenseKindCommand = this.SelectedExpenseKindYears
                .Select(x => x != null)
                .CombineLatest(this.SelectedExpenseKindCategory.Select(x => x != null), (a, b) => a && b)
                .ToReactiveCommand(true);
            // Calls AddExpenseKind.
            this.AddExpenseKindCommand.Subscribe(_ => this.AddExpenseKind());

            // Needs a selected registered expense-kind row.
            this.RemoveExpenseKindCommand = this.SelectedRegisteredExpenseKind
                .Select(x => x != null)
                .ToReactiveCommand(true);
            // Calls RemoveExpenseKind.
            this.RemoveExpenseKindCommand.Subscribe(_ => this.RemoveExpenseKind());

            // For stack areas, the second condition is the orderer category rather than a general
            // category.
            this.AddStackAreaCommand = this.SelectedStackAreaYears
                .Select(x => x != null)
                .CombineLatest(this.SelectedStackAreaOrdererCategory.Select(x => x != null), (a, b) => a && b)
                .ToReactiveCommand(true);
            // Calls AddStackArea.
            this.AddStackAreaCommand.Subscribe(_ => this.AddStackArea());

            // Needs a selected registered stack-area row.
            this.RemoveStackAreaCommand = this.SelectedRegisteredStackArea
                .Select(x => x != null)
                .ToReactiveCommand(true);
            // Calls RemoveStackArea.
            this.RemoveStackAreaCommand.Subscribe(_ => this.RemoveStackArea());

            // Corrections have no category list, so adding depends on a single selection from
            // Corrections.
            this.AddCorrectionCommand = this.SelectedCorrection
                .Select(x => x != null)
                .ToReactiveCommand(true);
            // Calls AddCorrection.
            this.AddCorrectionCommand.Subscribe(_ => this.AddCorrection());

            // Removal needs a selection in RegisteredCorrections; both correction lists hold
            // YearsListViewModel items.
            this.RemoveCorrectionCommand = this.SelectedRegisteredCorrection
                .Select(x => x != null)
                .ToReactiveCommand(true);
            // Calls RemoveCorrection.
            this.RemoveCorrectionCommand.Subscribe(_ => this.RemoveCorrection());

            // Requires both a selected year and a selected orderer category for site-closing
            // corrections.
            this.AddSiteClosingCorrectionCommand = this.SelectedSiteClosingCorrectionYears
                .Select(x => x != null)
                .CombineLatest(this.SelectedSiteClosingCorrectionOrdererCategory.Select(x => x != null), (a, b) => a && b)
                .ToReactiveCommand(true);
            // Passes a method group, so AddSiteClosingCorrection receives the command parameter
            // from the view instead of having it discarded. Its signature must therefore accept
            // that object.
            this.AddSiteClosingCorrectionCommand.Subscribe(this.AddSiteClosingCorrection);

            // Needs a selected registered site-closing row.
            this.RemoveSiteClosingCorrectionCommand = this.SelectedRegisteredSiteClosingCorrection
                .Select(x => x != null)
                .ToReactiveCommand(true);
            // Also a method group, so RemoveSiteClosingCorrection receives the command parameter.
            this.RemoveSiteClosingCorrectionCommand.Subscribe(this.RemoveSiteClosingCorrection);

            // Aggregates, like corrections, are gated on one selection only.
            this.AddExpenseKindAggregateCommand = this.SelectedExpenseKindAggregate
                .Select(x => x != null)
                .ToReactiveCommand(true);
            // Calls AddExpenseKindAggregate.
            this.AddExpenseKindAggregateCommand.Subscribe(_ => this.AddExpenseKindAggregate());

            // Needs a selection in RegisteredExpenseKindAggregates.
            this.RemoveExpenseKindAggregateCommand = this.SelectedRegisteredExpenseKindAggregate
                .Select(x => x != null)
                .ToReactiveCommand(true);
            // Calls RemoveExpenseKindAggregate.
            this.RemoveExpenseKindAggregateCommand.Subscribe(_ => this.RemoveExpenseKindAggregate());

            // Report year plus report category, combined with the same AND as the other
            // two-selection gates, written on one line.
            this.AddReportCommand = this.SelectedReportYears.Select(x => x != null).CombineLatest(this.SelectedReportCategory.Select(x => x != null), (a, b) => a && b).ToReactiveCommand(true);
            // Calls AddReport.
            this.AddReportCommand.Subscribe(_ => this.AddReport());

            // Needs a selected registered report row.
            this.RemoveReportCommand = this.SelectedRegisteredReport.Select(x => x != null)
                .ToReactiveCommand(true);
            // Calls RemoveReport.
            this.RemoveReportCommand.Subscribe(_ => this.RemoveReport());

            // The context-menu commands are plain ReactiveCommand instances with no CanExecute
            // source. RpIsEnabledContextMenuCopy and RpIsEnabledContextMenuPaste are separate
            // flags the view can bind for item enablement.
            this.RcContextMenuOpeningCommand = new ReactiveCommand();
            // Runs SetContextMenuEnableStatus each time the menu opens.
            this.RcContextMenuOpeningCommand.Subscribe(_ => this.SetContextMenuEnableStatus());
            // Copy is always executable at the command level.
            this.RcCopyCommand = new ReactiveCommand();
            // Calls Copy.
            this.RcCopyCommand.Subscribe(_ => this.Copy());
            // Paste is likewise always executable at the command level.
            this.RcPasteCommand = new ReactiveCommand();
            // Calls Paste.
            this.RcPasteCommand.Subscribe(_ => this.Paste());
            // Moving up has no CanExecute condition either.
            this.RcUpCommand = new ReactiveCommand();
            // Calls MoveUp.
            this.RcUpCommand.Subscribe(_ => this.MoveUp());
            // Moving down has no CanExecute condition either.
            this.RcDownCommand = new ReactiveCommand();
            // Calls MoveDown.
            this.RcDownCommand.Subscribe(_ => this.MoveDown());

            // Attached after every command has been assigned. ReactiveProperty raises
            // PropertyChanged when its Value changes, which invokes the district handler.
            this.SelectedUnitPriceDistrict.PropertyChanged += this.SelectedUnitPriceDistrict_PropertyChanged;
            // Reacts to changes of the top-level unit-price year.
            this.SelectedUnitPriceYears.PropertyChanged += this.SelectedUnitPriceYears_PropertyChanged;
            // Reacts to changes of the basic-unit-price year selection.
            this.SelectedBasicUnitPriceYears.PropertyChanged += this.SelectedBasicUnitPriceYears_PropertyChanged;
            // Reacts to changes of the machine-loss year selection.
            this.SelectedMachineLossYears.PropertyChanged += this.SelectedMachineLossYears_PropertyChanged;
            // The price-table standard selection has its own handler besides feeding the add gate.
            this.SelectedPriceTableStandard.PropertyChanged += this.SelectedPriceTableStandard_PropertyChanged;
            // Reacts to changes of the price-table year selection.
            this.SelectedPriceTableYears.PropertyChanged += this.SelectedPriceTableYears_PropertyChanged;
            // Reacts to changes of the expense-kind year selection.
            this.SelectedExpenseKindYears.PropertyChanged += this.SelectedExpenseKindYears_PropertyChanged;
            // Reacts to changes of the stack-area year selection.
            this.SelectedStackAreaYears.PropertyChanged += this.SelectedStackAreaYears_PropertyChanged;
            // Reacts to changes of the site-closing year selection.
            this.SelectedSiteClosingCorrectionYears.PropertyChanged += this.SelectedSiteClosingCorrectionYears_PropertyChanged;
            // This is the last of the ten hooked selections. Category, orderer, correction and
            // aggregate selections get no such handler and only drive command gates.
            this.SelectedReportYears.PropertyChanged += this.SelectedReportYears_PropertyChanged;

            // Runs last, after the handlers are attached, so any selection change made during this
            // load already reaches them. UnitPriceDistricts has no initial collection, so its
            // Value is null until something assigns one.
            this.GetUnitPriceDistricts();
        }

        #endregion
    }
}
