/*
 * Backs a page where the user adds or removes year/month/revision entries for an expense-kind
 * aggregate table and loads an Excel file against the selected entry. Each handler creates a fresh
 * ExpenseKindAggregateModel or LoadExpenseKindAggregateModel per call instead of keeping one.
 * Every change of SelectedExpenseKindAggregateYears reloads ExpenseKindAggregates through the
 * PropertyChanged handler, so entry and delete reload ExpenseKindAggregateYears first and then set
 * the selection. The execute command is enabled only while a file path is set and the Excel
 * version reports it is prepared. Return clears KeepAlive and navigates back to the main menu.
 */
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.CreateYears.Views;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;

namespace Privizo.MasterMaintenance.Pages.LoadExpenseKindAggregate.ViewModels
{
    /// <summary>
    /// 費目別集計表取込ビューモデル
    /// </summary>
    internal class LoadExpenseKindAggregateViewModel : IRegionMemberLifetime, INavigationAware
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="regionManager"></param>
        public LoadExpenseKindAggregateViewModel(IRegionManager regionManager)
        {
            // RegionManagerをDIで覚えておく
            this.RegionManager = regionManager;

            // コマンドの設定
            this.EntryExpenseKindAggregateYearsCommand = new ReactiveCommand();
            // Each ReactiveCommand is bound to a private handler, so the view reaches the model
            // only through these commands.
            this.EntryExpenseKindAggregateYearsCommand.Subscribe(_ => EntryExpenseKindAggregateYears());

            // コマンドの設定
            this.DeleteExpenseKindAggregateYearsCommand = new ReactiveCommand();
            // Delete carries no enable condition; its handler does the selection and revision
            // checks itself.
            this.DeleteExpenseKindAggregateYearsCommand.Subscribe(_ => DeleteExpenseKindAggregateYears());

            // コマンドの設定
            this.ReferenceExcelFileExpenseKindAggregateCommand = new ReactiveCommand();
            this.ReferenceExcelFileExpenseKindAggregateCommand.Subscribe(_ => ReferenceExcelFileExpenseKindAggregate());

            // コマンドの設定
            this.ReturnCommand = new ReactiveCommand();
            // Return sets KeepAlive to false before navigating, so Prism removes this view from
            // the region instead of keeping it for reuse.
            this.ReturnCommand.Subscribe(_ => Return());

            // 実行ボタンの活性化条件
            this.ExecuteCommand = new[]
            {
                this.ExpenseKindAggregateFilePath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
                this.ExcelVersion.RpIsPrepared.Select(x => x),
            }
            .CombineLatest(pairs => pairs.All(p => p))
            .ToReactiveCommand();
            // CombineLatest emits only after both sources have produced a value and then
            // re-evaluates on each change, so the button follows whichever of path or Excel
            // readiness changed last.
            this.ExecuteCommand.Subscribe(_ => Execute());

            // 選択した年月情報の有無
            this.SelectedExpenseKindAggregateYears.PropertyChanged += SelectedExpenseKindAggregateYears_PropertyChanged;

            // 費目別集計年月プロパティの設定
            GetExpenseKindAggregateYears();
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~LoadExpenseKindAggregateViewModel()
        {
            // Detaches the handler the constructor attached to the selection property.
            this.SelectedExpenseKindAggregateYears.PropertyChanged -= SelectedExpenseKindAggregateYears_PropertyChanged;
        }

        /// <summary>
        /// Region
        /// </summary>
        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// Regionの破棄のタイミングのために設定
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        /// <summary>
        /// 費目別集計表年月の登録コマンド
        /// </summary>
        public ReactiveCommand EntryExpenseKindAggregateYearsCommand { get; private set; }

        /// <summary>
        /// 費目別集計表年月の削除コマンド
        /// </summary>
        public ReactiveCommand DeleteExpenseKindAggregateYearsCommand { get; private set; }

        /// <summary>
        /// 費目別集計表Excel参照コマンド
        /// </summary>
        public ReactiveCommand ReferenceExcelFileExpenseKindAggregateCommand { get; private set; }

        /// <summary>
        /// 終了コマンド
        /// </summary>
        public ReactiveCommand ReturnCommand { get; private set; }

        /// <summary>
        /// 取込実行コマンド
        /// </summary>
        public ReactiveCommand ExecuteCommand { get; private set; }

        /// <summary>
        /// 費目別集計表年月プロパティ
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> ExpenseKindAggregateYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();

        /// <summary>
        /// 費目別集計表年月選択プロパティ
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedExpenseKindAggregateYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// 取込ファイルパスプロパティ
        /// </summary>
        public ReactiveProperty<PathListViewModel> ExpenseKindAggregateFilePath { get; private set; } = new ReactiveProperty<PathListViewModel>();

        /// <summary>
        /// 費目別集計表リストプロパティ
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> ExpenseKindAggregates { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>
        /// エクセルバーション情報
        /// </summary>
        public ExcelVersionViewModel<ExpenseKindAggregateExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<ExpenseKindAggregateExcelVersion>();

        #region 各プロパティ・コマンド設定メソッド

        /// <summary>
        /// 年月を登録する
        /// </summary>
        private void EntryExpenseKindAggregateYears()
        {
            // The dialog supplies the year and month; the revision comes from the database, not
            // from the user.
            var windowsView = new CreateYearsView();
            // ShowDialog returns a nullable bool, so cancel or close (false or null) leaves data
            // and selection untouched.
            if (windowsView.ShowDialog() == true)
            {
                // The same model instance computes the revision and inserts the row.
                var model = new ExpenseKindAggregateModel();

                // SelectedValue is turned into a string, so year and month are stored in whatever
                // text form the combo boxes carry.
                var year = windowsView.cbYears.SelectedValue.ToString();
                var month = windowsView.cbMonths.SelectedValue.ToString();

                // 登録用Entity
                var entity = new ExpenseKindAggregateYearsDBEntity
                {
                    ExpenseKindAggregateYear = year,
                    ExpenseKindAggregateMonth = month,
                    ExpenseKindAggregateRevision = model.GetExpenseKindAggregateYearsMaxRevision(year, month),
                    Enabled = true,
                    UpdateUserCode = DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode,
                    UpdateTimestamp = DateTime.Now
                };
                // The entity's revision is the value GetExpenseKindAggregateYearsMaxRevision
                // returned, which the delete check also treats as one past the newest stored
                // revision.
                model.EntryExpenseKindAggregateYears(entity);

                // The list is rebuilt before the lookup below so that Find can see the new row; if
                // Find returns null, the selection handler clears the aggregate list.
                GetExpenseKindAggregateYears();

                // 登録した年月を選択する
                this.SelectedExpenseKindAggregateYears.Value =
                    ExpenseKindAggregateYears.Value.Find(x =>
                        x.Year == entity.ExpenseKindAggregateYear
                        && x.Month == entity.ExpenseKindAggregateMonth
                        && x.Revision == entity.ExpenseKindAggregateRevision);
            }
        }

        /// <summary>
        /// 年月を削除する
        /// </summary>
        private void DeleteExpenseKindAggregateYears()
        {
            // Without a selection there is nothing to check against, so the command does nothing.
            if (SelectedExpenseKindAggregateYears.Value == null)
            {
                return;
            }

            var model = new ExpenseKindAggregateModel();

            // Entry stores this same value as a new row's revision, so it is treated as the next
            // revision number for that year and month.
            var revision = model.GetExpenseKindAggregateYearsMaxRevision(SelectedExpenseKindAggregateYears.Value.Year, SelectedExpenseKindAggregateYears.Value.Month);
            // Only the row one below that number may be deleted; for example, a returned 3 allows
            // deleting revision 2 and rejects revision 0 or 1.
            if ((revision - 1) != SelectedExpenseKindAggregateYears.Value.Revision)
            {
                // 同一の年・月においては最新Revisionのみ削除可能です。
                var view = new MessageBoxView("Privizo", "同一の年・月においては最新Revisionのみ削除可能です。");
                // After the warning the method returns without deleting or changing the selection.
                view.ShowDialog();
                return;
            }

            // After the delete, the year list is reloaded and the first entry is selected; on an
            // empty list FirstOrDefault gives null and the handler sets the aggregate list to
            // null.
            model.DeleteExpenseKindAggregateRelationData(
                SelectedExpenseKindAggregateYears.Value.Year,
                SelectedExpenseKindAggregateYears.Value.Month,
                SelectedExpenseKindAggregateYears.Value.Revision);

            // 再取得
            GetExpenseKindAggregateYears();

            // 一件目を表示
            SelectedExpenseKindAggregateYears.Value = ExpenseKindAggregateYears.Value.FirstOrDefault();
        }

        /// <summary>
        /// 選択した年月の変更を監視する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedExpenseKindAggregateYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any PropertyChanged from the selection property triggers a reload for the new
            // year/month/revision.
            GetExpenseKindAggregates();
        }

        /// <summary>
        /// 費目別集計表Excelを参照する
        /// </summary>
        private void ReferenceExcelFileExpenseKindAggregate()
        {
            // FilterIndex is 1-based, so the .xlsx filter is preselected and the all-files filter
            // stays available.
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = "ファイル選択",
                InitialDirectory = Configurations.ExcelConfiguration.GetInstance().InitialDirectory,
                FilterIndex = 1,
                Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
                Multiselect = false
            };

            // Only a confirmed choice replaces the path; cancelling keeps the previous file.
            if (dialog.ShowDialog() == true)
            {
                // Setting a new path object pushes through ExpenseKindAggregateFilePath into the
                // execute button's enable condition.
                ExpenseKindAggregateFilePath.Value = new PathListViewModel(dialog.FileName);
            }
        }

