/*
 * Drives a screen that imports expense-kind categories from an Excel file into a chosen year,
 * month and revision set. The constructor wires each command to a private method and loads the
 * year list. Whenever the selected year entry changes, its categories are re-read, so every action
 * that sets SelectedExpenseKindYears also refreshes ExpenseKindCategories. Execute runs only when
 * a year is selected, a non-empty file path is chosen and the Excel version reports it is
 * prepared; it then runs the load and re-reads the categories. Return turns off KeepAlive before
 * navigating back to the main menu.
 */
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;
using MySql.Data.MySqlClient;
using Prism.Commands;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MariaDB;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.Entities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.CreateYears.Views;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;

namespace Privizo.MasterMaintenance.Pages.LoadExpenseKindCategory.ViewModels
{
    internal class LoadExpenseKindCategoryViewModel : IRegionMemberLifetime, INavigationAware
    {
        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// Prism reads this when the view is navigated away from; it stays true until Return sets
        /// it false.
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        public ReactiveCommand EntryExpenseKindYearsCommand { get; private set; }

        public ReactiveCommand DeleteExpenseKindYearsCommand { get; private set; }

        public ReactiveCommand ReferenceExcelFileExpenseKindCategoryCommand { get; private set; }

        public ReactiveCommand ReturnCommand { get; private set; }

        public ReactiveCommand ExecuteCommand { get; private set; }

        /// <summary>
        /// This list is replaced as a whole on each reload, so entries held from an earlier load
        /// are not the same objects as the current ones.
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> ExpenseKindYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();

        public ReactiveProperty<YearsListViewModel> SelectedExpenseKindYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        public ReactiveProperty<PathListViewModel> ExpenseKindCategoryPath { get; private set; } = new ReactiveProperty<PathListViewModel>();

        public ReactiveProperty<List<KeyValueListViewModel>> ExpenseKindCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>
        /// Supplies the Excel layout version passed to the load and one of the three conditions
        /// that enable ExecuteCommand.
        /// </summary>
        public ExcelVersionViewModel<ExpenseKindCategoryExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<ExpenseKindCategoryExcelVersion>();

        public LoadExpenseKindCategoryViewModel(IRegionManager regionManager)
        {
            this.RegionManager = regionManager;

            this.EntryExpenseKindYearsCommand = new ReactiveCommand();
            this.EntryExpenseKindYearsCommand.Subscribe(_ => this.EntryExpenseKindYears());

            this.DeleteExpenseKindYearsCommand = new ReactiveCommand();
            this.DeleteExpenseKindYearsCommand.Subscribe(_ => this.DeleteExpenseKindYears());

            this.ReferenceExcelFileExpenseKindCategoryCommand = new ReactiveCommand();
            this.ReferenceExcelFileExpenseKindCategoryCommand.Subscribe(_ => this.ReferenceExcelFileExpenseKindCategory());

            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => this.Return());

            // 一部に未入力があると実行不可
            this.ExecuteCommand = Observable
                .CombineLatest(
                    this.SelectedExpenseKindYears.Select(x => x != null),
                    this.ExpenseKindCategoryPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
                    this.ExcelVersion.RpIsPrepared.Select(x => x),
                    (y, z, e) => y && z && e
                )
                .ToReactiveCommand(true);
            // CombineLatest emits only after all three sources have produced a value, so the
            // initial true passed to ToReactiveCommand holds only until then. For example, a
            // selected year with a path of "" gives true, false, true, which disables the command.
            this.ExecuteCommand.Subscribe(_ => this.Execute());

            // SelectedExpenseKindYearsの変更時に費目分類を再取得する
            this.SelectedExpenseKindYears.PropertyChanged += SelectedExpenseKindYears_PropertyChanged;

            // 初期設定
            GetExpenseKindYears();
        }

        ~LoadExpenseKindCategoryViewModel()
        {
            // Detaches the handler that the constructor attached to the selected-year property.
            this.SelectedExpenseKindYears.PropertyChanged -= SelectedExpenseKindYears_PropertyChanged;
        }

