/*
 * Drives a screen that registers and deletes machine-loss year/month/revision entries, picks an
 * Excel file and version, and loads that file's machine-loss categories into the selected entry.
 * The constructor wires each button command to a private method and builds the execute command's
 * enabled state from the selection, the path and the version's readiness. It then fills the year
 * list. Changing SelectedMachineLossYears refreshes the category list through its PropertyChanged
 * handler, so registration and deletion both set that property after reloading the year list. The
 * back command turns off KeepAlive before navigating to the main menu.
 */
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.CreateYears.Views;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Win32;


namespace Privizo.MasterMaintenance.Pages.LoadMachineLossCategory.ViewModels
{
    /// <summary>
    /// 機器ロス区分登録ビューモデルクラス
    /// </summary>
    class LoadMachineLossCategoryViewModel : IRegionMemberLifetime, INavigationAware
    {
        /// <summary>
        /// リージョンマネージャー
        /// </summary>
        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// 存続性を返す
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        /// <summary>
        /// 機器ロス年度登録コマンド
        /// </summary>
        public ReactiveCommand EntryMachineLossYearsCommand { get; private set; }

        /// <summary>
        /// 機器ロス年度削除コマンド
        /// </summary>
        public ReactiveCommand DeleteMachineLossYearsCommand { get; private set; }

        /// <summary>
        /// 参照ボタンコマンド
        /// </summary>
        public ReactiveCommand ReferenceExcelFileMachineLossCategoryCommand { get; private set; }

        /// <summary>
        /// 戻るボタンコマンド
        /// </summary>
        public ReactiveCommand ReturnCommand { get; private set; }

        /// <summary>
        /// 実行ボタンコマンド
        /// </summary>
        public ReactiveCommand ExecuteCommand { get; private set; }

        /// <summary>
        /// Excelバージョン
        /// </summary>
        public ExcelVersionViewModel<MachineLossCategoryExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<MachineLossCategoryExcelVersion>();

        /// <summary>
        /// 機器ロス年度リスト
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> MachineLossYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();

        /// <summary>
        /// 選択機器ロス年度
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedMachineLossYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// 機器ロス区分パス
        /// </summary>
        public ReactiveProperty<PathListViewModel> MachineLossCategoryPath { get; private set; } = new ReactiveProperty<PathListViewModel>();

        /// <summary>
        /// 機器ロス区分リスト
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> MachineLossCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="regionManager">リージョンマネージャー</param>
        public LoadMachineLossCategoryViewModel(IRegionManager regionManager)
        {
            // リージョンマネージャー
            this.RegionManager = regionManager;

            // 機器ロス年度登録ボタン
            this.EntryMachineLossYearsCommand = new ReactiveCommand();
            // Each command runs its handler on every execution, and the handlers ignore the
            // command parameter.
            this.EntryMachineLossYearsCommand.Subscribe(_ => this.EntryMachineLossYears());
            // 機器ロス年度削除ボタン
            this.DeleteMachineLossYearsCommand = new ReactiveCommand();
            this.DeleteMachineLossYearsCommand.Subscribe(_ => this.DeleteMachineLossYears());
            // 参照ボタン
            this.ReferenceExcelFileMachineLossCategoryCommand = new ReactiveCommand();
            this.ReferenceExcelFileMachineLossCategoryCommand.Subscribe(_ => this.ReferenceExcelFileMachineLossCategory());
            // 戻るボタン
            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => this.Return());
            // 実行ボタン
            this.ExecuteCommand =
                // 機器ロス年度が選択されているか
                this.SelectedMachineLossYears.Select(x => x != null).CombineLatest(
                // パスが入力されているかどうか
                this.MachineLossCategoryPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
                // Excelファイルバージョンが選択されているかどうか
                this.ExcelVersion.RpIsPrepared.Select(x => x),
                (y, z, e) => y && z && e).ToReactiveCommand();
            // Because the enabled state already covers the selection and the path, Execute reads
            // them without null checks.
            this.ExecuteCommand.Subscribe(_ => this.Execute());

