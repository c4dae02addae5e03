/*
 * Drives a screen that loads one standard-area basic-unit-price Excel file for construction
 * packages, for a chosen year/month/revision, orderer category and standard category. The three
 * selections cascade. The constructor loads the year list; picking a year clears both category
 * lists and reloads orderer categories; picking an orderer category clears and reloads standard
 * categories. ExecuteCommand is enabled only while all three selections and a non-empty file path
 * are set and the Excel version view model reports it is prepared. Execute passes these values,
 * the management user code and the current time to a load model, then shows success or the
 * exception message in a message box.
 */
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;

namespace Privizo.MasterMaintenance.Pages.LoadConstructionPackageStandardAreaBasicUnitPrice.ViewModels
{
    /// <summary>
    /// ViewModel - 施工パッケージ（標準歩掛）を読み込みDBに反映するためのViewModel
    /// </summary>
    class LoadConstructionPackageStandardAreaBasicUnitPriceViewModel : BaseViewModel
    {
        /// <summary>
        /// 基準Excelファイル Command
        /// </summary>
        public ReactiveCommand ReferenceExcelFileConstructionPackageStandardAreaBasicUnitPriceCommand { get; }

        /// <summary>
        /// 戻る Command
        /// </summary>
        public ReactiveCommand ReturnCommand { get; }

        /// <summary>
        /// 実行 Command
        /// </summary>
        public ReactiveCommand ExecuteCommand { get; }

        /// <summary>
        /// 年、月、改定No. ReactiveProperty
        /// </summary>
        public ReactiveProperty<System.Collections.Generic.List<YearsListViewModel>> ConstructionPackageYears { get; private set; } =
            new ReactiveProperty<System.Collections.Generic.List<YearsListViewModel>>();

        /// <summary>
        /// 年、月、改定No. 選択中 ReactiveProperty
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedConstructionPackageYears { get; private set; } =
            new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// 工事発注者分類 ReactiveProperty
        /// </summary>
        public ReactiveProperty<System.Collections.Generic.List<KeyValueListViewModel>> ConstructionPackageOrdererCategories { get; private set; } =
            new ReactiveProperty<System.Collections.Generic.List<KeyValueListViewModel>>();

        /// <summary>
        /// 工事発注者分類 選択中 ReactiveProperty
        /// </summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedConstructionPackageOrdererCategory { get; private set; } =
            new ReactiveProperty<KeyValueListViewModel>();
        
        /// <summary>
        /// 基準分類 ReactiveProperty
        /// </summary>
        public ReactiveProperty<System.Collections.Generic.List<KeyValueListViewModel>> ConstructionPackageStandardCategories { get; private set; } =
            new ReactiveProperty<System.Collections.Generic.List<KeyValueListViewModel>>();

        /// <summary>
        /// 基準分類 選択中 ReactiveProperty
        /// </summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedConstructionPackageStandardCategory { get; private set; } =
            new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>
        /// 施工パッケージ（標準歩掛）ファイルパス ReactiveProperty
        /// </summary>
        public ReactiveProperty<PathListViewModel> ConstructionPackageStandardAreaBasicUnitPriceFilePath { get; private set; } =
            new ReactiveProperty<PathListViewModel>();

        /// <summary>
        /// Excelバージョン ViewModel
        /// </summary>
        public ExcelVersionViewModel<ConstructionPackageStandardAreaBasicUnitPriceExcelVersion> ExcelVersion { get; } =
            new ExcelVersionViewModel<ConstructionPackageStandardAreaBasicUnitPriceExcelVersion>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="regionManager">RegionManager</param>
        public LoadConstructionPackageStandardAreaBasicUnitPriceViewModel(IRegionManager regionManager) : base(regionManager)
        {
            // Opens a single-file dialog; the chosen path becomes the value checked by
            // ExecuteCommand.
            this.ReferenceExcelFileConstructionPackageStandardAreaBasicUnitPriceCommand = new ReactiveCommand();
            this.ReferenceExcelFileConstructionPackageStandardAreaBasicUnitPriceCommand.Subscribe(_ => this.ReferenceExcelFileConstructionPackageStandardAreaBasicUnitPrice());

            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => this.Return());