        private void SelectedExpenseKindYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GetExpenseKindCategories();
        }

        private void EntryExpenseKindYears()
        {
            var entryExpenseKindYearsView = new CreateYearsView();
            var dialogResult = entryExpenseKindYearsView.ShowDialog();
            // The result is a nullable bool, so a dialog closed by cancel (false) or with no
            // result (null) adds nothing.
            if (dialogResult == true)
            {
                var model = new ExpenseKindModel();
                var year = entryExpenseKindYearsView.cbYears.SelectedValue.ToString();
                var month = entryExpenseKindYearsView.cbMonths.SelectedValue.ToString();
                var dbEntity = new ExpenseKindYearsDBEntity();
                dbEntity.ExpenseKindYear = year;
                dbEntity.ExpenseKindMonth = month;
                // The revision comes from the model for this year and month before the row is
                // written, so it must be read before EntryExpenseKindYears is called.
                dbEntity.ExpenseKindRevision = model.GetExpenseKindYearsMaxRevision(year, month);
                dbEntity.Enabled = true;
                dbEntity.UpdateUserCode = DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode;
                dbEntity.UpdateTimestamp = DateTime.Now;
                model.EntryExpenseKindYears(dbEntity);

                // 再取得
                this.GetExpenseKindYears();
                // The list was just rebuilt, so the new entry is found again by year, month and
                // revision. If nothing matches, Find returns null and the category list is cleared
                // through the change handler.
                this.SelectedExpenseKindYears.Value = this.ExpenseKindYears.Value.Find(x => x.Year == dbEntity.ExpenseKindYear && x.Month == dbEntity.ExpenseKindMonth && x.Revision == dbEntity.ExpenseKindRevision);
            }
        }

        private void DeleteExpenseKindYears()
        {
            // With nothing selected there is no key to delete, so the call ends without touching
            // the database.
            if (this.SelectedExpenseKindYears.Value == null) { return; }

            var model = new ExpenseKindModel();
            model.DeleteExpenseKindYears(this.SelectedExpenseKindYears.Value.Year, this.SelectedExpenseKindYears.Value.Month, this.SelectedExpenseKindYears.Value.Revision);

            // 再取得
            this.GetExpenseKindYears();
            // On an empty list FirstOrDefault yields null, which clears the categories through the
            // change handler.
            this.SelectedExpenseKindYears.Value = this.ExpenseKindYears.Value.FirstOrDefault();
        }

        private void ReferenceExcelFileExpenseKindCategory()
        {
            // インスタンスを生成
            var dialog = new Microsoft.Win32.OpenFileDialog();
            // ファイルダイアログのタイトル
            dialog.Title = "ファイル選択";
            // 初期指定するディレクトリ
            dialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            // ダイアログで最初に表示するファイルの種類を指定
            dialog.FilterIndex = 1;
            // ファイルの種類
            dialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            // 複数選択を不可に
            dialog.Multiselect = false;

            var result = dialog.ShowDialog();

            // Cancelling the dialog leaves the previously chosen path, and so the ExecuteCommand
            // state, unchanged.
            if (result == true)
            {
                ExpenseKindCategoryPath.Value = new PathListViewModel(dialog.FileName);
            }
        }

        private void Return()
        {
            // Setting this before navigating lets Prism remove this view from the region instead
            // of keeping it for reuse.
            this.KeepAlive = false;
            this.RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        private void Execute()
        {
            try
            {
                var model = new LoadExpenseKindCategoryModel();
                // ExecuteCommand can run only when both the selected year and the path are
                // non-null, so these values are not checked again here. The user code and the
                // current time are taken at the moment of the call.
                model.Load(this.SelectedExpenseKindYears.Value.Year, this.SelectedExpenseKindYears.Value.Month, this.SelectedExpenseKindYears.Value.Revision, this.ExpenseKindCategoryPath.Value.Path, this.ExcelVersion.GetVersion(), DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode, DateTime.Now);

                // 再読込
                this.GetExpenseKindCategories();

                // 終了通知
                var message = new MessageBoxView("Privizo", "正常に終了しました");
                message.ShowDialog();
            }
            catch (Exception e)
            {
                // 例外処理
                var message = new MessageBoxView("Privizo", e.Message);
                message.ShowDialog();
            }
        }

        private void GetExpenseKindYears()
        {
            var model = new ExpenseKindModel();
            // Replaces the whole list, but SelectedExpenseKindYears is left as it was, so callers
            // set the selection again afterward.
            this.ExpenseKindYears.Value = model.GetExpenseKindYears().Select(x => new YearsListViewModel(x.ExpenseKindYear, x.ExpenseKindMonth, x.ExpenseKindRevision)).ToList();
        }

        private void GetExpenseKindCategories()
        {
            if (this.SelectedExpenseKindYears.Value == null) { this.ExpenseKindCategories.Value = null; return; }

            var model = new ExpenseKindModel();
            var entities = model.GetExpenseKindCategories(this.SelectedExpenseKindYears.Value.Year, this.SelectedExpenseKindYears.Value.Month, this.SelectedExpenseKindYears.Value.Revision);
            // An empty result is shown as null rather than an empty list, just as when nothing is
            // selected.
            if (entities.Count == 0)
            {
                this.ExpenseKindCategories.Value = null;
            }
            else
            {
                this.ExpenseKindCategories.Value = entities.Select(x => new KeyValueListViewModel(x.ExpenseKindCategoryCode, x.ExpenseKindCategoryName)).ToList();
            }
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this kept-alive instance when the view is navigated
            // to again.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }
}
