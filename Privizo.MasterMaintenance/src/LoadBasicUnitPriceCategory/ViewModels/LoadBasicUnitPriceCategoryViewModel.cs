/*
 * Drives the page that imports a unit-price category Excel workbook into a chosen year, month and
 * revision, and shows the categories stored for that selection. The constructor wires the commands
 * and hooks a handler that reloads the categories whenever the selected year-month changes. It
 * then loads the year-month list without selecting anything. Registering or deleting a year-month
 * rewrites the database, rebuilds the list and resets the selection, which in turn reloads the
 * categories through that handler. Execute is enabled only once a year-month is selected, a file
 * path is set and the Excel version selector is prepared. Return discards this instance and goes
 * back to the main menu.
 */
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.CreateYears.Views;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;

namespace Privizo.MasterMaintenance.Pages.LoadBasicUnitPriceCategory.ViewModels
{
    /// <summary>
    /// KeepAlive supplies IRegionMemberLifetime, and the hooks at the end supply INavigationAware.
    /// </summary>
    internal class LoadBasicUnitPriceCategoryViewModel : IRegionMemberLifetime, INavigationAware
    {
        /// <summary>
        /// シーンを入れ替える為のリージョン
        /// </summary>
        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// 単価年月登録イベント
        /// </summary>
        public ReactiveCommand EntryBasicUnitPriceYearsCommand { get; private set; }

        /// <summary>
        /// 単価年月削除イベント
        /// </summary>
        public ReactiveCommand DeleteBasicUnitPriceYearsCommand { get; private set; }

        /// <summary>
        /// エクセルファイル参照イベント
        /// </summary>
        public ReactiveCommand ReferenceExcelFileBasicUnitPriceCategoryCommand { get; private set; }

        /// <summary>
        /// 戻るイベント
        /// </summary>
        public ReactiveCommand ReturnCommand { get; private set; }

        /// <summary>
        /// 実行イベント
        /// </summary>
        public ReactiveCommand ExecuteCommand { get; private set; }

        /// <summary>
        /// 使い回して良いかどうか
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        /// <summary>
        /// 単価年月
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> BasicUnitPriceYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();

        /// <summary>
        /// 選択された単価年月
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedBasicUnitPriceYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// 単価分類Excelファイルのパス
        /// </summary>
        public ReactiveProperty<PathListViewModel> BasicUnitPriceCategoryPath { get; private set; } = new ReactiveProperty<PathListViewModel>();

        /// <summary>
        /// 単価分類
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> BasicUnitPriceCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>
        /// Excelバージョン
        /// </summary>
        public ExcelVersionViewModel<ExcelVersions.BasicUnitPriceCategoryExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<ExcelVersions.BasicUnitPriceCategoryExcelVersion>();

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="regionManager"></param>
        public LoadBasicUnitPriceCategoryViewModel(IRegionManager regionManager)
        {
            this.RegionManager = regionManager;
            this.EntryBasicUnitPriceYearsCommand = new ReactiveCommand();
            // The register, delete, file-picker and return commands have no condition, so they are
            // always enabled; delete checks for a selection itself.
            this.EntryBasicUnitPriceYearsCommand.Subscribe(_ => { this.EntryBasicUnitPriceYears(); });
            this.DeleteBasicUnitPriceYearsCommand = new ReactiveCommand();
            this.DeleteBasicUnitPriceYearsCommand.Subscribe(_ => { this.DeleteBasicUnitPriceYears(); });
            this.ReferenceExcelFileBasicUnitPriceCategoryCommand = new ReactiveCommand();
            this.ReferenceExcelFileBasicUnitPriceCategoryCommand.Subscribe(_ => { this.ReferenceExcelFileBasicUnitPriceCategory(); });
            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => { this.Return(); });

            // 実行イベント
            this.ExecuteCommand = Observable.CombineLatest(
                this.SelectedBasicUnitPriceYears.Select(x => x != null),
                this.BasicUnitPriceCategoryPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
                this.ExcelVersion.RpIsPrepared.Select(x => x),
                (y, z, e) => y && z && e).ToReactiveCommand();
            // The command built above is enabled only when all three conditions hold at once.
            // CombineLatest waits until every source has produced a value, then re-evaluates on
            // each change. For example, a selected year-month and a set path with an unprepared
            // version give false.
            this.ExecuteCommand.Subscribe(_ =>
            {
                // Execute reads the selection and the path without checking them, and depends on
                // this condition to keep them non-null.
                this.Execute();
            });

            // 単価年月に変更があった場合のイベント
            this.SelectedBasicUnitPriceYears.PropertyChanged += SelectedBasicUnitPriceYears_PropertyChanged;

