/*
 * Drives the main menu screen. At construction it fills two display properties: the executable's
 * file version and an update-history text read from an embedded resource. It also wires most of
 * its many ReactiveCommand properties to navigation actions. Each wired command replaces the
 * content of the region named MainRegion with the view registered under a fixed string key, so
 * this menu is the hub for the separate import and processing screens. The commands are created
 * with no execution condition, so they are always enabled.
 */
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;


namespace Privizo.MasterMaintenance.Pages.MainMenu.ViewModels
{
    /// <summary>
    /// メインメニュー画面用ビューモデルクラス
    /// </summary>
    class MainMenuViewModel : BindableBase
    {
        /// <summary>
        /// リージョンマネージャ
        /// </summary>
        public IRegionManager RegionManager { get; }

        #region プロパティ

        /// <summary>
        /// システムバージョン
        /// </summary>
        public ReactivePropertySlim<string> SystemVersion { get; } = new ReactivePropertySlim<string>();

        /// <summary>
        /// エクセルテンプレート更新履歴
        /// </summary>
        public ReactivePropertySlim<string> ExcelTemplateUpdateHistory { get; } = new ReactivePropertySlim<string>();

        #endregion

        #region コマンド

        /// <summary>
        /// 通知情報取込ページ画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadNotificationCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 通知情報－許可証情報紐付ページ画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLinkNotificationToLicenseCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 許可地区情報取込ページ画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadLicenseDistrictCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 発注者情報取込ページ画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadOrdererCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 単価地区情報取込ページ画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadUnitPriceDistrictCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 丸め設定取込ページ画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadRoundSettingCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 発注者－丸め設定紐付情報取込ページ画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadOrdererRoundSettingCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// PDF変換者情報取込ページ画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadPDFParserCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 市町村発注者区分情報取込ページ画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadStackAreaOrdererCategoryCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 市町村情報取込ページ画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadStackAreaCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 訂正項目（履歴コード）情報取込画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadCorrectionCodeCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 訂正情報（基礎単価情報参照用）取込画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadCorrectionCommand { get; } = new ReactiveCommand();


        /// <summary>
        /// 内訳（集計コード）情報取込画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadExpenseKindAggregateCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 集計コード（基礎単価）情報取込画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadBasicUnitPriceAggregateCommand { get; } = new ReactiveCommand();


