/*
 * Drives a screen that merges the CRI and ERA basic unit prices into a chosen basic unit price
 * revision, using a CSV file picked as the optimisation specification. The constructor wires the
 * commands, defaults the update date and merge mode, and loads the three year lists. Picking a
 * year then fills the dependent lists: the basic unit price year fills the CRI and ERA category
 * lists, and the CRI and ERA years fill their district lists. The Execute button is enabled only
 * while nine input conditions all hold. Execute then passes every selection to
 * MergeCRIAndERABasicUnitPriceModel.Merge and reports success or the exception message in a
 * message box.
 */
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;

namespace Privizo.MasterMaintenance.Pages.MergeCRIAndERABasicUnitPrice.ViewModels
{
    /// <summary>
    /// Serves as a Prism region member: KeepAlive tells the region whether to keep this view when
    /// it is left, and the INavigationAware members let navigation reuse this instance.
    /// </summary>
    class MergeCRIAndERABasicUnitPriceViewModel : IRegionMemberLifetime, INavigationAware
    {
        /// <summary>
        /// リージョンマネージャ
        /// </summary>
        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// 適正化仕様書との突合ボタンコマンド
        /// </summary>
        public ReactiveCommand ReferenceExcelFileMatchingCommand { get; private set; }

        /// <summary>
        /// 戻るボタンコマンド
        /// </summary>
        public ReactiveCommand ReturnCommand { get; private set; }

        /// <summary>
        /// 実行ボタンコマンド
        /// </summary>
        public ReactiveCommand ExecuteCommand { get; private set; }

        /// <summary>
        /// 維持フラグ
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        /// <summary>
        /// 更新日
        /// </summary>
        public ReactiveProperty<string> UpdateDate { get; set; } = new ReactiveProperty<string>();

        /// <summary>
        /// 統合モード(平均)
        /// </summary>
        public ReactiveProperty<bool> MergeModeAverage { get; set; } = new ReactiveProperty<bool>();

        /// <summary>
        /// 統合モード(最低)
        /// </summary>
        public ReactiveProperty<bool> MergeModeMinimum { get; set; } = new ReactiveProperty<bool>();

        /// <summary>
        /// 基準単価年度リスト
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> BasicUnitPriceYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();

        /// <summary>
        /// 選択した基準単価年度
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedBasicUnitPriceYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// 適正化仕様書パス
        /// </summary>
        public ReactiveProperty<PathListViewModel> MatchingPath { get; private set; } = new ReactiveProperty<PathListViewModel>();

        /// <summary>
        /// CRIの基準単価区分リスト
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> CRIBasicUnitPriceCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>
        /// 選択したCRIの基準単価区分
        /// </summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedCRIBasicUnitPriceCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>
        /// CRIの基準単価年度リスト
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> CRIBasicUnitPriceYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();

