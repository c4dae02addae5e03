/*
 * View model for a screen that loads a chosen Excel file as corrections to machine operation data
 * for a selected period and category pair. The selections cascade: choosing a year entry clears
 * everything below it and reloads orderer categories, and choosing an orderer category clears and
 * reloads standard categories. Each list is fetched through a new MachineOperationModel.
 * ExecuteCommand follows the combined state of the three selections, the file path and
 * ExcelVersion's prepared flag. When run, it hands these values to
 * LoadMachineOperationToCorrectionModel and reports the outcome in a message box.
 */
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.Elements;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;

namespace Privizo.MasterMaintenance.Pages.GiveCorrectionToMachineOperation.ViewModels
{
    internal class GiveCorrectionToMachineOperationViewModel : IRegionMemberLifetime, INavigationAware
    {
        public IRegionManager RegionManager { get; set; }

        public ReactiveCommand ReferenceExcelFileGiveCorrectionToMachineOperationCommand { private set; get; }
        public ReactiveCommand ReturnCommand { private set; get; }
        public ReactiveCommand ExecuteCommand { private set; get; }

        /// <summary>
        /// While true, the region keeps this instance, so selections survive navigating away.
        /// Return sets it to false so the view is dropped when leaving.
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        /// <summary>
        /// Each entry carries year, month and revision together, so one selection fixes all three
        /// values used by the category queries and by Execute.
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> MachineOperationYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        public ReactiveProperty<YearsListViewModel> SelectedMachineOperationYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> MachineOperationOrdererCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedMachineOperationOrdererCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> MachineOperationStandardCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedMachineOperationStandardCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>
        /// Stays null until a file is confirmed in the dialog, and a null value keeps
        /// ExecuteCommand disabled.
        /// </summary>
        public ReactiveProperty<PathListViewModel> GiveCorrectionToMachineOperationPath { get; private set; } = new ReactiveProperty<PathListViewModel>();

        public ExcelVersionViewModel<MachineOperationToCorrectionExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<MachineOperationToCorrectionExcelVersion>();

        public GiveCorrectionToMachineOperationViewModel(IRegionManager regionManager)
        {
            RegionManager = regionManager;

            ReferenceExcelFileGiveCorrectionToMachineOperationCommand = new ReactiveCommand();
            ReferenceExcelFileGiveCorrectionToMachineOperationCommand.Subscribe(_ => ReferenceExcelFileGiveCorrectionToMachineOperation());

            ReturnCommand = new ReactiveCommand();
            ReturnCommand.Subscribe(_ => Return());

            // The five bool flags are ANDed, so one missing input disables the command. For
            // example, a path entry whose Path is empty gives false even when all three selections
            // are set. initialValue true only covers the time before the combined stream first
            // emits.
            ExecuteCommand = SelectedMachineOperationYears
                .Select(x => x != null)
                .CombineLatest(
                    SelectedMachineOperationOrdererCategory.Select(x => x != null),
                    SelectedMachineOperationStandardCategory.Select(x => x != null),
                    GiveCorrectionToMachineOperationPath.Select(x => x != null && !String.IsNullOrEmpty(x.Path)),
                    ExcelVersion.RpIsPrepared.Select(x => x),
                    (a, b, c, d, e) => a & b & c & d & e)
                .ToReactiveCommand(initialValue: true);
            ExecuteCommand.Subscribe(_ => Execute());

            // The handlers run whenever Value is replaced, including when the cascade itself
            // resets a selection to null.
            SelectedMachineOperationYears.PropertyChanged += SelectedMachineOperationYears_PropertyChanged;
            SelectedMachineOperationOrdererCategory.PropertyChanged += SelectedMachineOperationOrdererCategory_PropertyChanged;

            // Only the year list is loaded up front; the category lists stay null until a year and
            // then an orderer category are chosen.
            GetMachineOperationYears();
        }

        /// <summary>
        /// The finalizer detaches the handlers added in the constructor.
        /// </summary>
        ~GiveCorrectionToMachineOperationViewModel()
        {
            SelectedMachineOperationYears.PropertyChanged -= SelectedMachineOperationYears_PropertyChanged;
            SelectedMachineOperationOrdererCategory.PropertyChanged -= SelectedMachineOperationOrdererCategory_PropertyChanged;
        }

        /// <summary>
        /// If an orderer category was selected, setting it to null also fires its own handler. That
        /// handler clears the standard lists and then stops early because the orderer is null. The
        /// standard lists are cleared here as well, so they are empty either way.
        /// </summary>
        private void SelectedMachineOperationYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MachineOperationOrdererCategories.Value = null;
            SelectedMachineOperationOrdererCategory.Value = null;
            MachineOperationStandardCategories.Value = null;
            SelectedMachineOperationStandardCategory.Value = null;