        /// <summary>
        /// 単位情報取込ページ画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadUnitCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 現場閉所訂正・達成コード訂正情報取込画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadSiteClosingCorrectionAccomplishCodeCommand { get; } = new ReactiveCommand();
        /// <summary>
        /// 内訳（市町村発注者区分）情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadSiteClosingCorrectionOrdererCategoryCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 現場閉所訂正情報取込画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadSiteClosingCorrectionCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 基礎単価（区分）情報取込画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadBasicUnitPriceCategoryCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 基礎単価（階層）情報取込画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadBasicUnitPriceHierarchyCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 基礎単価（有効集計）情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadBasicUnitPriceAggregateCategoryCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 基礎単価情報取込画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadBasicUnitPriceCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// ＣＲＩ基礎単価情報取込画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadCRIBasicUnitPriceCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// ＥＲＡ基礎単価情報取込画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadERABasicUnitPriceCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// ＣＲＩ基礎単価＋ＥＲＡ基礎単価情報取込画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionMergeCRIAndERABasicUnitPriceCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 基礎単価（歩掛内訳）情報取込画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadBasicUnitPriceRateDetailCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 基礎単価（雑材料）情報取込画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadBasicUnitPriceSundryExpenseCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 基礎単価（備考）情報取込画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadBasicUnitPriceMemoCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 訂正コード（基礎単価）情報付与処理
        /// </summary>
        /// <remarks>
        /// 現在未使用。
        /// 仕様が定まっていないが、削除したくないので残しておく。
        /// </remarks>
        public ReactiveCommand ScreenTransitionGiveInformationToBasicUnitPriceCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 訂正情報（基礎単価）情付与処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionGiveCorrectionToBasicUnitPriceCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 集約内訳（基礎単価）情付与処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionGiveExpenseKindAggregateToBasicUnitPriceCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 機械損料（区分）情報取込画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadMachineLossCategoryCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// ＥＲＡ機械損料情報取込画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadERAMachineLossCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 積算統合機械損料情報参照用取込メニュー画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionMergeERAMachineLossCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 物価資料発注者区分情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadPriceTableOrdererCategoryCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 物価資料標準資料区分情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadPriceTableStandardCategoryCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 物価資料階層情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadPriceTableHierarchyCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 単価表（共通）情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadYardstickCommonTableCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 物価資料情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadYardstickCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 物価資料宛判定条件情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadYardstickPDFConditionCommand { get; } = new ReactiveCommand();
        /// <summary>
        /// 訂正情報（物価資料）情付与処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionGiveCorrectionToYardstickCommand { get; } = new ReactiveCommand();
        /// <summary>
        /// 集約内訳（物価資料）情付与処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionGiveExpenseKindAggregateToYardstickCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 機械運転経費（共通）情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadMachineOperationCommonTableCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 機械運転経費情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadMachineOperationCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 機械運転経費宛判定条件情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadMachineOperationPDFConditionCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 訂正情報（機運）情付与処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionGiveCorrectionToMachineOperationCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 集約内訳（機運）情付与処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionGiveExpenseKindAggregateToMachineOperationCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 工事350（共通）情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadConstructionPackageCommonTableCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 工事350情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadConstructionPackageCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 工事350（数式）情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadConstructionPackageFormulaCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 工事３５０－（標準地）宛箇所単価情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadConstructionPackageStandardAreaBasicUnitPriceCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 訂正情報（工事350）情付与画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionGiveCorrectionToConstructionPackageCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 集約内訳（工事350）情付与処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionGiveExpenseKindAggregateToConstructionPackageCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 工事350宛判定条件情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadConstructionPackagePDFConditionCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 明細書区分情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadExpenseKindCategoryCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 明細書階層情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadExpenseKindHierarchyCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 明細書（共通）情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadExpenseKindCommonTableCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 明細書情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadExpenseKindCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 訂正情報（明細書）情付与処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionGiveCorrectionToDetailCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 集約内訳（明細書）情付与処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionGiveExpenseKindAggregateToDetailCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 資料情報新規登録（改定点取込）処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionRegistrationPriceTableKindCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 物価資料標準資料追加取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionRegistrationPriceTableStandardCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 単価情報新規登録（基礎単価他・改定取込）処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionRegistrationUnitPriceKindCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 帳票区分情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadReportCategoryCommand { get; } = new ReactiveCommand();
        /// <summary>
        /// 帳票テンプレート情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadReportTemplateCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 帳票テンプレートデータ取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadReportTemplateDataCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 帳票情報取込処理画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionLoadReportCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// ランチャー画面遷移コマンド
        /// </summary>
        public ReactiveCommand ScreenTransitionUpdateVersionCommand { get; } = new ReactiveCommand();
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="regionManager">リージョンマネージャー</param>
        public MainMenuViewModel(IRegionManager regionManager)
        {
            // Every Navigate closure reads this property when its command fires, so all menu
            // commands share this one region manager. The property is get-only and can be assigned
            // only here.
            this.RegionManager = regionManager;

            // Read once at construction and prefixed with "ver：", which uses a full-width colon.
            // The shown text does not change while this view model lives, even if the file on disk
            // changes.
            this.SystemVersion.Value = $"ver：{this.GetSystemVersion()}";

            // Also read once. If the embedded resource is missing, the property holds an empty
            // string rather than null, so a bound text element just shows nothing.
            this.ExcelTemplateUpdateHistory.Value = this.GetExcelTemplateUpdateHistory();

            // From here each line links one command to one navigation action. The string is the
            // key the target view is registered under for navigation, and it is checked only at
            // runtime, so a misspelt key compiles but does not reach the intended screen. By
            // convention the key is the command name without the ScreenTransition prefix and
            // Command suffix, with View added: ScreenTransitionLoadOrdererCommand opens
            // LoadOrdererView.
            this.ScreenTransitionLoadNotificationCommand.Subscribe(Navigate("LoadNotificationView"));
            // The order of these Subscribe calls does not affect behaviour. Each command gets its
            // own handler, and no handler touches another command.
            this.ScreenTransitionLinkNotificationToLicenseCommand.Subscribe(Navigate("LinkNotificationToLicenseView"));
            this.ScreenTransitionLoadLicenseDistrictCommand.Subscribe(Navigate("LoadLicenseDistrictView"));
            this.ScreenTransitionLoadOrdererCommand.Subscribe(Navigate("LoadOrdererView"));
            this.ScreenTransitionLoadUnitPriceDistrictCommand.Subscribe(Navigate("LoadUnitPriceDistrictView"));
            this.ScreenTransitionLoadRoundSettingCommand.Subscribe(Navigate("LoadRoundSettingView"));
            this.ScreenTransitionLoadOrdererRoundSettingCommand.Subscribe(Navigate("LoadOrdererRoundSettingView"));
            // Running any of these commands twice just requests the same navigation again. The
            // handler does not check which view is currently shown.
            this.ScreenTransitionLoadPDFParserCommand.Subscribe(Navigate("LoadPDFParserView"));
            this.ScreenTransitionLoadStackAreaOrdererCategoryCommand.Subscribe(Navigate("LoadStackAreaOrdererCategoryView"));
            this.ScreenTransitionLoadStackAreaCommand.Subscribe(Navigate("LoadStackAreaView"));
            // Two separate keys follow: LoadCorrectionCodeView for correction codes and
            // LoadCorrectionView for correction data. Their names differ only by "Code", so check
            // which one is meant when editing.
            this.ScreenTransitionLoadCorrectionCodeCommand.Subscribe(Navigate("LoadCorrectionCodeView"));
            this.ScreenTransitionLoadCorrectionCommand.Subscribe(Navigate("LoadCorrectionView"));
            // The expense-kind aggregate and the basic-unit-price aggregate screens have separate
            // keys, though both names end in Aggregate.
            this.ScreenTransitionLoadExpenseKindAggregateCommand.Subscribe(Navigate("LoadExpenseKindAggregateView"));
            this.ScreenTransitionLoadBasicUnitPriceAggregateCommand.Subscribe(Navigate("LoadBasicUnitPriceAggregateView"));
            this.ScreenTransitionLoadBasicUnitPriceCategoryCommand.Subscribe(Navigate("LoadBasicUnitPriceCategoryView"));
            this.ScreenTransitionLoadBasicUnitPriceHierarchyCommand.Subscribe(Navigate("LoadBasicUnitPriceHierarchyView"));
            // This line breaks the naming convention: the AggregateCategory command opens
            // LoadBasicUnitPriceToAggregateView, so a search for a view named after the command
            // will not find the target.
            this.ScreenTransitionLoadBasicUnitPriceAggregateCategoryCommand.Subscribe(Navigate("LoadBasicUnitPriceToAggregateView"));
            this.ScreenTransitionLoadBasicUnitPriceCommand.Subscribe(Navigate("LoadBasicUnitPriceView"));
            // CRI and ERA basic unit prices each have their own import screen. The screen that
            // combines them uses a key starting with Merge rather than Load.
            this.ScreenTransitionLoadCRIBasicUnitPriceCommand.Subscribe(Navigate("LoadCRIBasicUnitPriceView"));
            this.ScreenTransitionLoadERABasicUnitPriceCommand.Subscribe(Navigate("LoadERABasicUnitPriceView"));
            this.ScreenTransitionMergeCRIAndERABasicUnitPriceCommand.Subscribe(Navigate("MergeCRIAndERABasicUnitPriceView"));
            this.ScreenTransitionLoadBasicUnitPriceRateDetailCommand.Subscribe(Navigate("LoadBasicUnitPriceRateDetailView"));
            this.ScreenTransitionLoadBasicUnitPriceSundryExpenseCommand.Subscribe(Navigate("LoadBasicUnitPriceSundryExpenseView"));
            this.ScreenTransitionLoadBasicUnitPriceMemoCommand.Subscribe(Navigate("LoadBasicUnitPriceMemoView"));
            // Keys starting with Give follow the same convention as the Load keys. Only the verb
            // in the key differs, and the wiring is the same.
            this.ScreenTransitionGiveCorrectionToBasicUnitPriceCommand.Subscribe(Navigate("GiveCorrectionToBasicUnitPriceView"));
            this.ScreenTransitionGiveExpenseKindAggregateToBasicUnitPriceCommand.Subscribe(Navigate("GiveExpenseKindAggregateToBasicUnitPriceView"));
            // The unit and site-closing commands are declared before the basic unit price commands
            // but wired here. Where a command is wired has no link to where its property is
            // declared.
            this.ScreenTransitionLoadUnitCommand.Subscribe(Navigate("LoadUnitView"));
            this.ScreenTransitionLoadSiteClosingCorrectionAccomplishCodeCommand.Subscribe(Navigate("LoadSiteClosingCorrectionAccomplishCodeView"));
            this.ScreenTransitionLoadSiteClosingCorrectionOrdererCategoryCommand.Subscribe(Navigate("LoadSiteClosingCorrectionOrdererCategoryView"));
            this.ScreenTransitionLoadSiteClosingCorrectionCommand.Subscribe(Navigate("LoadSiteClosingCorrectionView"));
            // The machine loss group has three keys: the category import, the ERA import, and a
            // Merge screen for the combined data.
            this.ScreenTransitionLoadMachineLossCategoryCommand.Subscribe(Navigate("LoadMachineLossCategoryView"));
            this.ScreenTransitionLoadERAMachineLossCommand.Subscribe(Navigate("LoadERAMachineLossView"));
            this.ScreenTransitionMergeERAMachineLossCommand.Subscribe(Navigate("MergeERAMachineLossView"));
            // The price table group starts here with the orderer category, standard category and
            // hierarchy screens.
            this.ScreenTransitionLoadPriceTableOrdererCategoryCommand.Subscribe(Navigate("LoadPriceTableOrdererCategoryView"));
            this.ScreenTransitionLoadPriceTableStandardCategoryCommand.Subscribe(Navigate("LoadPriceTableStandardCategoryView"));
            this.ScreenTransitionLoadPriceTableHierarchyCommand.Subscribe(Navigate("LoadPriceTableHierarchyView"));
            // The yardstick group has five keys: the common table, the data itself, the PDF
            // condition data and the two Give screens.
            this.ScreenTransitionLoadYardstickCommonTableCommand.Subscribe(Navigate("LoadYardstickCommonTableView"));
            this.ScreenTransitionLoadYardstickCommand.Subscribe(Navigate("LoadYardstickView"));
            this.ScreenTransitionLoadYardstickPDFConditionCommand.Subscribe(Navigate("LoadYardstickPDFConditionView"));
            this.ScreenTransitionGiveCorrectionToYardstickCommand.Subscribe(Navigate("GiveCorrectionToYardstickView"));
            this.ScreenTransitionGiveExpenseKindAggregateToYardstickCommand.Subscribe(Navigate("GiveExpenseKindAggregateToYardstickView"));
            // The machine operation group has the same five-key shape as the yardstick group just
            // above it.
            this.ScreenTransitionLoadMachineOperationCommonTableCommand.Subscribe(Navigate("LoadMachineOperationCommonTableView"));
            this.ScreenTransitionLoadMachineOperationCommand.Subscribe(Navigate("LoadMachineOperationView"));
            this.ScreenTransitionLoadMachineOperationPDFConditionCommand.Subscribe(Navigate("LoadMachineOperationPDFConditionView"));
            this.ScreenTransitionGiveCorrectionToMachineOperationCommand.Subscribe(Navigate("GiveCorrectionToMachineOperationView"));
            this.ScreenTransitionGiveExpenseKindAggregateToMachineOperationCommand.Subscribe(Navigate("GiveExpenseKindAggregateToMachineOperationView"));
            // The construction package group repeats that shape and adds two keys, Formula and
            // StandardAreaBasicUnitPrice.
            this.ScreenTransitionLoadConstructionPackageCommonTableCommand.Subscribe(Navigate("LoadConstructionPackageCommonTableView"));
            this.ScreenTransitionLoadConstructionPackageCommand.Subscribe(Navigate("LoadConstructionPackageView"));
            this.ScreenTransitionLoadConstructionPackageFormulaCommand.Subscribe(Navigate("LoadConstructionPackageFormulaView"));
            this.ScreenTransitionLoadConstructionPackageStandardAreaBasicUnitPriceCommand.Subscribe(Navigate("LoadConstructionPackageStandardAreaBasicUnitPriceView"));
            this.ScreenTransitionGiveCorrectionToConstructionPackageCommand.Subscribe(Navigate("GiveCorrectionToConstructionPackageView"));
            this.ScreenTransitionGiveExpenseKindAggregateToConstructionPackageCommand.Subscribe(Navigate("GiveExpenseKindAggregateToConstructionPackageView"));
            this.ScreenTransitionLoadConstructionPackagePDFConditionCommand.Subscribe(Navigate("LoadConstructionPackagePDFConditionView"));
            // The expense kind group loads its category, hierarchy, common table and data in four
            // separate screens.
            this.ScreenTransitionLoadExpenseKindCategoryCommand.Subscribe(Navigate("LoadExpenseKindCategoryView"));
            this.ScreenTransitionLoadExpenseKindHierarchyCommand.Subscribe(Navigate("LoadExpenseKindHierarchyView"));
            this.ScreenTransitionLoadExpenseKindCommonTableCommand.Subscribe(Navigate("LoadExpenseKindCommonTableView"));
            this.ScreenTransitionLoadExpenseKindCommand.Subscribe(Navigate("LoadExpenseKindView"));
            // The Give keys for this group say Detail rather than ExpenseKind. They follow the
            // command names, not this group's Load keys.
            this.ScreenTransitionGiveCorrectionToDetailCommand.Subscribe(Navigate("GiveCorrectionToDetailView"));
            this.ScreenTransitionGiveExpenseKindAggregateToDetailCommand.Subscribe(Navigate("GiveExpenseKindAggregateToDetailView"));
            // The two Registration keys open screens for registering new price table kinds and new
            // unit price kinds.
            this.ScreenTransitionRegistrationPriceTableKindCommand.Subscribe(Navigate("RegistrationPriceTableKindView"));
            this.ScreenTransitionRegistrationUnitPriceKindCommand.Subscribe(Navigate("RegistrationUnitPriceKindView"));
            // The report group has four keys: the category, the template, the template data and
            // the report itself.
            this.ScreenTransitionLoadReportCategoryCommand.Subscribe(Navigate("LoadReportCategoryView"));
            this.ScreenTransitionLoadReportTemplateCommand.Subscribe(Navigate("LoadReportTemplateView"));
            this.ScreenTransitionLoadReportTemplateDataCommand.Subscribe(Navigate("LoadReportTemplateDataView"));
            this.ScreenTransitionLoadReportCommand.Subscribe(Navigate("LoadReportView"));
            // The launcher command opens UpdateVersionView. Like every target here it replaces the
            // content of MainRegion, so the menu is no longer shown after it runs.
            this.ScreenTransitionUpdateVersionCommand.Subscribe(Navigate("UpdateVersionView"));
        }

