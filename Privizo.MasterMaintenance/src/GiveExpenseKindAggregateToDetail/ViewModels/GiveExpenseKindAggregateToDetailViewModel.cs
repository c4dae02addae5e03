/*
 * Drives the screen that loads detail rows from a chosen Excel workbook into the expense aggregate
 * for a chosen period. The constructor fills the period list once, wires the file-picker and
 * return commands, and builds the execute command. That command is enabled only while a period is
 * selected, a non-empty path is set and the Excel version reports ready. Execute reads those three
 * shared reactive values, runs the load, and shows either a completion message or the exception's
 * message. Return clears KeepAlive before navigating to the main menu, so Prism can drop this view
 * from the region.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Microsoft.Win32;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.Elements;

namespace Privizo.MasterMaintenance.Pages.GiveExpenseKindAggregateToDetail.ViewModels
{
    class GiveExpenseKindAggregateToDetailViewModel : IRegionMemberLifetime, INavigationAware
    {
        /// <summary>
        /// Starts true so the view and its selections survive navigation away by other routes; only
        /// Return sets it to false.
        /// </summary>
        public bool KeepAlive { get; set; } = true;
        public IRegionManager RegionManager { get; set; }

        //===============================
        // プロパティ
        //===============================

        // ExpenseKindAggregateYears
        public ReactiveProperty<List<YearsListViewModel>> ExpenseKindAggregateYears { get; private set; } 
            = new ReactiveProperty<List<YearsListViewModel>>();  // 経費内訳年度のリスト
        /// <summary>
        /// Null until the user picks an entry; ExecuteCommand stays disabled while it is null,
        /// which lets Execute read Value without a check.
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedExpenseKindAggregateYears { get; private set; }
            = new ReactiveProperty<YearsListViewModel>();  // 選択された経費内訳年度

        // Output Path
        public ReactiveProperty<PathListViewModel> GiveExpenseKindAggregateToDetailPath { get; private set; }
            = new ReactiveProperty<PathListViewModel>();

        // Excel Version
        public ExcelVersionViewModel<DetailToExpenseKindAggregateExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<DetailToExpenseKindAggregateExcelVersion>();


        //===============================
        // コマンド
        //===============================

        // ファイル選択
        public ReactiveCommand ReferenceExcelFileGiveExpenseKindAggregateToDetailCommand { get; private set; }

        // Returnボタンをクリックしたら
        public ReactiveCommand ReturnCommand { get; private set; }

        // 実行ボタンをクリックしたら
        public ReactiveCommand ExecuteCommand { get; private set; }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="regionManager"></param>
        public GiveExpenseKindAggregateToDetailViewModel(IRegionManager regionManager)
        {
            RegionManager = regionManager;

            ReferenceExcelFileGiveExpenseKindAggregateToDetailCommand = new ReactiveCommand();
            ReferenceExcelFileGiveExpenseKindAggregateToDetailCommand.Subscribe(_ => ReferenceExcelFileGiveExpenseKindAggregateToDetail());

            ReturnCommand = new ReactiveCommand();
            ReturnCommand.Subscribe(_ => Return());

            // CombineLatest yields a result only after all three sources have emitted at least
            // once. For example, a chosen period, an empty path and a ready version give true,
            // false and true, so the command is disabled.
            ExecuteCommand = SelectedExpenseKindAggregateYears.Select(x => x != null)
                .CombineLatest(
                    GiveExpenseKindAggregateToDetailPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path))
                    , ExcelVersion.RpIsPrepared.Select(x => x)
                    , (a, b, e) => a && b && e)
                .ToReactiveCommand();
            ExecuteCommand.Subscribe(_ => Execute());

            // Runs last, after the commands are wired, and only once per instance, so periods
            // added later appear only in a newly created view model.
            GetExpenseKindAggregateYears();
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~GiveExpenseKindAggregateToDetailViewModel()
        {
        }



        // Excelファイルを参照する
        private void ReferenceExcelFileGiveExpenseKindAggregateToDetail()
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                Title = "ファイル選択",
                InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory,
                FilterIndex = 1,
                Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
                Multiselect = false,
            };
            // ShowDialog returns bool?, and cancelling or closing the dialog gives false, which
            // leaves the previous path unchanged.
            if (dialog.ShowDialog() == true)
            {
                // Assigning a new object makes the property emit, which re-evaluates the
                // ExecuteCommand condition.
                GiveExpenseKindAggregateToDetailPath.Value = new PathListViewModel(dialog.FileName);
            }
        }

        // Returnボタンをクリックしたら
        private void Return()
        {
            KeepAlive = false;
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }


        // 実行ボタンをクリックしたら
        private void Execute()
        {

            try
            {
                // Year, month and revision all come from the one selected list entry, so they
                // always describe the same period.
                LoadDetailToExpenseKindAggregateModel model = new
                    LoadDetailToExpenseKindAggregateModel(
                        new FilePathElement(GiveExpenseKindAggregateToDetailPath.Value.Path)
                        , ExcelVersion.GetVersion()
                        , new ExpenseKindAggregateYearElement(SelectedExpenseKindAggregateYears.Value.Year)
                        , new ExpenseKindAggregateMonthElement(SelectedExpenseKindAggregateYears.Value.Month)
                        , new ExpenseKindAggregateRevisionElement(SelectedExpenseKindAggregateYears.Value.Revision)
                    );
                model.Load();

                MessageBoxView messageBox = new MessageBoxView("Privizo", "正常に終了しました");
                messageBox.ShowDialog();
            }
            catch (Exception ex)
            {
                // Any failure, whether from building the model or from Load, is only reported;
                // nothing is reset, so the user can correct the input and run again.
                MessageBoxView messageBox = new MessageBoxView("Privizo", ex.Message);
                messageBox.ShowDialog();
            }
        }

        // 経費内訳年度を取得する
        private void GetExpenseKindAggregateYears()
        {
            ExpenseKindAggregateModel model = new ExpenseKindAggregateModel();

            // Maps each period row to a list item holding year, month and revision, and replaces
            // the whole list so bindings receive a new value.
            ExpenseKindAggregateYears.Value = model.GetExpenseKindAggregateYears()
                .Select(x => new YearsListViewModel(x.ExpenseKindAggregateYear, x.ExpenseKindAggregateMonth, x.ExpenseKindAggregateRevision)).ToList();
        }


        #region INavigationAware members

        public bool IsNavigationTarget(Prism.Regions.NavigationContext navigationContext)
        {
            // Always true, so Prism reuses this existing instance whenever navigation targets this
            // view instead of creating another.
            return true;
        }

        #endregion

        #region INavigationAware members

        public void OnNavigatedFrom(Prism.Regions.NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
        }

        #endregion
    }
}