            // 機器ロス年度が変更された場合
            this.SelectedMachineLossYears.PropertyChanged += this.SelectedMachineLossYears_PropertyChanged;
            // 初期化処理
            this.GetMachineLossYears();
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~LoadMachineLossCategoryViewModel()
        {
            // 機器ロス年度が変更された場合
            this.SelectedMachineLossYears.PropertyChanged -= this.SelectedMachineLossYears_PropertyChanged;
        }

        /// <summary>
        /// 機器ロス年度が変更された場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedMachineLossYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // 機器ロス区分を取得する
            this.GetMachineLossCategories();
        }

        // メソッド

        /// <summary>
        /// 機器ロス年度登録
        /// </summary>
        private void EntryMachineLossYears()
        {
            // Only a confirmed dialog, a true result, continues. A null or false result returns
            // without touching the database.
            CreateYearsView createYearsView = new CreateYearsView();
            var result = createYearsView.ShowDialog();
            if (result.HasValue && result.Value == true)
            {
                // 前準備
                MachineLossModel model = new MachineLossModel();
                // Year and month are read from the dialog's combo boxes and stored as strings.
                // ToString expects both boxes to have a selection.
                var year = createYearsView.cbYears.SelectedValue.ToString();
                var month = createYearsView.cbMonths.SelectedValue.ToString();

                // レコード追加
                MachineLossYearsDBEntity entity = new MachineLossYearsDBEntity();
                entity.MachineLossYear = year;
                entity.MachineLossMonth = month;
                // The revision comes from the model for this year and month pair, so the same year
                // and month can be registered again as a separate revision.
                entity.MachineLossRevision = model.GetMachineLossYearsMaxRevision(year, month);
                entity.Enabled = true;
                // The update user comes from the current management user held by the
                // DataManagerModel singleton.
                entity.UpdateUserCode = DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode;
                entity.UpdateTimestamp = DateTime.Now;
                model.EntryMachineLossYears(entity);

                // 再取得する
                this.GetMachineLossYears();
                // Reloading creates new item objects, so the new entry is looked up by year, month
                // and revision. Setting it raises PropertyChanged, which loads its categories. If
                // nothing matches, Find returns null and the category list is cleared.
                this.SelectedMachineLossYears.Value = this.MachineLossYears.Value.Find(x => x.Year == entity.MachineLossYear && x.Month == entity.MachineLossMonth && x.Revision == entity.MachineLossRevision);
            }
        }

        /// <summary>
        /// 機器ロス年度削除
        /// </summary>
        private void DeleteMachineLossYears()
        {
            // This command has no enabled condition, so this check is the only guard against
            // deleting with nothing selected.
            if (this.SelectedMachineLossYears.Value == null)
            {
                return;
            }

            // 機器ロス年度削除
            MachineLossModel model = new MachineLossModel();
            // An entry is identified by its year, month and revision together.
            model.DeleteMachineLossYears(this.SelectedMachineLossYears.Value.Year, this.SelectedMachineLossYears.Value.Month, this.SelectedMachineLossYears.Value.Revision);

            // 再取得する
            this.GetMachineLossYears();
            // After the reload the first entry is selected. When the list is now empty it is set
            // to null instead, which also clears the categories through the change handler.
            this.SelectedMachineLossYears.Value = this.MachineLossYears.Value.FirstOrDefault();
        }

