/*
 * Imports an Excel workbook of corrections into a yardstick the user picks through three chained
 * selections: a year, month and revision entry, then an orderer category, then a standard
 * category. Each change clears the lists below it and reloads them from a new YardstickModel. The
 * execute command is enabled only when all three are chosen, a non-empty file path is set and the
 * Excel version reports prepared. On execute, the values go to LoadYardstickToCorrectionModel.
 * Return clears KeepAlive and navigates MainRegion back to MainMenuView.
 */
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.Elements;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using Privizo.MariaDB.DBEntities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using Privizo.MasterMaintenance.Entities;
using Privizo.MasterMaintenance.ExcelVersions;

namespace Privizo.MasterMaintenance.Pages.GiveCorrectionToYardstick.ViewModels
{
    internal class GiveCorrectionToYardstickViewModel : IRegionMemberLifetime, INavigationAware
    {
        /// <summary>
        /// While true, Prism keeps this instance in the region after navigating away; Return sets
        /// it to false first so the page is dropped when leaving.
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// Filled once in the constructor; the two category lists below stay null until the entries
        /// above them are selected.
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> YardstickYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();

        public ReactiveProperty<YearsListViewModel> SelectedYardstickYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        public ReactiveProperty<List<KeyValueListViewModel>> YardstickOrdererCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        public ReactiveProperty<KeyValueListViewModel> SelectedYardstickOrdererCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        public ReactiveProperty<List<KeyValueListViewModel>> YardstickStandardCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        public ReactiveProperty<KeyValueListViewModel> SelectedYardstickStandardCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>
        /// Null until a file is chosen in the dialog; cancelling the dialog leaves the previous
        /// path in place.
        /// </summary>
        public ReactiveProperty<PathListViewModel> GiveCorrectionToYardstickPath { get; private set; } = new ReactiveProperty<PathListViewModel>();

        public ExcelVersionViewModel<YardstickToCorrectionExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<YardstickToCorrectionExcelVersion>();

        public ReactiveCommand ReferenceExcelFileGiveCorrectionToYardstickCommand { get; private set; }

        public ReactiveCommand ReturnCommand { get; private set; }

        public ReactiveCommand ExecuteCommand { get; private set; }

        public GiveCorrectionToYardstickViewModel(IRegionManager regionManager)
        {
            this.RegionManager = regionManager;

            this.ReferenceExcelFileGiveCorrectionToYardstickCommand = new ReactiveCommand();
            this.ReferenceExcelFileGiveCorrectionToYardstickCommand.Subscribe(_ => this.ReferenceExcelFileGiveCorrectionToYardstick());

            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => this.Return());

            // CombineLatest emits only once every source has a value, and ReactiveProperty
            // supplies its current value on subscription, so the command starts out disabled. For
            // example, with year and both categories chosen but an empty path, the fourth flag is
            // false and the command stays disabled.
            this.ExecuteCommand = this.SelectedYardstickYears.Select(x => x != null)
                .CombineLatest(
                    this.SelectedYardstickOrdererCategory.Select(x => x != null),
                    this.SelectedYardstickStandardCategory.Select(x => x != null),
                    this.GiveCorrectionToYardstickPath.Select(x => x != null && string.IsNullOrEmpty(x.Path) == false),
                    this.ExcelVersion.RpIsPrepared.Select(x => x),
                    (a, b, c, d, e) => a && b && c && d && e)
                .ToReactiveCommand();
            this.ExecuteCommand.Subscribe(_ => this.Execute());

            // Only the year and orderer selections cascade; a change to the standard category only
            // affects the execute condition.
            this.SelectedYardstickYears.PropertyChanged += SelectedYardstickYears_PropertyChanged;
            this.SelectedYardstickOrdererCategory.PropertyChanged += SelectedYardstickOrdererCategory_PropertyChanged;

            this.GetYardstickYears();
        }

        /// <summary>
        /// Detaches the two handlers attached in the constructor.
        /// </summary>
        ~GiveCorrectionToYardstickViewModel()
        {
            this.SelectedYardstickYears.PropertyChanged -= SelectedYardstickYears_PropertyChanged;
            this.SelectedYardstickOrdererCategory.PropertyChanged -= SelectedYardstickOrdererCategory_PropertyChanged;
        }

        private void SelectedYardstickYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Downstream lists and selections are cleared before reloading so that no category
            // from the previous year stays selected. Nulling the orderer selection also fires its
            // handler, whose standard-category reload returns early because the orderer is now
            // null.
            this.YardstickOrdererCategories.Value = null;
            this.SelectedYardstickOrdererCategory.Value = null;
            this.YardstickStandardCategories.Value = null;
            this.SelectedYardstickStandardCategory.Value = null;

