/*
 * Imports a price-table standard category spreadsheet into a chosen price-table year and orderer
 * category. The constructor loads the year list. Picking a year fills the orderer categories
 * through a change handler, and picking an orderer category fills or clears the standard category
 * list. A browse command stores the chosen .xlsx path. The execute command runs only when every
 * input is ready, passes them to the model's Load, and then refreshes the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;
using Prism.Mvvm;
using Prism.Regions;
using System.Reactive.Linq;
using Reactive.Bindings;

using Microsoft.Win32;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Entities;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.DataStore.Models;

using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using Privizo.MasterMaintenance.Configurations;

namespace Privizo.MasterMaintenance.Pages.LoadPriceTableStandardCategory.ViewModels
{
    /// <summary>
    /// Through IRegionMemberLifetime, KeepAlive decides whether Prism keeps this view model in the
    /// region after it is deactivated, and INavigationAware lets it act as a navigation target.
    /// </summary>
    internal class LoadPriceTableStandardCategoryViewModel : IRegionMemberLifetime, INavigationAware
    {
        public IRegionManager RegionManager { get; set; }

        /// <summary>価格表年リスト</summary>
        public ReactiveProperty<List<YearsListViewModel>> PriceTableYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        /// <summary>選択した価格表年</summary>
        public ReactiveProperty<YearsListViewModel> SelectedPriceTableYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>受注元分類リスト</summary>
        public ReactiveProperty<List<KeyValueListViewModel>> PriceTableOrdererCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        /// <summary>選択した受注元分類</summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedPriceTableOrdererCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>価格表の機器マスタのファイルパス</summary>
        public ReactiveProperty<PathListViewModel> PriceTableStandardCategoryPath { get; private set; } = new ReactiveProperty<PathListViewModel>();

        /// <summary>価格表の構成リスト</summary>
        public ReactiveProperty<List<KeyValueListViewModel>> PriceTableStandardCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        public ReactiveCommand ReferenceExcelFilePriceTableStandardCategoryCommand { get; private set; }
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }

        /// <summary>
        /// Stays true while the screen is in use; Return sets it false so Prism drops the view once
        /// navigation leaves it.
        /// </summary>
        public bool KeepAlive { get; set; } = true;
        /// <summary>
        /// Supplies the layout version passed to Load, and its RpIsPrepared stream is one of the
        /// execute conditions.
        /// </summary>
        public ExcelVersionViewModel<PriceTableStandardCategoryExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<PriceTableStandardCategoryExcelVersion>();

        public LoadPriceTableStandardCategoryViewModel(IRegionManager regionManager)
        {
            this.RegionManager = regionManager;

            this.ReferenceExcelFilePriceTableStandardCategoryCommand = new ReactiveCommand();
            this.ReferenceExcelFilePriceTableStandardCategoryCommand.Subscribe(_ => this.ReferenceExcelFilePriceTableStandardCategory());
            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => this.Return());
            // Enabled only while a year and an orderer category are selected, the path is
            // non-empty and the Excel version is ready. initialValue: true keeps it enabled until
            // CombineLatest has a value from all four streams.
            this.ExecuteCommand = this.SelectedPriceTableYears.Select(x => x != null).CombineLatest(this.SelectedPriceTableOrdererCategory.Select(x => x != null), this.PriceTableStandardCategoryPath.Select(x => x?.Path != null && !string.IsNullOrEmpty(x?.Path)), this.ExcelVersion.RpIsPrepared.Select(x => x), (x, y, z, e) => x && y && z && e).ToReactiveCommand(initialValue: true);
            this.ExecuteCommand.Subscribe(_ => this.Execute());
            // These handlers chain the lists: the year drives the orderer categories, and the
            // orderer category drives the standard categories.
            this.SelectedPriceTableYears.PropertyChanged += this.SelectedPriceTableYears_PropertyChanged;
            this.SelectedPriceTableOrdererCategory.PropertyChanged += this.SelectedPriceTableOrdererCategory_PropertyChanged;
            this.GetPriceTableYears();
        }

        ~LoadPriceTableStandardCategoryViewModel()
        {
            this.SelectedPriceTableYears.PropertyChanged -= this.SelectedPriceTableYears_PropertyChanged;
            this.SelectedPriceTableOrdererCategory.PropertyChanged -= this.SelectedPriceTableOrdererCategory_PropertyChanged;
        }

        /// <summary>
        /// Reloads orderer categories for the new year but leaves the current orderer category
        /// selection as it was.
        /// </summary>
        private void SelectedPriceTableYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.GetPriceTableOrdererCategories();
        }
        /// <summary>
        /// Clearing the selection sets the list to null so categories from the previous choice do
        /// not stay shown.
        /// </summary>
        private void SelectedPriceTableOrdererCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.SelectedPriceTableOrdererCategory.Value != null)
            {
                this.GetPriceTableStandardCategories();
                return;
            }
            this.PriceTableStandardCategories.Value = null;
        }

        /// <summary>
        /// Opens a single-select dialog in the configured Excel directory with .xlsx as the default
        /// filter; cancelling keeps the previous path.
        /// </summary>
        private void ReferenceExcelFilePriceTableStandardCategory()
        {
            var dlg = new OpenFileDialog();
            dlg.Title = "ファイル選択";
            dlg.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            dlg.FilterIndex = 1;
            dlg.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            dlg.Multiselect = false;
            if (dlg.ShowDialog() == true)
            {
                this.PriceTableStandardCategoryPath.Value = new PathListViewModel(dlg.FileName);
            }
        }
        private void Return()
        {
            this.KeepAlive = false;
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }
        /// <summary>
        /// Reads every input without null checks, relying on the execute gate. On success it
        /// reloads the standard categories and shows a completion message. Any exception from the
        /// load or the reload is caught and only its message is shown.
        /// </summary>
        private void Execute()
        {
            try
            {
                var model = new PriceTableStandardCategoryModel();
                // Arguments in order: price-table year, month, revision, orderer category key,
                // file path, Excel layout version, management user code, and the current time as
                // the update stamp.
                model.Load(this.SelectedPriceTableYears.Value.Year, this.SelectedPriceTableYears.Value.Month, this.SelectedPriceTableYears.Value.Revision, this.SelectedPriceTableOrdererCategory.Value.Key, this.PriceTableStandardCategoryPath.Value.Path, this.ExcelVersion.GetVersion(), DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode, DateTime.Now);
                this.GetPriceTableStandardCategories();

                var msgBox = new MessageBoxView("Privizo", "正常に終了しました");
                msgBox.ShowDialog();
            }
            catch (Exception ex)
            {
                var msgBox = new MessageBoxView("Privizo", ex.Message);
                msgBox.ShowDialog();
            }
        }

        private void GetPriceTableYears()
        {
            var model = new PriceTableYearsModel();

            // An empty query result gives an empty list here, unlike the category loaders, which
            // set null.
            this.PriceTableYears.Value = model.GetPriceTableYears().Select(x => new YearsListViewModel(x.PriceTableYear, x.PriceTableMonth, x.PriceTableRevision)).ToList();
        }
        /// <summary>
        /// Does nothing without a selected year; an empty result sets null rather than an empty
        /// list.
        /// </summary>
        private void GetPriceTableOrdererCategories()
        {
            if (this.SelectedPriceTableYears.Value == null)
                return;

            var model = new PriceTableOrdererCategoryModel();
            var res = model.GetPriceTableOrdererCategories(this.SelectedPriceTableYears.Value.Year, this.SelectedPriceTableYears.Value.Month, this.SelectedPriceTableYears.Value.Revision);
            if (res.Count == 0)
            {
                this.PriceTableOrdererCategories.Value = null;
                return;
            }
            this.PriceTableOrdererCategories.Value = res.Select(x => new KeyValueListViewModel(x.PriceTableOrdererCategoryCode, x.PriceTableOrdererCategoryName)).ToList();
        }
        
        /// <summary>
        /// Reads the orderer category key unguarded. Callers reach it only with a category chosen,
        /// either through the change handler's null check or through the execute gate.
        /// </summary>
        private void GetPriceTableStandardCategories()
        {
            if (this.SelectedPriceTableYears.Value == null)
                return;

            var model = new PriceTableStandardCategoryModel();
            var res = model.GetPriceTableStandardCategories(this.SelectedPriceTableYears.Value.Year, this.SelectedPriceTableYears.Value.Month, this.SelectedPriceTableYears.Value.Revision, this.SelectedPriceTableOrdererCategory.Value.Key);
            if (res.Count == 0)
            {
                this.PriceTableStandardCategories.Value = null;
                return;
            }
            this.PriceTableStandardCategories.Value = res.Select(x => new KeyValueListViewModel(x.PriceTableStandardCategoryCode, x.PriceTableStandardCategoryName)).ToList();
        }


        #region INavigationAware members

        /// <summary>
        /// Returning true makes Prism reuse this instance whenever navigation targets its view, so
        /// selections persist while KeepAlive is true.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
        #endregion
    }
}
