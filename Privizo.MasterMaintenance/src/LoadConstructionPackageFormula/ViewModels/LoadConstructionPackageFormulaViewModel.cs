/*
 * Drives a load screen where the user picks a construction package year and revision, then an
 * orderer category, then a standard category, lists Excel files and loads formulas from them
 * through LoadConstructionPackageFormulaModel. The selections form a cascade: each selection's
 * PropertyChanged handler clears every list and selection below it, then fetches the next list
 * from ConstructionPackageModel using all the selections above it. The file list is kept apart
 * from the cascade and is changed only by the reference and exclude commands, each of which
 * assigns a newly built list. ExecuteCommand is enabled only when the three selections, a
 * non-empty file list and ExcelVersion's RpIsPrepared are all in place. Return turns off KeepAlive
 * and sends the main region back to the main menu.
 */
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;

namespace Privizo.MasterMaintenance.Pages.LoadConstructionPackageFormula.ViewModels
{
    internal class LoadConstructionPackageFormulaViewModel : IRegionMemberLifetime, INavigationAware
    {
        public IRegionManager RegionManager { get; set; } = null;

        /// <summary>
        /// Prism reads KeepAlive when the page is navigated away from: while true, the view stays
        /// in the region with its selections and file list, and Return sets it false so the region
        /// drops it.
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        public ReactiveProperty<List<YearsListViewModel>> ConstructionPackageYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        public ReactiveProperty<YearsListViewModel> SelectedConstructionPackageYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> ConstructionPackageOrdererCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedConstructionPackageOrdererCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> ConstructionPackageStandardCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedConstructionPackageStandardCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> ConstructionPackageFormulas { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        /// <summary>
        /// The file list is only ever replaced by assigning Value, never changed in place, because
        /// the command enable states below react to Value assignments.
        /// </summary>
        public ReactiveProperty<List<PathListViewModel>> ConstructionPackageFormulaFilePaths { get; private set; } = new ReactiveProperty<List<PathListViewModel>>();
        public ExcelVersionViewModel<ExcelVersions.ConstructionPackageFormulaExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<ExcelVersions.ConstructionPackageFormulaExcelVersion>();

        public ReactiveCommand ReferenceExcelFileConstructionPackageFormulaCommand { get; private set; } = null;
        public ReactiveCommand ExcludeExcelFileConstructionPackageFormulaCommand { get; private set; } = null;
        public ReactiveCommand ReturnCommand { get; private set; } = null;
        public ReactiveCommand ExecuteCommand { get; private set; } = null;

        public LoadConstructionPackageFormulaViewModel(IRegionManager regionManager)
        {
            RegionManager = regionManager;

            ReferenceExcelFileConstructionPackageFormulaCommand = new ReactiveCommand();
            ReferenceExcelFileConstructionPackageFormulaCommand.Subscribe(_ => ReferenceExcelFileConstructionPackageFormula());

            // Enabled only while the file list is non-null and has at least one entry, so the
            // exclude handler can walk the list without a null check.
            ExcludeExcelFileConstructionPackageFormulaCommand = ConstructionPackageFormulaFilePaths.Select(x => x != null && x.Count > 0).ToReactiveCommand();
            ExcludeExcelFileConstructionPackageFormulaCommand.Subscribe(_ => ExcludeExcelFileConstructionPackageFormula());

            ReturnCommand = new ReactiveCommand();
            ReturnCommand.Subscribe(_ => Return());

            // Combines five boolean streams and enables Execute only when all are true; for
            // example, with a year, both categories and two files chosen but RpIsPrepared false,
            // the command stays disabled.
            ExecuteCommand = SelectedConstructionPackageYears.Select(x => x != null)
                                                          .CombineLatest(SelectedConstructionPackageOrdererCategory.Select(x => x != null),
                                                                         SelectedConstructionPackageStandardCategory.Select(x => x != null),
                                                                         ConstructionPackageFormulaFilePaths.Select(x => x != null && x.Count > 0),
                                                                         ExcelVersion.RpIsPrepared.Select(x => x),
                                                          (w, x, y, z, e) => w && x && y && z && e
                                                   )
                                                   .ToReactiveCommand();
            ExecuteCommand.Subscribe(_ => Execute());

            // These handlers run when a selection's Value changes and drive the cascade that loads
            // the next list.
            SelectedConstructionPackageYears.PropertyChanged += SelectedConstructionPackageYears_PropertyChanged;
            SelectedConstructionPackageOrdererCategory.PropertyChanged += SelectedConstructionPackageOrdererCategory_PropertyChanged;
            SelectedConstructionPackageStandardCategory.PropertyChanged += SelectedConstructionPackageStandardCategory_PropertyChanged;

            // Only the year list is loaded up front; the other lists stay null until a selection
            // above them is made.
            GetConstructionPackageYears();
        }

        ~LoadConstructionPackageFormulaViewModel()
        {
            SelectedConstructionPackageYears.PropertyChanged -= SelectedConstructionPackageYears_PropertyChanged;
            SelectedConstructionPackageOrdererCategory.PropertyChanged -= SelectedConstructionPackageOrdererCategory_PropertyChanged;
                SelectedConstructionPackageStandardCategory.PropertyChanged -= SelectedConstructionPackageStandardCategory_PropertyChanged;
        }

        /// <summary>
        /// When the cleared orderer selection actually changes, the orderer handler also runs; its
        /// fetch then returns early because no orderer is selected.
        /// </summary>
        private void SelectedConstructionPackageYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // ConstructionPackageYears 以降のすべてのListを初期化する

            ConstructionPackageOrdererCategories.Value = null;
            SelectedConstructionPackageOrdererCategory.Value = null;

            ConstructionPackageStandardCategories.Value = null;
            SelectedConstructionPackageStandardCategory.Value = null;

            // The file list and Excel version are left as they are, so chosen files survive a
            // change of year or category.
            ConstructionPackageFormulas.Value = null;

            // 発注者区分の取得
            GetConstructionPackageOrdererCategories();
        }

