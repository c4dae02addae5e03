/*
 * Drives an Excel import page in a Prism region. The user picks a machine-operation
 * year/month/revision, then an orderer category, then a standard category, chooses an Excel file
 * and an Excel version, and runs a model load with those values. The selections cascade: changing
 * the year clears both category lists and reloads orderer categories, and changing the orderer
 * category clears and reloads standard categories. Execution is enabled only when every input is
 * present. Success or any exception is reported in a message box, and Return navigates back to the
 * main menu.
 */
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
namespace Privizo.MasterMaintenance.Pages.GiveExpenseKindAggregateToMachineOperation.ViewModels
{
    internal class GiveExpenseKindAggregateToMachineOperationViewModel : IRegionMemberLifetime, INavigationAware
    {
        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// True keeps this instance in the region while the user is on another view. Return sets it
        /// to false so the instance is released on leaving.
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        public ReactiveCommand ReferenceExcelFileGiveExpenseKindAggregateToMachineOperationCommand { get; private set; }

        public ReactiveCommand ReturnCommand { get; private set; }

        public ReactiveCommand ExecuteCommand { get; private set; }


        /// <summary>
        /// Each entry holds a year, month and revision triple. The list is filled once, from the
        /// constructor, and is never cleared.
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> MachineOperationYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        public ReactiveProperty<YearsListViewModel> SelectedMachineOperationYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        public ReactiveProperty<List<KeyValueListViewModel>> MachineOperationOrdererCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedMachineOperationOrdererCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        public ReactiveProperty<List<KeyValueListViewModel>> MachineOperationStandardCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedMachineOperationStandardCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        public ReactiveProperty<PathListViewModel> GiveExpenseKindAggregateToMachineOperationPath { get; private set; } = new ReactiveProperty<PathListViewModel>();

        public ExcelVersionViewModel<MachineOperationToExpenseKindAggregateExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<MachineOperationToExpenseKindAggregateExcelVersion>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="regionManager"></param>
        public GiveExpenseKindAggregateToMachineOperationViewModel(IRegionManager regionManager)
        {
            RegionManager = regionManager;

            ReferenceExcelFileGiveExpenseKindAggregateToMachineOperationCommand = new ReactiveCommand();
            ReferenceExcelFileGiveExpenseKindAggregateToMachineOperationCommand.Subscribe(_ => ReferenceExcelFileGiveExpenseKindAggregateToMachineOperation());

            ReturnCommand = new ReactiveCommand();
            ReturnCommand.Subscribe(_ => Return());

            // The command can execute only when all five conditions are true. For example, with a
            // year and both categories chosen but an empty path, the path condition is false and
            // the command stays disabled.
            ExecuteCommand = new[] {
                SelectedMachineOperationYears.Select(x=>x!=null),
                SelectedMachineOperationOrdererCategory.Select(x=>x!=null),
                SelectedMachineOperationStandardCategory.Select(x=>x!=null),
                GiveExpenseKindAggregateToMachineOperationPath.Select(x=>x!=null && !string.IsNullOrEmpty(x.Path)),
                ExcelVersion.RpIsPrepared.Select(x=>x)
            }.CombineLatest(x => x.All(y => y))
                .ToReactiveCommand();
            ExecuteCommand.Subscribe(_ => Execute());

            // The handlers do not check the property name, so any change notification from these
            // properties triggers a reset and reload.
            SelectedMachineOperationYears.PropertyChanged += SelectedMachineOperationYears_PropertyChanged;
            SelectedMachineOperationOrdererCategory.PropertyChanged += SelectedMachineOperationOrdererCategory_PropertyChanged;

            // Only the year list is loaded up front; the category lists stay empty until a year is
            // selected.
            GetMachineOperationYears();
        }
        /// <summary>
        /// Detaches the cascade handlers attached in the constructor.
        /// </summary>
        ~GiveExpenseKindAggregateToMachineOperationViewModel()
        {
            SelectedMachineOperationYears.PropertyChanged -= SelectedMachineOperationYears_PropertyChanged;
            SelectedMachineOperationOrdererCategory.PropertyChanged -= SelectedMachineOperationOrdererCategory_PropertyChanged;
        }

        /// <summary>
        /// Clears the downstream lists and selections before reloading, so a category from the old
        /// year is never paired with the new year. Clearing the orderer selection may also raise
        /// its own handler; that handler's standard-category reload then returns early because no
        /// orderer is selected.
        /// </summary>
        private void SelectedMachineOperationYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            MachineOperationOrdererCategories.Value = default;
            SelectedMachineOperationOrdererCategory.Value = default;

            MachineOperationStandardCategories.Value = default;
            SelectedMachineOperationStandardCategory.Value = default;

            // Returns without loading when the year selection has been cleared.
            GetMachineOperationOrdererCategories();
        }


        /// <summary>
        /// Clearing the standard selection here disables the execute command until a standard
        /// category valid for the new orderer is chosen.
        /// </summary>
        private void SelectedMachineOperationOrdererCategory_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            MachineOperationStandardCategories.Value = default;
            SelectedMachineOperationStandardCategory.Value = default;