            // The command is enabled only while the latest values of all five conditions are true.
            // For example, a selected year and both categories with an empty path string leave it
            // disabled. RpIsPrepared is passed through unchanged.
            this.ExecuteCommand =
                this.SelectedConstructionPackageYears.Select(x => x != null)
                    .CombineLatest(this.SelectedConstructionPackageOrdererCategory.Select(x => x != null),
                        this.SelectedConstructionPackageStandardCategory.Select(x => x != null),
                        this.ConstructionPackageStandardAreaBasicUnitPriceFilePath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
                        this.ExcelVersion.RpIsPrepared.Select(x => x),
                    (a, b, c, d, e) => a && b && c && d && e)
                    .ToReactiveCommand();
            // Execute is subscribed separately, so it runs only when the combined condition has
            // enabled the command.
            this.ExecuteCommand.Subscribe(_ => this.Execute());

            // The handlers ignore which property changed and hook PropertyChanged directly. They
            // therefore also fire when the years handler sets the orderer selection to null.
            this.SelectedConstructionPackageYears.PropertyChanged += SelectedConstructionPackageYears_PropertyChanged;
            this.SelectedConstructionPackageOrdererCategory.PropertyChanged += SelectedConstructionPackageOrdererCategory_PropertyChanged;

            // Only the year list is loaded here; the category lists stay empty until a year, and
            // then an orderer category, is chosen.
            this.GetConstructionPackageYears();
        }

        /// <summary>
        /// destructor
        /// </summary>
        ~LoadConstructionPackageStandardAreaBasicUnitPriceViewModel()
        {
            // The finalizer detaches both handlers, but it runs only at garbage collection, not
            // when the view is navigated away from.
            this.SelectedConstructionPackageYears.PropertyChanged -= SelectedConstructionPackageYears_PropertyChanged;
            this.SelectedConstructionPackageOrdererCategory.PropertyChanged -= SelectedConstructionPackageOrdererCategory_PropertyChanged;
        }

        private void SelectedConstructionPackageYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Clearing the lists and selections keeps categories from an earlier year from
            // reaching Execute. The null selections also disable ExecuteCommand until new ones are
            // picked. If an orderer was selected, clearing it raises the orderer handler, which
            // clears the standard categories again.
            this.ConstructionPackageOrdererCategories.Value = null;
            this.SelectedConstructionPackageOrdererCategory.Value = null;
            this.ConstructionPackageStandardCategories.Value = null;
            this.SelectedConstructionPackageStandardCategory.Value = null;