            // Returns without loading when the year selection itself was cleared to null.
            this.GetYardstickOrdererCategories();
        }

        private void SelectedYardstickOrdererCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.YardstickStandardCategories.Value = null;
            this.SelectedYardstickStandardCategory.Value = null;

            this.GetYardstickStandardCategories();
        }

        private void ReferenceExcelFileGiveCorrectionToYardstick()
        {
            var openFileDialog = new OpenFileDialog();

            openFileDialog.Title = "ファイル選択";
            openFileDialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            // FilterIndex is 1-based, so the dialog opens with the .xlsx filter active.
            openFileDialog.FilterIndex = 1;
            openFileDialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            openFileDialog.Multiselect = false;

            // ShowDialog returns a nullable bool; only an explicit true, meaning the user
            // confirmed a file, replaces the path.
            if (openFileDialog.ShowDialog() == true)
            {
                this.GiveCorrectionToYardstickPath.Value = new PathListViewModel(openFileDialog.FileName);
            }
        }

        private void Return()
        {
            this.KeepAlive = false;
            this.RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        private void Execute()
        {
            try
            {
                // Dereferences every selection and the path without null checks, relying on the
                // execute command being enabled only when all of them are set.
                var model = new LoadYardstickToCorrectionModel(
                    new FilePathElement(this.GiveCorrectionToYardstickPath.Value.Path),
                    this.ExcelVersion.GetVersion(),
                    new YardstickYearElement(this.SelectedYardstickYears.Value.Year),
                    new YardstickMonthElement(this.SelectedYardstickYears.Value.Month),
                    new YardstickRevisionElement(this.SelectedYardstickYears.Value.Revision),
                    new YardstickOrdererCategoryCodeElement(this.SelectedYardstickOrdererCategory.Value.Key),
                    new YardstickStandardCategoryCodeElement(this.SelectedYardstickStandardCategory.Value.Key)
                    );
                model.Load();

                // Shown only after Load returns without throwing. Any exception from building the
                // model or loading is caught below, and its message is shown instead.
                var window = new MessageBoxView("Privizo", "正常に終了しました");
                window.ShowDialog();
            }
            catch (System.Exception ex)
            {
                var window = new MessageBoxView("Privizo", ex.Message);
                window.ShowDialog();
            }
        }

        private void GetYardstickYears()
        {
            // Each row's year, month and revision are wrapped in a YearsListViewModel for the
            // first selector.
            var model = new YardstickModel();
            this.YardstickYears.Value = model.GetYardstickYears().Select(x => new YearsListViewModel(x.YardstickYear, x.YardstickMonth, x.YardstickRevision)).ToList();
        }

        private void GetYardstickOrdererCategories()
        {
            // Guards against the cascade calling this after the year selection was set to null.
            if (this.SelectedYardstickYears.Value == null)
            {
                return;
            }

            var model = new YardstickModel();
            // The orderer categories depend on the full year, month and revision triple of the
            // selected entry.
            this.YardstickOrdererCategories.Value = model.GetYardstickOrdererCategories(
                    this.SelectedYardstickYears.Value.Year,
                    this.SelectedYardstickYears.Value.Month,
                    this.SelectedYardstickYears.Value.Revision
                )
                .Select(x => new KeyValueListViewModel(x.YardstickOrdererCategoryCode, x.YardstickOrdererCategoryName)).ToList();
        }

        private void GetYardstickStandardCategories()
        {
            if (this.SelectedYardstickYears.Value == null)
            {
                return;
            }

            // Both upstream selections are required because the standard-category query is keyed
            // by the year triple plus the orderer category key.
            if (this.SelectedYardstickOrdererCategory.Value == null)
            {
                return;
            }

            var model = new YardstickModel();
            this.YardstickStandardCategories.Value = model.GetYardstickStandardCategories(
                    this.SelectedYardstickYears.Value.Year,
                    this.SelectedYardstickYears.Value.Month,
                    this.SelectedYardstickYears.Value.Revision,
                    this.SelectedYardstickOrdererCategory.Value.Key
                )
                .Select(x => new KeyValueListViewModel(x.YardstickStandardCategoryCode, x.YardstickStandardCategoryName)).ToList();
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this kept-alive instance for navigation to this view
            // instead of creating a new one.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Nothing is reset on arrival, so earlier selections and the chosen path remain while the
        /// instance is kept alive.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
