/*
 * Drives a load screen for ERABasicUnitPrice data. The user picks a year entry (year, month,
 * revision) and a district, and can add or delete either through dialogs backed by
 * ERABasicUnitPriceModel. The user also picks one category file and any number of price files,
 * then runs LoadERABasicUnitPriceModel.Load with all of them. Each add or delete reloads the
 * affected lists from the model, and changing the selected year reloads the districts through a
 * PropertyChanged handler. List values are replaced rather than edited, so bindings and
 * ExecuteCommand's enabling rule see every change. Return turns KeepAlive off before navigating
 * back to the menu.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.CreateDistrict.Views;
using Privizo.MasterMaintenance.Windows.CreateYears.Views;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;

namespace Privizo.MasterMaintenance.Pages.LoadERABasicUnitPrice.ViewModels
{
    /// <summary>
    /// ERA積算単価設定テーブル登録画面ビューモデル
    /// </summary>
    internal class LoadERABasicUnitPriceViewModel : IRegionMemberLifetime, INavigationAware
    {
        #region プロパティ

        /// <summary>
        /// KeepAliveプロパティ
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        /// <summary>
        /// リージョンマネージャー
        /// </summary>
        public IRegionManager RegionManager { get; set; }

        //////////////////////////////////////////////////////
        // コマンド
        //////////////////////////////////////////////////////
        /// <summary>
        ///  ERA積算単価年度入力ボタンコマンド
        /// </summary>
        public ReactiveCommand EntryERABasicUnitPriceYearsCommand { get; private set; }

        /// <summary>
        ///  ERA積算単価年度削除ボタンコマンド
        /// </summary>
        public ReactiveCommand DeleteERABasicUnitPriceYearsCommand { get; private set; }

        /// <summary>
        ///  ERA積算単価地区入力ボタンコマンド
        /// </summary>
        public ReactiveCommand EntryERABasicUnitPriceDistrictCommand { get; private set; }

        /// <summary>
        ///  ERA積算単価地区削除ボタンコマンド
        /// </summary>
        public ReactiveCommand DeleteERABasicUnitPriceDistrictCommand { get; private set; }

        /// <summary>
        ///  ERA積算単価CSVファイル参照ボタンコマンド(ERA積算単価種別)
        /// </summary>
        public ReactiveCommand ReferenceCSVFileERABasicUnitPriceCategoryCommand { get; private set; }

        /// <summary>
        ///  ERA積算単価CSVファイル参照ボタンコマンド(ERA積算単価)
        /// </summary>
        public ReactiveCommand ReferenceCSVFileERABasicUnitPriceCommand { get; private set; }

        /// <summary>
        ///  ERA積算単価CSVファイル削除ボタンコマンド(ERA積算単価)
        /// </summary>
        public ReactiveCommand RemoveCSVFileERABasicUnitPriceCommand { get; private set; }

        /// <summary>
        ///  戻るボタンコマンド
        /// </summary>
        public ReactiveCommand ReturnCommand { get; private set; }

        /// <summary>
        ///  実行ボタンコマンド
        /// </summary>
        public ReactiveCommand ExecuteCommand { get; private set; }

        //////////////////////////////////////////////////////
        // 表示コントロール
        //////////////////////////////////////////////////////
        /// <summary>
        ///  ERA積算単価年度リストボックスリストデータ参照プロパティ
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> ERABasicUnitPriceYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();

        /// <summary>
        ///  ERA積算単価年度リストボックス選択データ参照プロパティ
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedERABasicUnitPriceYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        ///  ERA積算単価地区リストボックスリストデータ参照プロパティ
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> ERABasicUnitPriceDistricts { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>
        ///  ERA積算単価地区リストボックス選択データ参照プロパティ
        /// </summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedERABasicUnitPriceDistrict { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>
        ///  ERA積算単価ファイル参照コントロールパスプロパティ(ERA積算単価種別)
        /// </summary>
        public ReactiveProperty<PathListViewModel> ERABasicUnitPriceCategoryPath { get; private set; } = new ReactiveProperty<PathListViewModel>();

        /// <summary>
        ///  ERA積算単価ファイル参照コントロールパスプロパティ(ERA積算単価)
        /// </summary>
        public ReactiveProperty<List<PathListViewModel>> ERABasicUnitPricePaths { get; private set; } = new ReactiveProperty<List<PathListViewModel>>();

        #endregion プロパティ

        #region コンストラクタ
        /// <summary>
        ///  コンストラクタ
        /// </summary>
        public LoadERABasicUnitPriceViewModel(IRegionManager regionManager)
        {
            // Kept for Return, which asks it to switch MainRegion back to the menu view.
            this.RegionManager = regionManager;

            //////////////////////////////////////////////////////
            //入力ボタンイベント
            //////////////////////////////////////////////////////
            this.EntryERABasicUnitPriceYearsCommand = new ReactiveCommand();
            // The plain commands here have no can-execute source, so they stay enabled; the
            // handlers that need a selected year or district check for it themselves and return
            // early otherwise.
            this.EntryERABasicUnitPriceYearsCommand.Subscribe(_ => EntryERABasicUnitPriceYears());

            this.DeleteERABasicUnitPriceYearsCommand = new ReactiveCommand();
            this.DeleteERABasicUnitPriceYearsCommand.Subscribe(_ => DeleteERABasicUnitPriceYears());

            this.EntryERABasicUnitPriceDistrictCommand = new ReactiveCommand();
            this.EntryERABasicUnitPriceDistrictCommand.Subscribe(_ => EntryERABasicUnitPriceDistrict());

            this.DeleteERABasicUnitPriceDistrictCommand = new ReactiveCommand();
            this.DeleteERABasicUnitPriceDistrictCommand.Subscribe(_ => DeleteERABasicUnitPriceDistrict());

            this.ReferenceCSVFileERABasicUnitPriceCategoryCommand = new ReactiveCommand();
            this.ReferenceCSVFileERABasicUnitPriceCategoryCommand.Subscribe(_ => ReferenceCSVFileERABasicUnitPriceCategory());

            this.ReferenceCSVFileERABasicUnitPriceCommand = new ReactiveCommand();
            this.ReferenceCSVFileERABasicUnitPriceCommand.Subscribe(_ => ReferenceCSVFileERABasicUnitPrice());

            this.RemoveCSVFileERABasicUnitPriceCommand = new ReactiveCommand();
            this.RemoveCSVFileERABasicUnitPriceCommand.Subscribe(_ => RemoveCSVFileERABasicUnitPrice());

            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => Return());

            // Each of the four properties is mapped to a bool and CombineLatest ANDs the latest
            // values, so the command is enabled only while a year is selected, a district is
            // selected, the category path is non-empty and the price path list has at least one
            // entry. For example, with a year, a district and a category file chosen but every
            // price file removed, Count is 0, z is false and the button is disabled.
            this.ExecuteCommand = this.SelectedERABasicUnitPriceYears.Select(x => x != null)
                                      .CombineLatest(this.SelectedERABasicUnitPriceDistrict.Select(x => x != null),
                                                     this.ERABasicUnitPriceCategoryPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
                                                     this.ERABasicUnitPricePaths.Select(x => x != null && 0 < x.Count),
                                                     (w, x, y, z) => w && x && y && z)
                                      .ToReactiveCommand();
            // Execute reads all four values without null checks and relies on the enabling rule
            // above. The year-selection handler is attached next, before the first year load. That
            // load fills only the list and not the selection, so no district list is loaded until
            // a year is chosen.
            this.ExecuteCommand.Subscribe(_ => Execute());

            //////////////////////////////////////////////////////
            //プロパティ変更通知イベント追加
            //////////////////////////////////////////////////////
            this.SelectedERABasicUnitPriceYears.PropertyChanged += SelectedERABasicUnitPriceYears_PropertyChanged;

            //////////////////////////////////////////////////////
            //初期化
            //////////////////////////////////////////////////////
            GetERABasicUnitPriceYears();
        }
        /// <summary>
        ///  デストラクタ
        /// </summary>
        /// <remarks>
        ///  プロパティ変更通知イベント解除
        /// </remarks>
        ~LoadERABasicUnitPriceViewModel()
        {
            this.SelectedERABasicUnitPriceYears.PropertyChanged -= SelectedERABasicUnitPriceYears_PropertyChanged;
        }

        #endregion コンストラクタ

        #region イベント

        /// <summary>
        ///  ERA積算単価年度リストボックス選択変更イベント
        /// </summary>
        private void SelectedERABasicUnitPriceYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //ERA積算単価地区リストボックスの初期化
            GetERABasicUnitPriceDistricts();
        }

        /// <summary>
        ///  ERA積算単価年度入力ボタンイベント
        /// </summary>
        private void EntryERABasicUnitPriceYears()
        {
            //入力画面を起動
            var createYearsView = new CreateYearsView();
            // Nothing is saved unless the dialog returns true; the year and month are then read
            // from its combo boxes as strings.
            if (true == createYearsView.ShowDialog())
            {
                //入力値を設定
                var erABasicUnitPriceModel = new ERABasicUnitPriceModel();
                var erABasicUnitPriceYear = createYearsView.cbYears.SelectedValue.ToString();
                var erABasicUnitPriceMonth = createYearsView.cbMonths.SelectedValue.ToString();

                var erABasicUnitPriceYearsDBEntity = new ERABasicUnitPriceYearsDBEntity();
                erABasicUnitPriceYearsDBEntity.ERABasicUnitPriceYear = erABasicUnitPriceYear;
                erABasicUnitPriceYearsDBEntity.ERABasicUnitPriceMonth = erABasicUnitPriceMonth;
                // The revision comes from the model for this year and month. The same value is
                // used below to find and select the new entry once the list has been rebuilt.
                erABasicUnitPriceYearsDBEntity.ERABasicUnitPriceRevision = erABasicUnitPriceModel.GetERABasicUnitPriceYearsMaxRevision(erABasicUnitPriceYear, erABasicUnitPriceMonth);
                erABasicUnitPriceYearsDBEntity.Enabled = true;
                erABasicUnitPriceYearsDBEntity.UpdateUserCode = DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode;
                erABasicUnitPriceYearsDBEntity.UpdateTimestamp = DateTime.Now;

                // The entry is saved before the reload so that the rebuilt list contains it. The
                // selection assigned afterwards fires PropertyChanged, which reloads the districts
                // for the new entry. If Find matches nothing, the selection becomes null.
                erABasicUnitPriceModel.EntryERABasicUnitPriceYears(erABasicUnitPriceYearsDBEntity);

                //ERA積算単価年度リストボックスの初期化
                GetERABasicUnitPriceYears();

                //ERA積算単価年度リストボックスの選択
                SelectedERABasicUnitPriceYears.Value = ERABasicUnitPriceYears.Value.Find(x => x.Year == erABasicUnitPriceYearsDBEntity.ERABasicUnitPriceYear &&
                                                                                              x.Month == erABasicUnitPriceYearsDBEntity.ERABasicUnitPriceMonth &&
                                                                                              x.Revision == erABasicUnitPriceYearsDBEntity.ERABasicUnitPriceRevision);
            }
        }

        /// <summary>
        ///  ERA積算単価年度削除ボタンイベント
        /// </summary>
        private void DeleteERABasicUnitPriceYears()
        {
            //年度未選択の場合は処理しない
            if (null == SelectedERABasicUnitPriceYears.Value)
            {
                return;
            }

            //ERA積算単価年度を削除
            var erABasicUnitPriceModel = new ERABasicUnitPriceModel();
            // The entry to delete is identified by year, month and revision together. Afterwards
            // the first remaining entry is selected, or null when none remain. With null, the
            // district reload returns early and leaves the district list as it was.
            erABasicUnitPriceModel.DeleteERABasicUnitPriceYears(
                SelectedERABasicUnitPriceYears.Value.Year,
                SelectedERABasicUnitPriceYears.Value.Month,
                SelectedERABasicUnitPriceYears.Value.Revision);

            //ERA積算単価年度リストボックスの初期化
            GetERABasicUnitPriceYears();

            //ERA積算単価年度リストボックスの選択
            SelectedERABasicUnitPriceYears.Value = ERABasicUnitPriceYears.Value.FirstOrDefault();
        }

        /// <summary>
        ///  ERA積算単価地区入力ボタンイベント
        /// </summary>
        private void EntryERABasicUnitPriceDistrict()
        {
            //年度未選択の場合は処理しない
            if (null == SelectedERABasicUnitPriceYears.Value)
            {
                return;
            }

            //入力画面を起動
            var createDistrictView = new CreateDistrictView();
            if (true == createDistrictView.ShowDialog())
            {
                //入力値を設定
                var erABasicUnitPriceModel = new ERABasicUnitPriceModel();
                var erABasicUnitPriceDistrictCode = createDistrictView.txtDistrictCode.Text;
                var erABasicUnitPriceDistrictName = createDistrictView.txtDistrictName.Text;

                // A year must be selected because the new district row is keyed by that entry's
                // year, month and revision, plus the code and name typed in the dialog.
                var erABasicUnitPriceDistrictDBEntity = new ERABasicUnitPriceDistrictDBEntity();
                erABasicUnitPriceDistrictDBEntity.ERABasicUnitPriceYear = SelectedERABasicUnitPriceYears.Value.Year;
                erABasicUnitPriceDistrictDBEntity.ERABasicUnitPriceMonth = SelectedERABasicUnitPriceYears.Value.Month;
                erABasicUnitPriceDistrictDBEntity.ERABasicUnitPriceRevision = SelectedERABasicUnitPriceYears.Value.Revision;
                erABasicUnitPriceDistrictDBEntity.ERABasicUnitPriceDistrictCode = erABasicUnitPriceDistrictCode;
                erABasicUnitPriceDistrictDBEntity.ERABasicUnitPriceDistrictName = erABasicUnitPriceDistrictName;
                erABasicUnitPriceDistrictDBEntity.Enabled = true;
                erABasicUnitPriceDistrictDBEntity.UpdateUserCode = DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode;
                erABasicUnitPriceDistrictDBEntity.UpdateTimestamp = DateTime.Now;

                // After saving, the district list is rebuilt for the current year and the new
                // district is selected by matching its code against each item's Key.
                erABasicUnitPriceModel.EntryERABasicUnitPriceDistrict(erABasicUnitPriceDistrictDBEntity);

                //ERA積算単価地区リストボックスの初期化
                GetERABasicUnitPriceDistricts();

                //ERA積算単価地区リストボックスの選択
                SelectedERABasicUnitPriceDistrict.Value = ERABasicUnitPriceDistricts.Value.Find(x => x.Key == erABasicUnitPriceDistrictDBEntity.ERABasicUnitPriceDistrictCode);
            }
        }

        /// <summary>
        ///  ERA積算単価地区削除ボタンイベント
        /// </summary>
        private void DeleteERABasicUnitPriceDistrict()
        {
            //年度または地区未選択の場合は処理しない
            if (null == SelectedERABasicUnitPriceYears.Value || null == SelectedERABasicUnitPriceDistrict.Value)
            {
                return;
            }

            //ERA積算単価地区を削除
            var erABasicUnitPriceModel = new ERABasicUnitPriceModel();
            // The district is deleted under the selected year's key. GetERABasicUnitPriceYears
            // rebuilds the year list without touching the selected year, so the district reload
            // that follows still uses that year. The first remaining district, or null, is then
            // selected.
            erABasicUnitPriceModel.DeleteERABasicUnitPriceDistrict(
                SelectedERABasicUnitPriceYears.Value.Year,
                SelectedERABasicUnitPriceYears.Value.Month,
                SelectedERABasicUnitPriceYears.Value.Revision,
                SelectedERABasicUnitPriceDistrict.Value.Key);

            //ERA積算単価年度リストボックスの初期化
            GetERABasicUnitPriceYears();

            //ERA積算単価地区リストボックスの初期化
            GetERABasicUnitPriceDistricts();

            //ERA積算単価地区リストボックスの選択
            SelectedERABasicUnitPriceDistrict.Value = ERABasicUnitPriceDistricts.Value.FirstOrDefault();
        }

        /// <summary>
        ///  ERA積算単価CSVファイル参照ボタンイベント(ERA積算単価種別)
        /// </summary>
        private void ReferenceCSVFileERABasicUnitPriceCategory()
        {
            //CSVファイル参照
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "ファイル選択";
            openFileDialog.InitialDirectory = CSVConfiguration.GetInstance().InitialDirectory;
            // FilterIndex is 1-based, so 1 preselects the .txt filter; Multiselect is off, so only
            // one category file can be chosen.
            openFileDialog.FilterIndex = 1;
            openFileDialog.Filter = "CSVファイル(.txt)|*.txt|All Files (*.*)|*.*";
            openFileDialog.Multiselect = false;
            // ShowDialog returns bool?, so comparing with true treats cancel and null alike, and
            // on cancel the previous path stays.
            if (true == openFileDialog.ShowDialog())
            {
                // A new PathListViewModel is assigned rather than editing the old one, so the
                // ReactiveProperty raises a change and ExecuteCommand re-checks the path.
                ERABasicUnitPriceCategoryPath.Value = new PathListViewModel(openFileDialog.FileName);
            }
        }

        /// <summary>
        ///  ERA積算単価CSVファイル参照ボタンイベント(ERA積算単価)
        /// </summary>
        private void ReferenceCSVFileERABasicUnitPrice()
        {
            //CSVファイル参照
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "ファイル選択";
            openFileDialog.InitialDirectory = CSVConfiguration.GetInstance().InitialDirectory;
            openFileDialog.FilterIndex = 1;
            openFileDialog.Filter = "CSVファイル(.txt)|*.txt|All Files (*.*)|*.*";
            // Several price files can be picked at once and are appended to those already listed.
            openFileDialog.Multiselect = true;
            if (true == openFileDialog.ShowDialog())
            {
                // A fresh list is built because the ReactiveProperty notifies only when Value is
                // replaced; adding to the existing list would leave ExecuteCommand's count check
                // stale. There is no duplicate check, so choosing a file already listed adds it a
                // second time.
                var paths = new List<PathListViewModel>();

                //既存パス追加
                if (null != ERABasicUnitPricePaths.Value)
                {
                    foreach (var path in ERABasicUnitPricePaths.Value)
                    {
                        // Existing entries are recreated from their paths and stay ahead of the
                        // new files, keeping their order.
                        paths.Add(new PathListViewModel(path.Path));
                    }
                }

                //ファイル追加
                foreach (var fileName in openFileDialog.FileNames)
                {
                    paths.Add(new PathListViewModel(fileName));
                }

                // For example, two listed paths plus three picked files give a list of five, with
                // the existing two first.
                ERABasicUnitPricePaths.Value = paths;
            }
        }

        /// <summary>
        ///  ERA積算単価CSVファイル削除ボタンイベント(ERA積算単価)
        /// </summary>
        private void RemoveCSVFileERABasicUnitPrice()
        {
            //パス未設定の場合は処理しない
            if (null == ERABasicUnitPricePaths.Value)
            {
                return;
            }

            var paths = new List<PathListViewModel>();

            // Entries whose IsSelected is false are kept and the checked ones are dropped. If
            // every entry is checked, the result is an empty list, which disables ExecuteCommand
            // through its Count check.
            foreach (var path in ERABasicUnitPricePaths.Value)
            {
                if(false == path.IsSelected)
                { 
                    paths.Add(path);
                }
            }

            // Replacing Value, rather than removing from the old list, is what makes the removal
            // visible to bindings and to ExecuteCommand.
            ERABasicUnitPricePaths.Value = paths;
        }

        /// <summary>
        ///  戻るボタンイベント
        /// </summary>
        private void Return()
        {
            // This is set before navigating because Prism reads KeepAlive when the view is
            // deactivated. With false, the view is removed from the region, so later navigation
            // here cannot reuse this instance or its state.
            KeepAlive = false;

            // Switches MainRegion to the view registered under the name MainMenuView.
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        /// <summary>
        ///  実行ボタンイベント
        /// </summary>
        private void Execute()
        {
            // Any exception thrown during the load is caught and its message shown in a dialog.
            // The completion message appears only when Load returns normally.
            try
            {
                //ERA積算単価データ読込み処理
                var loadERABasicUnitPriceModel = new LoadERABasicUnitPriceModel();
                // Load receives the selected year's year, month and revision, the selected
                // district's Key as its code, the category file path, every price file path in
                // list order, the current management user code and the current time.
                loadERABasicUnitPriceModel.Load(
                    SelectedERABasicUnitPriceYears.Value.Year,
                    SelectedERABasicUnitPriceYears.Value.Month,
                    SelectedERABasicUnitPriceYears.Value.Revision,
                    SelectedERABasicUnitPriceDistrict.Value.Key,
                    ERABasicUnitPriceCategoryPath.Value.Path,
                    ERABasicUnitPricePaths.Value.Select(x => x.Path).ToList(),
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode,
                    DateTime.Now);

                var messageBoxView = new MessageBoxView("Privizo", "正常に終了しました");
                messageBoxView.ShowDialog();
            }
            catch (Exception ex)
            {
                var messageBoxView = new MessageBoxView("Privizo", ex.Message);
                messageBoxView.ShowDialog();
            }
        }

        /// <summary>
        ///  ERA積算単価年度リストボックスの初期化
        /// </summary>
        private void GetERABasicUnitPriceYears()
        {
            var erABasicUnitPriceModel = new ERABasicUnitPriceModel();

            //ERA積算単価年度リストボックスを作成
            var erABasicUnitPriceYearsDBEntityList = erABasicUnitPriceModel.GetERABasicUnitPriceYears();
            // Maps one YearsListViewModel per returned row. The current selection is not changed
            // here; callers set it afterwards when needed.
            ERABasicUnitPriceYears.Value = erABasicUnitPriceYearsDBEntityList.Select(x => new YearsListViewModel(x.ERABasicUnitPriceYear, x.ERABasicUnitPriceMonth, x.ERABasicUnitPriceRevision)).ToList();
        }

        /// <summary>
        ///  ERA積算単価地区リストボックスの初期化
        /// </summary>
        private void GetERABasicUnitPriceDistricts()
        {
            //年度未選択の場合は処理しない
            if (null == SelectedERABasicUnitPriceYears.Value)
            {
                return;
            }

            var erABasicUnitPriceModel = new ERABasicUnitPriceModel();

            //ERA積算単価地区リストボックスを作成
            var erABasicUnitPriceDistrictDBEntityList = erABasicUnitPriceModel.GetERABasicUnitPriceDistricts(SelectedERABasicUnitPriceYears.Value.Year, SelectedERABasicUnitPriceYears.Value.Month, SelectedERABasicUnitPriceYears.Value.Revision);
            // Districts are fetched for the selected year's year, month and revision and shown as
            // code/name pairs; without a selected year the method returns before reaching this
            // point.
            ERABasicUnitPriceDistricts.Value = erABasicUnitPriceDistrictDBEntityList.Select(x => new KeyValueListViewModel(x.ERABasicUnitPriceDistrictCode, x.ERABasicUnitPriceDistrictName)).ToList();
        }
        #endregion イベント

        #region リージョン
        /// <summary>
        ///  ナビゲートを受け付けるか
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance when navigation targets this view
            // again, as long as it is still in the region.
            return true;
        }

        /// <summary>
        ///  別画面へナビゲートされるときに実行
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        ///  ナビゲートされたときに実行
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
        #endregion リージョン
    }
}