            // 単価年月を取得
            this.GetBasicUnitPriceYears();
        }

        /// <summary>
        /// デストラクター
        /// </summary>
        ~LoadBasicUnitPriceCategoryViewModel()
        {
            // This runs only when the instance is finalized, so the handler stays attached for the
            // object's whole lifetime.
            this.SelectedBasicUnitPriceYears.PropertyChanged -= SelectedBasicUnitPriceYears_PropertyChanged;
        }

        /// <summary>
        /// 選択された年月に変更があった場合のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedBasicUnitPriceYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 単価分類を取得
            this.GetBasicUnitPriceCategories();
        }

        /// <summary>
        /// 単価年月登録
        /// </summary>
        private void EntryBasicUnitPriceYears()
        {
            // 画面起動
            CreateYearsView view = new CreateYearsView();

            // Only an OK result from the year-month dialog registers anything; cancelling changes
            // nothing.
            bool? result = view.ShowDialog();
            if (result == true)
            {
                // 単価年月テーブル操作クラス
                Models.BasicUnitPriceModel model = new Models.BasicUnitPriceModel();

                // 選択された年月
                string selectedYear = view.cbYears.SelectedValue.ToString();
                // Year and month are taken as strings from the dialog's combo boxes and used
                // unchanged in the entity and in the lookup below.
                string selectedMonth = view.cbMonths.SelectedValue.ToString();

                // 指定された単価年月の最大Revisionを取得
                MariaDB.DBEntities.BasicUnitPriceYearsDBEntity entity = new MariaDB.DBEntities.BasicUnitPriceYearsDBEntity();
                entity.BasicUnitPriceYear = selectedYear;
                entity.BasicUnitPriceMonth = selectedMonth;
                // The revision stored is whatever the model returns for this year and month. The
                // same value is used afterwards to find the new row in the reloaded list. Find
                // matches on year, month and revision together, and if no row matches, the
                // selection becomes null and the categories are cleared.
                entity.BasicUnitPriceRevision = model.GetBasicUnitPriceYearsMaxRevision(selectedYear, selectedMonth);

                // 共通カラム
                entity.Enabled = true;
                // Registered rows are enabled and stamped with the signed-in management user code
                // and the current time.
                entity.UpdateUserCode = DataStore.Models.DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode;
                entity.UpdateTimestamp = System.DateTime.Now;

                // 入力された単価年月を登録
                model.EntryBasicUnitPriceYears(entity);

                // 単価年月を再取得
                this.GetBasicUnitPriceYears();

                // 選択された単価年月をコントロールに設定
                this.SelectedBasicUnitPriceYears.Value = this.BasicUnitPriceYears.Value.Find(x => x.Year == entity.BasicUnitPriceYear && x.Month == entity.BasicUnitPriceMonth && x.Revision == entity.BasicUnitPriceRevision);
            }
        }

        /// <summary>
        /// 単価年月削除
        /// </summary>
        private void DeleteBasicUnitPriceYears()
        {
            // 選択されていない場合終了
            if (this.SelectedBasicUnitPriceYears.Value == null)
            {
                // With nothing selected there is no year, month and revision to delete. After a
                // delete, the first remaining entry is selected, or null when the list is empty;
                // null clears the categories and disables Execute.
                return;
            }

            // 単価年月テーブル操作クラス
            Models.BasicUnitPriceModel model = new Models.BasicUnitPriceModel();

            // 選択された単価年月を削除
            model.DeleteBasicUnitPriceYears(
                this.SelectedBasicUnitPriceYears.Value.Year,
                this.SelectedBasicUnitPriceYears.Value.Month,
                this.SelectedBasicUnitPriceYears.Value.Revision);

            // 単価年月を再取得
            this.GetBasicUnitPriceYears();

            // 最初の単価年月をコントロールに設定
            this.SelectedBasicUnitPriceYears.Value = this.BasicUnitPriceYears.Value.FirstOrDefault();
        }

        /// <summary>
        /// 単価分類Excelファイル参照
        /// </summary>
        private void ReferenceExcelFileBasicUnitPriceCategory()
        {
            // 開くファイルを指定するダイアログを生成する
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // ファイルを開くダイアログのプロパティを設定
            dlg.Title = "ファイル選択";
            // The dialog opens in the configured Excel folder with the .xlsx filter preselected,
            // since FilterIndex is one-based, and allows only a single file.
            dlg.InitialDirectory = Configurations.ExcelConfiguration.GetInstance().InitialDirectory;
            dlg.FilterIndex = 1;
            dlg.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            dlg.Multiselect = false;

            // ダイアログを表示する
            bool? result = dlg.ShowDialog();

            // OKボタンが押されて場合
            if (result == true)
            {
                // ファイルパスを設定
                this.BasicUnitPriceCategoryPath.Value = new PathListViewModel(dlg.FileName);
            }
        }

        /// <summary>
        /// 戻る
        /// </summary>
        private void Return()
        {
            // 生存フラグOFF
            this.KeepAlive = false;

            // KeepAlive false makes Prism drop this instance from the region after navigating, so
            // a later visit rebuilds it and reloads the year-month list.
            RegionManager.RequestNavigate("MainRegion", nameof(Pages.MainMenu.Views.MainMenuView));
        }

        /// <summary>
        /// 実行
        /// </summary>
        private void Execute()
        {
            // Any exception from the import or the category reload is caught and its message
            // shown, so the page stays usable for another attempt.
            try
            {
                // 単価分類取込を実行
                LoadBasicUnitPriceCategoryModel model = new LoadBasicUnitPriceCategoryModel();
                // The import targets the selected year, month and revision, and passes the chosen
                // file, the Excel version, the management user code and the current time.
                model.Load(
                    this.SelectedBasicUnitPriceYears.Value.Year,
                    this.SelectedBasicUnitPriceYears.Value.Month,
                    this.SelectedBasicUnitPriceYears.Value.Revision,
                    this.BasicUnitPriceCategoryPath.Value.Path,
                    ExcelVersion.GetVersion(),
                    DataStore.Models.DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode,
                    System.DateTime.Now);

                // 単価分類を再取得
                this.GetBasicUnitPriceCategories();

                // メッセージボックス起動
                MessageBoxView messageBoxView = new MessageBoxView("Privizo", "正常に終了しました");
                // Categories are reloaded before the success box, so the list already reflects the
                // import when the box appears.
                messageBoxView.ShowDialog();
            }
            catch (System.Exception e)
            {
                // メッセージボックス起動
                MessageBoxView messageBoxView = new MessageBoxView("Privizo", e.Message);
                messageBoxView.ShowDialog();
            }
        }

        /// <summary>
        /// 単価年月取得
        /// </summary>
        private void GetBasicUnitPriceYears()
        {
            // 単価分類モデルクラス
            BasicUnitPriceModel model = new BasicUnitPriceModel();

            // 単価年月を取得
            this.BasicUnitPriceYears.Value = model
                .GetBasicUnitPriceYears()
                .Select(x => new YearsListViewModel(x.BasicUnitPriceYear, x.BasicUnitPriceMonth, x.BasicUnitPriceRevision))
                .ToList();
        }

        /// <summary>
        /// 単価分類取得
        /// </summary>
        private void GetBasicUnitPriceCategories()
        {
            // 選択されていない場合終了
            if (this.SelectedBasicUnitPriceYears.Value == null)
            {
                // コントロールの表示をクリア
                this.BasicUnitPriceCategories.Value = null;
                // A null selection occurs right after construction and after deleting the last
                // year-month, and leaves the category list cleared.
                return;
            }

            // 単価分類モデルクラス
            BasicUnitPriceModel model = new BasicUnitPriceModel();

            // 単価分類を取得
            var categories = model.GetBasicUnitPriceCategories(
                this.SelectedBasicUnitPriceYears.Value.Year,
                this.SelectedBasicUnitPriceYears.Value.Month,
                this.SelectedBasicUnitPriceYears.Value.Revision);

            // 取得件数が0の場合終了
            if (categories.Count == 0)
            {
                // コントロールの表示をクリア
                this.BasicUnitPriceCategories.Value = null;
                // An empty result sets null rather than an empty list, which clears the bound
                // control. Otherwise each category becomes a code and name pair.
                return;
            }

            // コントロールに表示するように変更
            this.BasicUnitPriceCategories.Value = categories.Select(x => new KeyValueListViewModel(x.BasicUnitPriceCategoryCode, x.BasicUnitPriceCategoryName)).ToList();
        }

        /// <summary>
        /// このオブジェクトが特定条件で使用可能かどうかを示す値を取得します。
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns></returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance when it is navigated to while kept
            // alive.
            return true;
        }

        /// <summary>
        /// このオブジェクトから離れるときに呼び出す。
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Leaving the page keeps the selection and the path as they are.
            return;
        }

        /// <summary>
        /// このオブジェクトに切り替わってきたときに呼び出す。
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Nothing is reloaded on arrival, so a reused instance keeps its previous selection
            // and lists.
            return;
        }
    }
}