            // When the year selection itself was set to null, this returns early and both category
            // lists stay null.
            this.GetConstructionPackageOrdererCategories();
        }

        private void SelectedConstructionPackageOrdererCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new orderer category invalidates the standard category choice, so both the list
            // and the selection are reset before reloading.
            this.ConstructionPackageStandardCategories.Value = null;
            this.SelectedConstructionPackageStandardCategory.Value = null;

            this.GetConstructionPackageStandardCategories();
        }

        /// <summary>
        /// 施工パッケージ（標準歩掛）Excelファイル参照
        /// </summary>
        private void ReferenceExcelFileConstructionPackageStandardAreaBasicUnitPrice()
        {
            // FilterIndex is 1-based, so 1 selects the .xlsx filter. Multiselect false limits the
            // result to one file.
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Title = "ファイル選択";
            openFileDialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            openFileDialog.FilterIndex = 1;
            openFileDialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            openFileDialog.Multiselect = false;

            // ShowDialog returns a nullable bool, and only true replaces the path, so cancelling
            // keeps the previous file.
            if (openFileDialog.ShowDialog() == true)
            {
                this.ConstructionPackageStandardAreaBasicUnitPriceFilePath.Value = new PathListViewModel(openFileDialog.FileName);
            }
        }

        /// <summary>
        /// 戻る
        /// </summary>
        private void Return()
        {
            // KeepAlive is cleared before RequestNavigate, so it is already false when navigation
            // away from this view happens.
            this.KeepAlive = false;
            this.RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        /// <summary>
        /// 実行
        /// </summary>
        private void Execute()
        {
            try
            {
                // The selections are read without null checks because ExecuteCommand is enabled
                // only while all of them are set. DateTime.Now is read once here and handed to the
                // model.
                var model = new LoadConstructionPackageStandardAreaBasicUnitPriceModel(
                    filePath: this.ConstructionPackageStandardAreaBasicUnitPriceFilePath.Value.Path,
                    excelVersion: this.ExcelVersion.GetVersion(),
                    year: this.SelectedConstructionPackageYears.Value.Year,
                    month: this.SelectedConstructionPackageYears.Value.Month,
                    revision: this.SelectedConstructionPackageYears.Value.Revision,
                    ordererCategoryCode: this.SelectedConstructionPackageOrdererCategory.Value.Key,
                    standardCategoryCode: this.SelectedConstructionPackageStandardCategory.Value.Key,
                    userCode: DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode,
                    now: DateTime.Now
                );

                // Any exception from building the model or from Load is caught and only its
                // message shown. The selections and file path stay as they were either way.
                model.Load();

                var messageBox = new MessageBoxView("Privizo", "正常に終了しました");
                messageBox.ShowDialog();
            }
            catch (Exception ex)
            {
                var messageBox = new MessageBoxView("Privizo", ex.Message);
                messageBox.ShowDialog();
            }
        }

        /// <summary>
        /// 年、月、改定No.を取得する
        /// </summary>
        private void GetConstructionPackageYears()
        {
            var model = new ConstructionPackageModel();
            // Each database row becomes a YearsListViewModel; an empty result gives an empty list
            // rather than null.
            this.ConstructionPackageYears.Value =
                    model.GetConstructionPackageYears()
                    .Select(x => new YearsListViewModel(x.ConstructionPackageYear, x.ConstructionPackageMonth, x.ConstructionPackageRevision))
                    .ToList();
        }

        /// <summary>
        /// 工事発注者分類（標準歩掛）を取得する
        /// </summary>
        private void GetConstructionPackageOrdererCategories()
        {
            // This runs from the years handler even when the year was cleared, so it must stop
            // before reading Year, Month and Revision.
            if (this.SelectedConstructionPackageYears.Value is null)
            {
                return;
            }

            var model = new ConstructionPackageModel();
            // Orderer categories are filtered by the selected year, month and revision together.
            this.ConstructionPackageOrdererCategories.Value =
                model.GetConstructionPackageOrdererCategories(
                    this.SelectedConstructionPackageYears.Value.Year,
                    this.SelectedConstructionPackageYears.Value.Month,
                    this.SelectedConstructionPackageYears.Value.Revision)
                .Select(x => new KeyValueListViewModel(x.ConstructionPackageOrdererCategoryCode, x.ConstructionPackageOrdererCategoryName))
                .ToList();
        }

        /// <summary>
        /// 基準分類（標準歩掛）を取得する
        /// </summary>
        private void GetConstructionPackageStandardCategories()
        {
            // Both guards are needed because this runs from the orderer handler, which also fires
            // when the years handler nulls the orderer selection. In that case it returns here and
            // the standard list stays null.
            if (this.SelectedConstructionPackageYears.Value is null)
            {
                return;
            }

            if (this.SelectedConstructionPackageOrdererCategory.Value is null)
            {
                return;
            }

            var model = new ConstructionPackageModel();
            // Standard categories depend on year, month, revision and the orderer category code
            // together, so any change to these forces a reload.
            this.ConstructionPackageStandardCategories.Value =
                model.GetConstructionPackageStandardCategories(
                    this.SelectedConstructionPackageYears.Value.Year,
                    this.SelectedConstructionPackageYears.Value.Month,
                    this.SelectedConstructionPackageYears.Value.Revision,
                    this.SelectedConstructionPackageOrdererCategory.Value.Key)
                .Select(x => new KeyValueListViewModel(x.ConstructionPackageStandardCategoryCode, x.ConstructionPackageStandardCategoryName))
                .ToList();
        }
    }
}