            GetMachineOperationStandardCategories();
        }

        /// <summary>
        /// Excelファイル「経費区分別集計表転送」を参照
        /// </summary>
        private void ReferenceExcelFileGiveExpenseKindAggregateToMachineOperation()
        {
            //ダイアログのインスタンスを生成
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();

            //ファイルの種類を設定
            ofd.Title = "ファイル選択";
            // The start folder comes from the shared Excel configuration singleton.
            ofd.InitialDirectory = Configurations.ExcelConfiguration.GetInstance().InitialDirectory;
            // Filter indexes are 1-based, so 1 selects the .xlsx filter first.
            ofd.FilterIndex = 1;
            ofd.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";

            // 複数ファイルの同時選択
            ofd.Multiselect = false;

            //ダイアログを表示する
            bool? result = ofd.ShowDialog();

            // ShowDialog returns a nullable bool, and only true means a file was chosen. On
            // cancel, the previously chosen path is kept.
            if (result == true)
            {
                GiveExpenseKindAggregateToMachineOperationPath.Value = new PathListViewModel(ofd.FileName);
            }
        }



        /// <summary>
        /// 帰還
        /// </summary>
        private void Return()
        {
            //画面から離れた時にプロセスが使用していたメモリを解放するためKeepAliveをfalseにする
            KeepAlive = false;

            // Navigates by the view's type name, so the main menu view must be registered under
            // that name.
            RegionManager.RequestNavigate("MainRegion", nameof(MainMenu.Views.MainMenuView));
        }

        /// <summary>
        /// 実行
        /// </summary>
        private void Execute()
        {
            // Exceptions from building the elements or from Load are all caught here and shown as
            // their message text, so a failed import never leaves this method.
            try
            {
                // The selected values are dereferenced without null checks. This relies on the
                // execute command being enabled only when all of them are set.
                new Models.LoadMachineOperationToExpenseKindAggregateModel(
                    new Elements.FilePathElement(GiveExpenseKindAggregateToMachineOperationPath.Value.Path),
                    ExcelVersion.GetVersion(),
                    new Elements.MachineOperationYearElement(SelectedMachineOperationYears.Value.Year),
                    new Elements.MachineOperationMonthElement(SelectedMachineOperationYears.Value.Month),
                    new Elements.MachineOperationRevisionElement(SelectedMachineOperationYears.Value.Revision),
                    new Elements.MachineOperationOrdererCategoryCodeElement(SelectedMachineOperationOrdererCategory.Value.Key),
                    new Elements.MachineOperationStandardCategoryCodeElement(SelectedMachineOperationStandardCategory.Value.Key)).Load();

                Windows.MessageBox.Views.MessageBoxView view = new Windows.MessageBox.Views.MessageBoxView("Privizo", "正常に終了しました");
                view.ShowDialog();
            }
            catch (Exception ex)
            {
                Windows.MessageBox.Views.MessageBoxView view = new Windows.MessageBox.Views.MessageBoxView("Privizo", ex.Message);
                view.ShowDialog();
            }
        }

        /// <summary>
        /// Projects each model row into a list item that keeps year, month and revision together.
        /// The cascading queries read these values back.
        /// </summary>
        private void GetMachineOperationYears()
        {
            var model = new Models.MachineOperationModel();
            MachineOperationYears.Value = model.GetMachineOperationYears()
                .Select(x => new YearsListViewModel(x.MachineOperationYear, x.MachineOperationMonth, x.MachineOperationRevision)).ToList();
        }

        /// <summary>
        /// Orderer categories are scoped to the selected year, month and revision.
        /// </summary>
        private void GetMachineOperationOrdererCategories()
        {
            if (SelectedMachineOperationYears.Value == null)
            {
                return;
            }
            var model = new Models.MachineOperationModel();
            MachineOperationOrdererCategories.Value = model.GetMachineOperationOrdererCategories(SelectedMachineOperationYears.Value.Year, SelectedMachineOperationYears.Value.Month, SelectedMachineOperationYears.Value.Revision)
                .Select(x => new KeyValueListViewModel(x.MachineOperationOrdererCategoryCode, x.MachineOperationOrdererCategoryName)).ToList();
        }

        /// <summary>
        /// Both guards are needed because the standard-category query uses the year triple and the
        /// orderer key together.
        /// </summary>
        private void GetMachineOperationStandardCategories()
        {
            if (SelectedMachineOperationYears.Value == null)
            {
                return;
            }

            if (SelectedMachineOperationOrdererCategory.Value == null)
            {
                return;
            }

            var model = new Models.MachineOperationModel();
            MachineOperationStandardCategories.Value = model.GetMachineOperationStandardCategories(SelectedMachineOperationYears.Value.Year, SelectedMachineOperationYears.Value.Month, SelectedMachineOperationYears.Value.Revision, SelectedMachineOperationOrdererCategory.Value.Key)
                .Select(x => new KeyValueListViewModel(x.MachineOperationStandardCategoryCode, x.MachineOperationStandardCategoryName)).ToList();
        }


        /// <summary>
        /// Always true, so navigating to this view reuses the existing instance while KeepAlive
        /// holds, instead of creating a new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