        /// <summary>
        /// 選択したCRIの基準単価年度
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedCRIBasicUnitPriceYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// CRIの基準単価地区リスト
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> CRIBasicUnitPriceDistricts { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>
        /// 選択したCRIの基準単価地区
        /// </summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedCRIBasicUnitPriceDistrict { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>
        /// ERAの基準単価区分リスト
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> ERABasicUnitPriceCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>
        /// 選択したERAの基準単価区分
        /// </summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedERABasicUnitPriceCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>
        /// ERAの基準単価年度リスト
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> ERABasicUnitPriceYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();

        /// <summary>
        /// 選択したERAの基準単価年度
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedERABasicUnitPriceYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// ERAの基準単価地区リスト
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> ERABasicUnitPriceDistricts { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>
        /// 選択したERAの基準単価地区
        /// </summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedERABasicUnitPriceDistrict { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="regionManager"></param>
        public MergeCRIAndERABasicUnitPriceViewModel(IRegionManager regionManager)
        {
            this.RegionManager = regionManager;

            // Opens a file dialog to pick the specification CSV; a chosen file becomes
            // MatchingPath.
            this.ReferenceExcelFileMatchingCommand = new ReactiveCommand();
            this.ReferenceExcelFileMatchingCommand.Subscribe(_ => this.ReferenceExcelFileMatching());

            // Goes back to the main menu and lets the region drop this view.
            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => this.Return());

            // Builds one boolean stream per required input and combines their latest values;
            // Aggregate ANDs them, so the command can execute only when every input is set. For
            // example, if all selections are made but the ERA district is still null, the last
            // stream yields false and the button stays disabled.
            this.ExecuteCommand = new[]
                {
                this.UpdateDate.Select(x => string.IsNullOrEmpty(x) == false),
                this.SelectedBasicUnitPriceYears.Select(x => x is YearsListViewModel),
                this.MatchingPath.Select(x => x is PathListViewModel && string.IsNullOrEmpty(x.Path) == false),
                this.SelectedCRIBasicUnitPriceCategory.Select(x => x is KeyValueListViewModel),
                this.SelectedCRIBasicUnitPriceYears.Select(x => x is YearsListViewModel),
                this.SelectedCRIBasicUnitPriceDistrict.Select(x => x is KeyValueListViewModel),
                this.SelectedERABasicUnitPriceCategory.Select(x => x is KeyValueListViewModel),
                this.SelectedERABasicUnitPriceYears.Select(x => x is YearsListViewModel),
                this.SelectedERABasicUnitPriceDistrict.Select(x => x is KeyValueListViewModel)
            }.CombineLatest(r => r.Aggregate((s, t) => s && t)).ToReactiveCommand();
            this.ExecuteCommand.Subscribe(_ => this.Execute());

            // ReactiveProperty raises PropertyChanged when Value changes, so each year selection
            // reloads its dependent list; the handlers do not check the property name.
            this.SelectedBasicUnitPriceYears.PropertyChanged += SelectedBasicUnitPriceYears_PropertyChanged;
            this.SelectedCRIBasicUnitPriceYears.PropertyChanged += SelectedCRIBasicUnitPriceYears_PropertyChanged;
            this.SelectedERABasicUnitPriceYears.PropertyChanged += SelectedERABasicUnitPriceYears_PropertyChanged;

            // Defaults the update date to today in yyyy/MM/dd form, which Execute parses back with
            // DateTime.TryParse.
            this.UpdateDate.Value = DateTime.Now.ToString("yyyy/MM/dd");

            // Average is the default mode; Execute sends Minimum only when MergeModeMinimum is
            // true.
            this.MergeModeAverage.Value = true;
            this.MergeModeMinimum.Value = false;

            // Only the year lists are loaded up front; categories and districts wait until a year
            // is selected.
            this.GetBasicUnitPriceYears();
            this.GetCRIBasicUnitPriceYears();
            this.GetERABasicUnitPriceYears();
        }

        ~MergeCRIAndERABasicUnitPriceViewModel()
        {
            // Detaches the handler for the basic unit price year selection when the instance is
            // finalized.
            this.SelectedBasicUnitPriceYears.PropertyChanged -= SelectedBasicUnitPriceYears_PropertyChanged;
        }

        private void SelectedBasicUnitPriceYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Refills both the CRI and the ERA category lists from the selected basic unit price
            // year.
            this.GetBasicUnitPriceCategories();
        }

        private void SelectedCRIBasicUnitPriceYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Refills the CRI district list for the newly selected CRI year.
            this.GetCRIBasicUnitPriceDistricts();
        }

        private void SelectedERABasicUnitPriceYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Refills the ERA district list for the newly selected ERA year.
            this.GetERABasicUnitPriceDistricts();
        }

        /// <summary>
        /// 適正化仕様書との突合ボタン押下
        /// </summary>
        private void ReferenceExcelFileMatching()
        {
            // ファイル選択ダイアログ
            OpenFileDialog fileDlg = new OpenFileDialog
            {
                Title = "ファイル選択",
                InitialDirectory = CSVConfiguration.GetInstance().InitialDirectory,
                FilterIndex = 1,
                Filter = "CSVファイル(.csv)|*.csv|All Files (*.*)|*.*",
                Multiselect = false
            };

            // ShowDialog returns a nullable bool, so a cancelled or closed dialog (false or null)
            // leaves the current path unchanged.
            if (fileDlg.ShowDialog() == true)
            {
                // Setting the path feeds the MatchingPath condition, which can enable
                // ExecuteCommand.
                this.MatchingPath.Value = new PathListViewModel(fileDlg.FileName);
            }
        }

        /// <summary>
        /// 戻る処理
        /// </summary>
        private void Return()
        {
            // With KeepAlive false, the region removes this view once navigation leaves it, so the
            // screen's state is not kept.
            this.KeepAlive = false;
            this.RegionManager.RequestNavigate("MainRegion", "MainMenuView");

        }

        private void Execute()
        {
            DateTime updateDate;
            // The update date stays editable after the command is enabled, so text that cannot be
            // parsed ends Execute silently, with no message and no merge.
            if (DateTime.TryParse(this.UpdateDate.Value, out updateDate) == false)
            {
                return;
            }

            // Any exception thrown while merging is caught and its message shown, so a failure
            // never leaves this method.
            try
            {
                var model = new MergeCRIAndERABasicUnitPriceModel();
                // The enable conditions guarantee that every selection dereferenced here is
                // non-null. The mode is sent as an Int16: MergeModeMinimum true gives 1, and
                // anything else gives 2 (Average). The literal "S" is passed as it stands. The
                // user code comes from the DataManagerModel singleton.
                model.Merge(this.SelectedBasicUnitPriceYears.Value.Year
                    , this.SelectedBasicUnitPriceYears.Value.Month
                    , this.SelectedBasicUnitPriceYears.Value.Revision
                    , this.MatchingPath.Value.Path
                    , this.MergeModeMinimum.Value == true? (Int16)EnumMergeMode.Minimum: (Int16)EnumMergeMode.Average
                    , this.SelectedCRIBasicUnitPriceCategory.Value.Key
                    , this.SelectedCRIBasicUnitPriceYears.Value.Year
                    , this.SelectedCRIBasicUnitPriceYears.Value.Month
                    , this.SelectedCRIBasicUnitPriceYears.Value.Revision
                    , this.SelectedCRIBasicUnitPriceDistrict.Value.Key
                    , this.SelectedERABasicUnitPriceCategory.Value.Key
                    , this.SelectedERABasicUnitPriceYears.Value.Year
                    , this.SelectedERABasicUnitPriceYears.Value.Month
                    , this.SelectedERABasicUnitPriceYears.Value.Revision
                    , this.SelectedERABasicUnitPriceDistrict.Value.Key
                    , "S"
                    , updateDate
                    , DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);

                // Shown only after Merge returns without throwing.
                MessageBoxView msg = new MessageBoxView("Privizo", "正常に終了しました");
                msg.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBoxView msg = new MessageBoxView("Privizo", ex.Message);
                msg.ShowDialog();
            }
        }

        private void GetBasicUnitPriceYears()
        {
            var model = new BasicUnitPriceModel();
            // Maps each stored year, month and revision triple into a YearsListViewModel for the
            // basic unit price year selector.
            this.BasicUnitPriceYears.Value = model.GetBasicUnitPriceYears().Select(x => new YearsListViewModel(x.BasicUnitPriceYear, x.BasicUnitPriceMonth, x.BasicUnitPriceRevision)).ToList();
        }

        private void GetBasicUnitPriceCategories()
        {
            // A null selection (for example while the list is being replaced) ends the method, so
            // existing category lists stay as they are.
            if(this.SelectedBasicUnitPriceYears.Value is YearsListViewModel == false)
            {
                return;
            }

            var model = new BasicUnitPriceModel();
            // Categories are fetched once and used for both the CRI and the ERA side, so both
            // lists always offer the same codes and names.
            var list = model.GetBasicUnitPriceCategories(this.SelectedBasicUnitPriceYears.Value.Year, this.SelectedBasicUnitPriceYears.Value.Month, this.SelectedBasicUnitPriceYears.Value.Revision);

            // An empty result sets the list to null rather than an empty list; for example, a year
            // with zero categories leaves both category selectors with no items source.
            if (list.Count == 0)
            {
                this.CRIBasicUnitPriceCategories.Value = null;
            }
            else
            {
                // Each side gets its own list of KeyValueListViewModel objects, built from the
                // same rows, with the category code as Key and the name as Value.
                this.CRIBasicUnitPriceCategories.Value = list.Select(x => new KeyValueListViewModel(x.BasicUnitPriceCategoryCode, x.BasicUnitPriceCategoryName)).ToList();
            }

            // Uses the same empty-to-null rule for the ERA side as for the CRI side above.
            if (list.Count == 0)
            {
                this.ERABasicUnitPriceCategories.Value = null;
            }
            else
            {
                this.ERABasicUnitPriceCategories.Value = list.Select(x => new KeyValueListViewModel(x.BasicUnitPriceCategoryCode, x.BasicUnitPriceCategoryName)).ToList();
            }
        }

        private void GetCRIBasicUnitPriceYears()
        {
            var model = new CRIBasicUnitPriceModel();
            // Loads the CRI year, month and revision triples for the CRI year selector.
            this.CRIBasicUnitPriceYears.Value = model.GetCRIBasicUnitPriceYears().Select(x => new YearsListViewModel(x.CRIBasicUnitPriceYear, x.CRIBasicUnitPriceMonth, x.CRIBasicUnitPriceRevision)).ToList();
        }

        private void GetCRIBasicUnitPriceDistricts()
        {
            // Without a selected CRI year there is nothing to query, so the district list is left
            // as it is.
            if (this.SelectedCRIBasicUnitPriceYears.Value is YearsListViewModel == false)
            {
                return;
            }

            var model = new CRIBasicUnitPriceModel();
            // Unlike the category lists, an empty district result is kept as an empty list, not
            // null. The district code becomes the Key sent to Merge.
            this.CRIBasicUnitPriceDistricts.Value = model.GetCRIBasicUnitPriceDistricts(this.SelectedCRIBasicUnitPriceYears.Value.Year, this.SelectedCRIBasicUnitPriceYears.Value.Month, this.SelectedCRIBasicUnitPriceYears.Value.Revision).Select(x => new KeyValueListViewModel(x.CRIBasicUnitPriceDistrictCode, x.CRIBasicUnitPriceDistrictName)).ToList();
        }

        private void GetERABasicUnitPriceYears()
        {
            var model = new ERABasicUnitPriceModel();
            // Loads the ERA year, month and revision triples for the ERA year selector.
            this.ERABasicUnitPriceYears.Value = model.GetERABasicUnitPriceYears().Select(x => new YearsListViewModel(x.ERABasicUnitPriceYear, x.ERABasicUnitPriceMonth, x.ERABasicUnitPriceRevision)).ToList();
        }

        private void GetERABasicUnitPriceDistricts()
        {
            // Without a selected ERA year there is nothing to query, so the district list is left
            // as it is.
            if (this.SelectedERABasicUnitPriceYears.Value is YearsListViewModel == false)
            {
                return;
            }

            var model = new ERABasicUnitPriceModel();
            // An empty district result stays an empty list. The district code becomes the Key sent
            // to Merge.
            this.ERABasicUnitPriceDistricts.Value = model.GetERABasicUnitPriceDistricts(this.SelectedERABasicUnitPriceYears.Value.Year, this.SelectedERABasicUnitPriceYears.Value.Month, this.SelectedERABasicUnitPriceYears.Value.Revision).Select(x => new KeyValueListViewModel(x.ERABasicUnitPriceDistrictCode, x.ERABasicUnitPriceDistrictName)).ToList();
        }

        /// <summary>
        /// ナビゲーション対象がこのインスタンスを処理するかどうか
        /// </summary>
        /// <param name="navigationContext">ナビゲーションコンテキスト</param>
        /// <returns>ナビゲーション対象がこのインスタンスを処理できる場合はtrue、それ以外はfalse</returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always true, so navigating to this view reuses the existing instance while the
            // region still holds it, instead of creating a new one.
            return true;
        }

        /// <summary>
        /// ナビゲーションの離脱時に呼ばれます
        /// </summary>
        /// <param name="navigationContext">ナビゲーションコンテキスト</param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// このインスタンスに対してナビゲーションが行われた後に呼ばれます
        /// </summary>
        /// <param name="navigationContext">ナビゲーションコンテキスト</param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// These values are cast to Int16 and sent to Merge as the merge mode code.
        /// </summary>
        private enum EnumMergeMode
        {
            Minimum = 1,
            Average = 2
        }
    }
}