        /// <summary>
        /// Same cascade one level down: clears the standard category and formula list, then reloads
        /// standard categories for the new orderer.
        /// </summary>
        private void SelectedConstructionPackageOrdererCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // ConstructionPackageOrdererCategories 以降のすべてのListを初期化する

            ConstructionPackageStandardCategories.Value = null;
            SelectedConstructionPackageStandardCategory.Value = null;

            ConstructionPackageFormulas.Value = null;

            GetConstructionPackageStandardCategories();
        }

        /// <summary>
        /// Clears the formula list and reloads it for the newly chosen standard category.
        /// </summary>
        private void SelectedConstructionPackageStandardCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // ConstructionPackageStandardCategories 以降のすべてのListを初期化する
            ConstructionPackageFormulas.Value = null;

            GetConstructionPackageFormulaTypes();
        }

        private void GetConstructionPackageYears()
        {
            var result = new ConstructionPackageModel();
            // Builds one list entry per year, month and revision triple returned by the model.
            ConstructionPackageYears.Value = result.GetConstructionPackageYears().Select(x => new YearsListViewModel(x.ConstructionPackageYear, x.ConstructionPackageMonth, x.ConstructionPackageRevision)).ToList();
        }

        private void GetConstructionPackageOrdererCategories()
        {
            // Guards against the null the cascade writes into the selection, so clearing never
            // triggers a query.
            if (SelectedConstructionPackageYears.Value == null)
            {
                return;
            }

            var result = new ConstructionPackageModel();
            ConstructionPackageOrdererCategories.Value = result.GetConstructionPackageOrdererCategories(SelectedConstructionPackageYears.Value.Year, SelectedConstructionPackageYears.Value.Month, SelectedConstructionPackageYears.Value.Revision).Select(x => new KeyValueListViewModel(x.ConstructionPackageOrdererCategoryCode, x.ConstructionPackageOrdererCategoryName)).ToList();
        }

        private void GetConstructionPackageStandardCategories()
        {
            if (SelectedConstructionPackageYears.Value == null)
            {
                return;
            }
            if (SelectedConstructionPackageOrdererCategory.Value == null)
            {
                return;
            }

            var result = new ConstructionPackageModel();
            // The standard category query is narrowed by the selected year triple plus the
            // orderer's Key.
            ConstructionPackageStandardCategories.Value = result.GetConstructionPackageStandardCategories(SelectedConstructionPackageYears.Value.Year, SelectedConstructionPackageYears.Value.Month, SelectedConstructionPackageYears.Value.Revision, SelectedConstructionPackageOrdererCategory.Value.Key).Select(x => new KeyValueListViewModel(x.ConstructionPackageStandardCategoryCode, x.ConstructionPackageStandardCategoryName)).ToList();
        }

        private void GetConstructionPackageFormulaTypes()
        {
            if (SelectedConstructionPackageYears.Value == null)
            {
                return;
            }
            if (SelectedConstructionPackageOrdererCategory.Value == null)
            {
                return;
            }
            if (SelectedConstructionPackageStandardCategory.Value == null)
            {
                return;
            }

            var result = new ConstructionPackageModel();
            // Uses the formula type, converted to a string, as the entry's key and its name as the
            // display text.
            ConstructionPackageFormulas.Value = result.GetConstructionPackageFormulaTypes(SelectedConstructionPackageYears.Value.Year, SelectedConstructionPackageYears.Value.Month, SelectedConstructionPackageYears.Value.Revision, SelectedConstructionPackageOrdererCategory.Value.Key, SelectedConstructionPackageStandardCategory.Value.Key).Select(x => new KeyValueListViewModel(x.FormulaType.ToString(), x.FormulaTypeName)).ToList();
        }

        private void ReferenceExcelFileConstructionPackageFormula()
        {
            // Multiselect lets several files be added at once; FilterIndex 1 selects the first
            // filter, the .xlsx one.
            var dialog = new OpenFileDialog
            {
                Title = "ファイル選択",
                InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory,
                FilterIndex = 1,
                Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
                Multiselect = true
            };
            if (dialog.ShowDialog() == true)
            {
                // Copies the existing paths and appends the new ones; paths are not compared, so
                // choosing an already listed file adds a second entry.
                var before = new List<PathListViewModel>();
                if (ConstructionPackageFormulaFilePaths.Value != null)
                {
                    foreach (var x in ConstructionPackageFormulaFilePaths.Value)
                    {
                        before.Add(new PathListViewModel(x.Path));
                    }
                }
                foreach (var x in dialog.FileNames)
                {
                    before.Add(new PathListViewModel(x));
                }

                // Assigning a new list raises the change that re-evaluates both the exclude and
                // execute commands.
                ConstructionPackageFormulaFilePaths.Value = before;
            }
        }

        private void ExcludeExcelFileConstructionPackageFormula()
        {
            // 選択ファイルをすべて削除
            var before = new List<PathListViewModel>();
            // Keeps only unselected entries; for example, with three files of which two are
            // selected, the new list holds one entry, and an empty result disables both commands.
            foreach (var x in ConstructionPackageFormulaFilePaths.Value)
            {
                if (!x.IsSelected)
                {
                    before.Add(x);
                }
            }

            ConstructionPackageFormulaFilePaths.Value = before;
        }

        private void Return()
        {
            KeepAlive = false;
            // Navigates the region named "MainRegion" to "MainMenuView".
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        /// <summary>
        /// Every value dereferenced here is non-null because ExecuteCommand is enabled only when
        /// all selections and a non-empty file list exist.
        /// </summary>
        private void Execute()
        {
            try
            {
                var model = new LoadConstructionPackageFormulaModel();
                // Passes the selected year triple, both category keys, the listed paths in order,
                // the chosen Excel version and the current management user's code.
                model.Load(SelectedConstructionPackageYears.Value.Year, SelectedConstructionPackageYears.Value.Month, SelectedConstructionPackageYears.Value.Revision,
                           SelectedConstructionPackageOrdererCategory.Value.Key, SelectedConstructionPackageStandardCategory.Value.Key,
                           ConstructionPackageFormulaFilePaths.Value.Select(x => x.Path).ToList(),
                           ExcelVersion.GetVersion(),
                           DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);
                // Reloads the formula types after a load so the list reflects what was just
                // stored.
                GetConstructionPackageFormulaTypes();

                var messageBox = new MessageBoxView("Privizo", "正常に終了しました");
                messageBox.ShowDialog();
            }
            catch (System.Exception ex)
            {
                var messageBox = new MessageBoxView("Privizo", ex.Message);
                messageBox.ShowDialog();
            }
        }

        /// <summary>
        /// Returning true lets Prism reuse this same instance whenever the page is navigated to
        /// again.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