        /// <summary>
        /// 機器ロス区分Excelファイル参照
        /// </summary>
        private void ReferenceExcelFileMachineLossCategory()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "ファイル選択";
            // The start folder comes from the ExcelConfiguration singleton. FilterIndex is
            // 1-based, so 1 preselects the .xlsx filter.
            ofd.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            ofd.FilterIndex = 1;
            ofd.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            ofd.Multiselect = false;
            // ShowDialog returns a nullable bool. Cancelling leaves the current path unchanged.
            if (ofd.ShowDialog() == true)
            {
                // Assigning a new PathListViewModel changes the Value, which re-evaluates the
                // execute button's enabled state.
                this.MachineLossCategoryPath.Value = new PathListViewModel(ofd.FileName);
            }
        }

        /// <summary>
        /// 戻るボタンの処理
        /// </summary>
        private void Return()
        {
            // With KeepAlive false, Prism removes this view from the region once navigation away
            // from it happens. A later visit therefore builds a new instance and reloads the year
            // list.
            this.KeepAlive = false;
            this.RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        /// <summary>
        /// 実行ボタンの処理
        /// </summary>
        private void Execute()
        {
            // Any exception from the load or the category refresh is shown to the user as its
            // message and is not rethrown. The success message appears only after the refresh has
            // completed.
            try
            {
                LoadMachineLossCategoryModel model = new LoadMachineLossCategoryModel();
                model.Load(
                    this.SelectedMachineLossYears.Value.Year,
                    this.SelectedMachineLossYears.Value.Month,
                    this.SelectedMachineLossYears.Value.Revision,
                    this.MachineLossCategoryPath.Value.Path,
                    this.ExcelVersion.GetVersion(),
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode,
                    DateTime.Now);
                // The selection has not changed, so its PropertyChanged handler does not run. The
                // categories are reloaded explicitly here to show the newly loaded data.
                this.GetMachineLossCategories();
                MessageBoxView messageBoxView = new MessageBoxView("Privizo", "正常に終了しました");
                messageBoxView.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBoxView messageBoxView = new MessageBoxView("Privizo", ex.Message);
                messageBoxView.ShowDialog();
            }
        }

        /// <summary>
        /// 機器ロス年度を取得する
        /// </summary>
        private void GetMachineLossYears()
        {
            // 機器ロス年度を取得する
            MachineLossModel model = new MachineLossModel();
            // The whole list is replaced with new items, one built from each database row's year,
            // month and revision.
            this.MachineLossYears.Value = model.GetMachineLossYears().Select(x => new YearsListViewModel(x.MachineLossYear, x.MachineLossMonth, x.MachineLossRevision)).ToList();
        }

        /// <summary>
        /// 機器ロス区分を取得する
        /// </summary>
        private void GetMachineLossCategories()
        {
            // With no entry selected, the category list is set to null rather than left showing
            // the previous entry's categories.
            if (this.SelectedMachineLossYears.Value == null)
            {
                this.MachineLossCategories.Value = null;
                return;
            }

            // 機器ロス区分を取得する
            MachineLossModel model = new MachineLossModel();
            var items = model.GetMachineLossCategories(this.SelectedMachineLossYears.Value.Year, this.SelectedMachineLossYears.Value.Month, this.SelectedMachineLossYears.Value.Revision);
            // An empty result is shown as null rather than as an empty list, the same as the
            // no-selection case.
            if (items.Count == 0)
            {
                this.MachineLossCategories.Value = null;
            }
            else
            {
                // Each category becomes a key/value item of code and name, in the order the model
                // returns them.
                this.MachineLossCategories.Value = items.Select(x => new KeyValueListViewModel(x.MachineLossCategoryCode, x.MachineLossCategoryName)).ToList();
            }
        }

        /// <summary>
        /// IsNavigationTarget: ナビゲーションのターゲットかどうかの判断
        /// このメドッドがTrueを戻らないとOnNavigatedToが動かない
        /// </summary>
        /// <param name="navigationContext">ナビゲーションのコンテクスト</param>
        /// <returns>このインスタンスをナビゲーションのターゲットにする場合はTrue</returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance when navigating to the view while it
            // is still kept alive.
            return true;
        }

        /// <summary>
        /// OnNavigatedFrom: 1つの View から離れて他の View に遷移するときに実行される処理
        /// </summary>
        /// <param name="navigationContext">ナビゲーションのコンテクスト</param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// OnNavigatedTo: 1つの View から離れて他の View に遷移してきたときに実行される処理
        /// </summary>
        /// <param name="navigationContext">ナビゲーションのコンテクスト</param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