        /// <summary>
        /// 戻る
        /// </summary>
        private void Return()
        {
            // Regionの破棄を行う
            this.KeepAlive = false;

            // メインメニューに遷移する
            this.RegionManager.RequestNavigate("MainRegion", nameof(Pages.MainMenu.Views.MainMenuView));
        }

        /// <summary>
        /// 取込処理を実行する
        /// </summary>
        private void Execute()
        {
            // Every exception in the load or the refresh ends in the catch below, so the page
            // stays open and the user sees the message.
            try
            {
                // The model receives the selected year, month and revision, the chosen path, the
                // Excel version from ExcelVersion and the logged-in user's code.
                var model = new LoadExpenseKindAggregateModel(
                    this.SelectedExpenseKindAggregateYears.Value.Year,
                    this.SelectedExpenseKindAggregateYears.Value.Month,
                    this.SelectedExpenseKindAggregateYears.Value.Revision,
                    this.ExpenseKindAggregateFilePath.Value.Path,
                    this.ExcelVersion.GetVersion(),
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);

                // The aggregate list is reloaded from the database so the page shows what is
                // stored for the selected revision after the load.
                GetExpenseKindAggregates();

                // 正常終了しました
                var view = new MessageBoxView("Privizo", "正常に終了しました");
                // The success message appears only if construction and the reload both finished
                // without throwing.
                view.ShowDialog();
            }
            catch (Exception ex)
            {
                // Only the exception message is shown; the exception is not rethrown and no state
                // is rolled back here.
                var view = new MessageBoxView("Privizo", ex.Message);
                view.ShowDialog();
            }
        }
        