            // When the year selection was itself cleared to null, this returns without loading,
            // leaving the orderer list null.
            GetMachineOperationOrdererCategories();
        }

        /// <summary>
        /// Fires on every change, including being reset to null by the year handler. In that case
        /// GetMachineOperationStandardCategories does no query.
        /// </summary>
        private void SelectedMachineOperationOrdererCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MachineOperationStandardCategories.Value = null;
            SelectedMachineOperationStandardCategory.Value = null;

            GetMachineOperationStandardCategories();
        }

        private void ReferenceExcelFileGiveCorrectionToMachineOperation()
        {
            var dialog = new OpenFileDialog();
            dialog.Title = "ファイル選択";
            dialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            dialog.FilterIndex = 1;
            dialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            dialog.Multiselect = false;

            // ShowDialog returns a nullable bool, so comparing with true treats both false and
            // null (cancel) as no choice, and the previous path is kept.
            var result = dialog.ShowDialog();
            if (result == true)
            {
                GiveCorrectionToMachineOperationPath.Value = new PathListViewModel(dialog.FileName);
            }
        }

        private void Return()
        {
            // Must be set before RequestNavigate so the region sees KeepAlive false when this view
            // is deactivated.
            KeepAlive = false;
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        /// <summary>
        /// Relies on ExecuteCommand being enabled only when every selection and the path are
        /// non-null. Any exception thrown while building or loading the model is shown as its
        /// message instead of propagating.
        /// </summary>
        private void Execute()
        {
            try
            {
                var model = new LoadMachineOperationToCorrectionModel(
                    new FilePathElement(GiveCorrectionToMachineOperationPath.Value.Path),
                    ExcelVersion.GetVersion(),
                    new MachineOperationYearElement(SelectedMachineOperationYears.Value.Year),
                    new MachineOperationMonthElement(SelectedMachineOperationYears.Value.Month),
                    new MachineOperationRevisionElement(SelectedMachineOperationYears.Value.Revision),
                    new MachineOperationOrdererCategoryCodeElement(SelectedMachineOperationOrdererCategory.Value.Key),
                    new MachineOperationStandardCategoryCodeElement(SelectedMachineOperationStandardCategory.Value.Key));
                model.Load();

                var msgbox = new MessageBoxView("Privizo", "正常に終了しました");
                msgbox.ShowDialog();
            }
            catch (Exception ex)
            {
                var msgbox = new MessageBoxView("Privizo", ex.Message);
                msgbox.ShowDialog();
            }
        }

        /// <summary>
        /// Each entry is flattened into a YearsListViewModel with year, month and revision. The
        /// orderer and standard queries later pass these back.
        /// </summary>
        private void GetMachineOperationYears()
        {
            var model = new Models.MachineOperationModel();
            MachineOperationYears.Value = model.GetMachineOperationYears().Select(x => new YearsListViewModel(x.MachineOperationYear, x.MachineOperationMonth, x.MachineOperationRevision)).ToList();
        }

        private void GetMachineOperationOrdererCategories()
        {
            // Guards against the null set by the cascade reset, since the query needs all three
            // period values.
            if (SelectedMachineOperationYears.Value == null)
                return;

            var model = new Models.MachineOperationModel();
            MachineOperationOrdererCategories.Value = model.GetMachineOperationOrdererCategories(SelectedMachineOperationYears.Value.Year, SelectedMachineOperationYears.Value.Month, SelectedMachineOperationYears.Value.Revision).Select(x => new KeyValueListViewModel(x.MachineOperationOrdererCategoryCode, x.MachineOperationOrdererCategoryName)).ToList();
        }

        private void GetMachineOperationStandardCategories()
        {
            // Standard categories depend on both the period and the orderer key, so a missing one
            // skips the query and leaves the list null.
            if (SelectedMachineOperationYears.Value == null)
                return;
            if (SelectedMachineOperationOrdererCategory.Value == null)
                return;

            var model = new Models.MachineOperationModel();
            MachineOperationStandardCategories.Value = model.GetMachineOperationStandardCategories(SelectedMachineOperationYears.Value.Year, SelectedMachineOperationYears.Value.Month, SelectedMachineOperationYears.Value.Revision, SelectedMachineOperationOrdererCategory.Value.Key).Select(x => new KeyValueListViewModel(x.MachineOperationStandardCategoryCode, x.MachineOperationStandardCategoryName)).ToList();
        }

        /// <summary>
        /// Returning true lets navigation to this view reuse the kept-alive instance with its
        /// current selections instead of creating a new one.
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