        /// <summary>
        /// システムバージョンを取得する
        /// </summary>
        /// <returns>システムバージョン</returns>
        private string GetSystemVersion()
        {
            // Reads the file version from the executable's version resource, found through the
            // assembly's path on disk. This is a separate value from the assembly version
            // attribute, and the two can differ.
            FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

            // Returns the text as stored in the resource. The caller adds the display prefix.
            return fileVersion.FileVersion.ToString();
        }

        /// <summary>
        /// エクセルテンプレート更新履歴情報を取得する
        /// </summary>
        /// <returns></returns>
        private string GetExcelTemplateUpdateHistory()
        {
            // The resource is looked up in the same assembly whose version is shown.
            Assembly assembly = Assembly.GetExecutingAssembly();
            // A manifest resource name is the project's default namespace, then the folder path
            // with dots, then the file name. The lookup needs an exact match, so moving or
            // renaming the text file in the project changes the name and the lookup returns null.
            string textPath = @"Privizo.MasterMaintenance.Resources.ExcelTemplateUpdateHistory.txt";

            // The using block disposes the stream even when the method returns from inside it.
            using (Stream stream = assembly.GetManifestResourceStream(textPath))
            {
                // A missing resource gives null rather than an exception. This check turns that
                // case into the empty-string result at the end.
                if (stream != null)
                {
                    // UTF-8 is the fallback encoding. This StreamReader overload still detects a
                    // byte order mark, so a leading BOM is consumed and does not appear in the
                    // text.
                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        // Returns the whole file as one string, line breaks included, for display
                        // as it is.
                        return reader.ReadToEnd();
                    }
                }
            }
            // Reached only when the resource was not found.
            return string.Empty;
        }

        /// <summary>
        /// 画面遷移処理
        /// </summary>
        /// <param name="viewName">遷移先の画面のクラス名</param>
        /// <returns>画面遷移のAction</returns>
        private Action Navigate(string viewName)
        {
            // Each call builds a separate closure that captures its own viewName. The many
            // commands can share this method without sharing state, and each key is fixed when the
            // constructor subscribes.
            return () =>
            {
                // MainRegion is the same region the login screen navigates into, so every menu
                // target replaces what that region currently shows. No callback is passed, so the
                // outcome of the request is not checked here.
                this.RegionManager.RequestNavigate("MainRegion", viewName);
            };
        }
    }
}