        #endregion
        #region プロパティ設定メソッド

        /// <summary>
        /// 費目別集計年月プロパティの設定
        /// </summary>
        private void GetExpenseKindAggregateYears()
        {
            // Each call replaces the list with a new List instance, so bindings receive a new
            // value and previously held items are not members of it.
            var model = new ExpenseKindAggregateModel();

            // Each database row becomes one YearsListViewModel of year, month and revision, in the
            // order the model returns them.
            this.ExpenseKindAggregateYears.Value = model.GetExpenseKindAggregateYears()
                .Select(x => new YearsListViewModel(x.ExpenseKindAggregateYear, x.ExpenseKindAggregateMonth, x.ExpenseKindAggregateRevision))
                .ToList();
        }

        /// <summary>
        /// 費目別集計表情報の設定
        /// </summary>
        private void GetExpenseKindAggregates()
        {
            // 年月が選択されていなければnullをセット
            if(this.SelectedExpenseKindAggregateYears.Value == null)
            {
                // With no selection the list is cleared rather than left showing the previous
                // entry's data.
                this.ExpenseKindAggregates.Value = null;
                return;
            }

            var model = new ExpenseKindAggregateModel();
            // The query is keyed by all three parts, so different revisions of one year and month
            // load separate lists.
            var dbEntityList = model.GetExpenseKindAggregates(
                this.SelectedExpenseKindAggregateYears.Value.Year,
                this.SelectedExpenseKindAggregateYears.Value.Month,
                this.SelectedExpenseKindAggregateYears.Value.Revision);

            if(dbEntityList.Count == 0)
            {
                // An empty result is also set to null, so the view sees the same state as having
                // no selection.
                this.ExpenseKindAggregates.Value = null;
            }
            else
            {
                // The display text joins the name with the display name of the stored integer cast
                // to ExpenseKindAggregateType; for a name "Travel" whose type shows as "X" it
                // reads "Travel （種別:X）", keyed by the aggregate code.
                this.ExpenseKindAggregates.Value = dbEntityList
                    .Select(x => new KeyValueListViewModel(x.ExpenseKindAggregateCode, $"{x.ExpenseKindAggregateName} （種別:{((ExpenseKindAggregateType)x.ExpenseKindAggregateType).GetDisplayName()}）"))
                    .ToList();
            }
        }

        #endregion

        #region プリズムライフサイクル

        /// <summary>
        /// ナビゲーション
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns></returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true tells Prism to reuse this existing instance when navigating to this
            // view while KeepAlive is still true.
            return true;
        }

        /// <summary>
        /// ページを抜ける時の処理
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// ページに入った時の処理
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        #endregion
    }
}
