/*
 * Collects the inputs for a merge run over three master data sets: machine loss, basic unit price
 * and ERA machine loss. Each set is picked by year, month and revision plus an area, work period
 * type or district. The constructor fills the three year lists. A change of year in any list fires
 * a handler that reloads the matching category or district list from its model. The execute
 * command stays disabled until the update date and all six selections are set. It then passes the
 * chosen keys, the parsed date and the management user code to MergeERAMachineLossModel.Merge and
 * reports the result in a message box.
 */
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;

using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using Privizo.MasterMaintenance.Models;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Pages.MergeERAMachineLoss.ViewModels
{
    /// <summary>
    /// Prism reads KeepAlive through IRegionMemberLifetime to decide whether the view stays in its
    /// region after deactivation, and calls the INavigationAware members during region navigation.
    /// </summary>
    class MergeERAMachineLossViewModel : IRegionMemberLifetime, INavigationAware
    {
        // 画面遷移時のパラメータ
        public IRegionManager RegionManager { get; set; }
        // リージョン・ライフタイムの管理
        public bool KeepAlive { get; set; } = true;

        // 更新日
        public ReactiveProperty<string> UpdateDate { get; set; } = new ReactiveProperty<string>();
        // ERAマシンロス
        // ｰ 年度
        public ReactiveProperty<List<YearsListViewModel>> MachineLossYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        /// <summary>
        /// Each Selected property holds the user's choice from the list above it; null means
        /// nothing is chosen, which keeps ExecuteCommand disabled.
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedMachineLossYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();
        // ｰ エリア
        public ReactiveProperty<List<KeyValueListViewModel>> MachineLossCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedMachineLossCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        // 基本工事単価
        // ｰ 年度
        public ReactiveProperty<List<YearsListViewModel>> BasicUnitPriceYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        public ReactiveProperty<YearsListViewModel> SelectedBasicUnitPriceYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();
        // ｰ 工期タイプ
        public ReactiveProperty<List<KeyValueListViewModel>> BasicUnitPriceCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedBasicUnitPriceCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        // マシンロス
        // ｰ 年度
        public ReactiveProperty<List<YearsListViewModel>> ERAMachineLossYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        public ReactiveProperty<YearsListViewModel> SelectedERAMachineLossYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();
        // ｰ 保安管轄
        public ReactiveProperty<List<KeyValueListViewModel>> ERAMachineLossDistricts { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedERAMachineLossDistrict { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        // コマンド
        // 参照ファイル紐づけコマンド
        public ReactiveCommand ReferenceExcelFileMatchingCommand { get; private set; }
        // 戻るコマンド
        public ReactiveCommand ReturnCommand { get; private set; }
        // 実行コマンド
        public ReactiveCommand ExecuteCommand { get; private set; }
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="regionManager"></param>
        public MergeERAMachineLossViewModel(IRegionManager regionManager)
        {
            RegionManager = regionManager;
            
            ReturnCommand = new ReactiveCommand();
            ReturnCommand.Subscribe(_ => Return());

            // Builds one boolean stream per required input and combines them, so the command can
            // run only while the date text is non-empty and all six selections are non-null.
            // ReactiveProperty publishes its current value on subscription, so CombineLatest has a
            // value from every source at once and the command starts disabled because the
            // selections start null. For example, with everything chosen except the district, All
            // sees one false and the command stays disabled.
            ExecuteCommand = new[]
            {
                UpdateDate.Select(x => !string.IsNullOrEmpty(x)),
                SelectedMachineLossYears.Select(x => x!= null),
                SelectedMachineLossCategory.Select(x => x != null),
                SelectedBasicUnitPriceYears.Select(x => x != null),
                SelectedBasicUnitPriceCategory.Select(x => x!= null),
                SelectedERAMachineLossYears.Select(x => x != null),
                SelectedERAMachineLossDistrict.Select(x => x != null),
            }
            .CombineLatest(x => x.All(y => y))
            .ToReactiveCommand();
            // Because of the gate above, Execute reads every selected Value without a null check.
            ExecuteCommand.Subscribe(_ => Execute());
            
            // イベント紐づけ
            SelectedMachineLossYears.PropertyChanged += SelectedMachineLossYears_PropertyChanged;
            SelectedBasicUnitPriceYears.PropertyChanged += SelectedBasicUnitPriceYears_PropertyChanged;
            SelectedERAMachineLossYears.PropertyChanged += SelectedERAMachineLossYears_PropertyChanged;

            // 今日の日付を更新日にセットする
            UpdateDate.Value = DateTime.Now.ToString("yyyy/MM/dd");

            // 年度セット
            GetMachineLossYears();
            GetBasicUnitPriceYears();
            GetERAMachineLossYears();
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~MergeERAMachineLossViewModel()
        {
            // Detaches the three year-change handlers attached in the constructor; this runs only
            // when the garbage collector finalizes the instance.
            SelectedMachineLossYears.PropertyChanged -= SelectedMachineLossYears_PropertyChanged;
            SelectedBasicUnitPriceYears.PropertyChanged -= SelectedBasicUnitPriceYears_PropertyChanged;
            SelectedERAMachineLossYears.PropertyChanged -= SelectedERAMachineLossYears_PropertyChanged;
        }
        
        /// <summary>
        /// マシンロス年度変更時イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedMachineLossYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any PropertyChanged notification from the selected machine loss year reloads the
            // area list for the newly chosen year, month and revision.
            GetMachineLossCategories();
        }

        /// <summary>
        /// 基本工事単価年度変更時イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedBasicUnitPriceYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Reloads the work period types whenever the basic unit price year selection raises
            // PropertyChanged.
            GetBasicUnitPriceCategories();
        }

        /// <summary>
        /// ERAマシンロス年度変更時イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedERAMachineLossYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Reloads the districts whenever the ERA machine loss year selection raises
            // PropertyChanged.
            GetERAMachineLossDistricts();
        }

        /// <summary>
        /// 戻る
        /// </summary>
        private void Return()
        {
            // With KeepAlive false, Prism removes this view from the region once MainMenuView
            // becomes active instead of keeping it for reuse.
            KeepAlive = false;
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }
        
        /// <summary>
        /// 実行
        /// </summary>
        private void Execute()
        {
            DateTime date = new DateTime();
            // UpdateDate is set as text in yyyy/MM/dd form; if the text does not parse as a date,
            // the method returns without merging and without any message.
            if (!DateTime.TryParse(UpdateDate.Value, out date))
            {
                return;
            }
            
            // Any exception from the merge, including those raised by the data layer, is caught
            // here and its message is shown in a dialog instead of propagating to the command.
            try
            {
                // マージ
                var model = new MergeERAMachineLossModel();
                // Each of the three year entries contributes its year, month and revision,
                // followed by the chosen area, work period type or district key. The parsed date
                // and the management user code held by DataManagerModel.GetInstance() come last.
                model.Merge
                (
                    SelectedMachineLossYears.Value.Year,
                    SelectedMachineLossYears.Value.Month,
                    SelectedMachineLossYears.Value.Revision,
                    SelectedMachineLossCategory.Value.Key,
                    SelectedBasicUnitPriceYears.Value.Year,
                    SelectedBasicUnitPriceYears.Value.Month,
                    SelectedBasicUnitPriceYears.Value.Revision,
                    SelectedBasicUnitPriceCategory.Value.Key,
                    SelectedERAMachineLossYears.Value.Year,
                    SelectedERAMachineLossYears.Value.Month,
                    SelectedERAMachineLossYears.Value.Revision,
                    SelectedERAMachineLossDistrict.Value.Key,
                    date,
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode
                );

                // Reached only when Merge returns without throwing.
                var messagaBoxView = new MessageBoxView("Privizo", "正常に終了しました");
                messagaBoxView.ShowDialog();
            }
            catch (Exception ex)
            {
                var messagaBoxView = new MessageBoxView("Privizo", ex.Message);
                messagaBoxView.ShowDialog();
            }
        }
        
        /// <summary>
        /// マシンロスの年度取得
        /// </summary>
        private void GetMachineLossYears()
        {
            MachineLossModel model = new MachineLossModel();
            // Each row's year, month and revision become one list entry, in the order the model
            // returns the rows.
            MachineLossYears.Value = model.GetMachineLossYears().Select(x 
                => new YearsListViewModel(x.MachineLossYear, x.MachineLossMonth, x.MachineLossRevision)).ToList();
        }

        /// <summary>
        /// マシンロスのエリア取得
        /// </summary>
        private void GetMachineLossCategories()
        {
            // When the selection becomes null, there is nothing to look up, and the current area
            // list is left as it is.
            if (SelectedMachineLossYears.Value == null)
            {
                return;
            }

            MachineLossModel model = new MachineLossModel();
            List<MachineLossCategoryDBEntity> machineLossCategories = model.GetMachineLossCategories(SelectedMachineLossYears.Value.Year, SelectedMachineLossYears.Value.Month, SelectedMachineLossYears.Value.Revision);
            // An empty result sets the list to null rather than to an empty list.
            if (machineLossCategories.Count == 0)
            {
                MachineLossCategories.Value = null;
                return;
            }
            
            MachineLossCategories.Value = machineLossCategories
                .Select(x => new KeyValueListViewModel(x.MachineLossCategoryCode, x.MachineLossCategoryName)).ToList();
        }

        /// <summary>
        /// 基本工事単価の年度を取得
        /// </summary>
        private void GetBasicUnitPriceYears()
        {
            var model = new BasicUnitPriceModel();
            BasicUnitPriceYears.Value = model.GetBasicUnitPriceYears().Select(x
                => new YearsListViewModel(x.BasicUnitPriceYear, x.BasicUnitPriceMonth, x.BasicUnitPriceRevision)).ToList();
        }

        /// <summary>
        /// 基本工事単価の工期タイプを取得
        /// </summary>
        private void GetBasicUnitPriceCategories()
        {
            // Same guard as the area lookup: a null year selection leaves the work period type
            // list unchanged.
            if (SelectedBasicUnitPriceYears.Value == null)
            {
                return;
            }

            var model = new BasicUnitPriceModel();
            var basicUnitPriceCategories = model.GetBasicUnitPriceCategories(SelectedBasicUnitPriceYears.Value.Year, SelectedBasicUnitPriceYears.Value.Month, SelectedBasicUnitPriceYears.Value.Revision);
            
            // As with areas, no rows for the chosen year yield a null list.
            if (basicUnitPriceCategories.Count == 0)
            {
                BasicUnitPriceCategories.Value = null;
                return;
            }

            BasicUnitPriceCategories.Value = basicUnitPriceCategories
                .Select(x => new KeyValueListViewModel(x.BasicUnitPriceCategoryCode, x.BasicUnitPriceCategoryName)).ToList();
        }
        
        /// <summary>
        /// ERAマシンロス年度取得
        /// </summary>
        private void GetERAMachineLossYears()
        {
            ERAMachineLossModel model = new ERAMachineLossModel();
            ERAMachineLossYears.Value = model.GetERAMachineLossYears().Select(x 
                => new YearsListViewModel(x.ERAMachineLossYear, x.ERAMachineLossMonth, x.ERAMachineLossRevision)).ToList();
        }

        /// <summary>
        /// ERAマシンロス保安管轄取得
        /// </summary>
        private void GetERAMachineLossDistricts()
        {
            // A null year selection leaves the district list unchanged.
            if (SelectedERAMachineLossYears.Value == null)
            {
                return;
            }

            ERAMachineLossModel model = new ERAMachineLossModel();
            // Unlike the other two lookups, no Count check is made here, so an empty result
            // becomes an empty list rather than null.
            ERAMachineLossDistricts.Value = model.GetERAMachineLossDistricts
            (
                SelectedERAMachineLossYears.Value.Year,
                SelectedERAMachineLossYears.Value.Month,
                SelectedERAMachineLossYears.Value.Revision
            ).Select(x => new KeyValueListViewModel(x.ERAMachineLossDistrictCode, x.ERAMachineLossDistrictName)).ToList();
        }

        /// <summary>
        /// ナビゲーションの対象かどうか
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for navigation to this view while it
            // is still in the region, so the current selections are kept.
            return true;
        }
        
        /// <summary>
        /// 画面から離れる時
        /// </summary>
        /// <param name="navigationContext">遷移時の情報</param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// 画面遷移された時
        /// </summary>
        /// <param name="navigationContext">遷移時の情報</param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
