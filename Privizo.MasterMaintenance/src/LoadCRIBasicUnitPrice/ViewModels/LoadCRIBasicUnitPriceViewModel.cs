/*
 * Drives a screen that imports construction price unit data for one revision year/month and one
 * district. The user picks or creates a revision entry and a district; both are read from and
 * written through CRIBasicUnitPriceModel. The user also chooses two Excel files, three single CSV
 * files and a list of further CSV files, then runs the import through LoadCRIBasicUnitPriceModel.
 * The constructor wires each command to a private method and loads the revision list. Changing the
 * selected revision reloads its districts. The import command is enabled only while every required
 * selection and path is present.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Prism.Regions;
using Microsoft.Win32;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Pages.LoadCRIBasicUnitPrice.ViewModels
{
    /// <summary>
    /// 建設物価単価取込(ViewModel)
    /// </summary>
    class LoadCRIBasicUnitPriceViewModel : IRegionMemberLifetime, INavigationAware
    {
        #region プロパティ

        /// <summary>
        /// リージョンマネージャから破棄するかの取得/設定.
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        /// <summary>
        /// リージョンマネージャ
        /// </summary>
        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// 改訂年月リスト.
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> CRIBasicUnitPriceYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        
        /// <summary>
        /// 選択された改訂年月リスト.
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedCRIBasicUnitPriceYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// 適用地域リスト.
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> CRIBasicUnitPriceDistricts { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>
        /// 選択された適用地域リスト.
        /// </summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedCRIBasicUnitPriceDistrict { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>
        /// 公共設計労務単価・市場単価表のファイルパスリスト
        /// </summary>
        public ReactiveProperty<PathListViewModel> CRIBasicUnitPriceUnitPath { get; private set; } = new ReactiveProperty<PathListViewModel>();

        /// <summary>
        /// 建設資材物価指数(東京・建物物価)のファイルパスリスト
        /// </summary>
        public ReactiveProperty<PathListViewModel> CRIBasicUnitPriceCityPath { get; private set; } = new ReactiveProperty<PathListViewModel>();

        /// <summary>
        /// 建設物価単価ファイル(分類①)
        /// </summary>
        public ReactiveProperty<PathListViewModel> CRIBasicUnitPriceCategory1Path { get; private set; } = new ReactiveProperty<PathListViewModel>();

        /// <summary>
        /// 建設物価単価ファイル(分類②)
        /// </summary>
        public ReactiveProperty<PathListViewModel> CRIBasicUnitPriceCategory2Path { get; private set; } = new ReactiveProperty<PathListViewModel>();

        /// <summary>
        /// 建設物価単価ファイル(分類③)
        /// </summary>
        public ReactiveProperty<PathListViewModel> CRIBasicUnitPriceCategory3Path { get; private set; } = new ReactiveProperty<PathListViewModel>();

        /// <summary>
        /// 建設物価単価・ CSVファイルのファイルパスリスト
        /// </summary>
        public ReactiveProperty<List<PathListViewModel>> CRIBasicUnitPricePaths { get; private set; } = new ReactiveProperty<List<PathListViewModel>>();

        /// <summary>
        /// 公共設計労務単価・市場単価表のコンボリスト.
        /// </summary>
        public ExcelVersionViewModel<CRIUnitExcelVersion> UnitExcelVersion { get; } = new ExcelVersionViewModel<CRIUnitExcelVersion>();

        /// <summary>
        /// 建設資材物価指数(東京・建物物価)のコンボリスト
        /// </summary>
        public ExcelVersionViewModel<CRICityExcelVersion> CityExcelVersion { get; } = new ExcelVersionViewModel<CRICityExcelVersion>();

        /// <summary>
        /// Each command is created and subscribed in the constructor, so the setters stay private.
        /// Only ExecuteCommand has a can-execute condition; every other command is always enabled.
        /// </summary>
        public ReactiveCommand EntryCRIBasicUnitPriceYearsCommand { get; private set; }
        public ReactiveCommand DeleteCRIBasicUnitPriceYearsCommand { get; private set; }
        public ReactiveCommand EntryCRIBasicUnitPriceDistrictCommand { get; private set; }
        public ReactiveCommand DeleteCRIBasicUnitPriceDistrictCommand { get; private set; }
        public ReactiveCommand ReferenceExcelFileCRIBasicUnitPriceUnitCommand { get; private set; }
        public ReactiveCommand ReferenceExcelFileCRIBasicUnitPriceCityCommand { get; private set; }
        public ReactiveCommand ReferenceCSVFileCRIBasicUnitPriceCategory1Command { get; private set; }
        public ReactiveCommand ReferenceCSVFileCRIBasicUnitPriceCategory2Command { get; private set; }
        public ReactiveCommand ReferenceCSVFileCRIBasicUnitPriceCategory3Command { get; private set; }
        public ReactiveCommand ReferenceCSVFileCRIBasicUnitPriceCommand { get; private set; }
        public ReactiveCommand RemoveCSVFileCRIBasicUnitPriceCommand { get; private set; }
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// 建設物価単価のViewModel
        /// </summary>
        /// <param name="regionManager"></param>
        public LoadCRIBasicUnitPriceViewModel(IRegionManager regionManager)
        {
            // Kept for Return, which navigates the main region back to the menu.
            RegionManager = regionManager;
            // 改訂年月の登録
            this.EntryCRIBasicUnitPriceYearsCommand = new ReactiveCommand();
            // Subscribe runs the handler each time the view executes the command; the parameter is
            // ignored.
            this.EntryCRIBasicUnitPriceYearsCommand.Subscribe(_ => this.EntryCRIBasicUnitPriceYears());
            // 改訂年月の削除
            this.DeleteCRIBasicUnitPriceYearsCommand = new ReactiveCommand();
            this.DeleteCRIBasicUnitPriceYearsCommand.Subscribe(_ => this.DeleteCRIBasicUnitPriceYears());

            // 適用地域の登録
            this.EntryCRIBasicUnitPriceDistrictCommand = new ReactiveCommand();
            this.EntryCRIBasicUnitPriceDistrictCommand.Subscribe(_ => this.EntryCRIBasicUnitPriceDistrict());
            // 適用地域の削除
            this.DeleteCRIBasicUnitPriceDistrictCommand = new ReactiveCommand();
            this.DeleteCRIBasicUnitPriceDistrictCommand.Subscribe(_ => this.DeleteCRIBasicUnitPriceDistrict());

            // 公共設計労務単価・市場単価表をファイルダイアログから選択
            this.ReferenceExcelFileCRIBasicUnitPriceUnitCommand = new ReactiveCommand();
            this.ReferenceExcelFileCRIBasicUnitPriceUnitCommand.Subscribe(_ => this.ReferenceExcelFileCRIBasicUnitPriceUnit());
            // 建設資材物価指数(東京・建物物価)をファイルダイアログから選択
            this.ReferenceExcelFileCRIBasicUnitPriceCityCommand = new ReactiveCommand();
            this.ReferenceExcelFileCRIBasicUnitPriceCityCommand.Subscribe(_ => this.ReferenceExcelFileCRIBasicUnitPriceCity());

            // 建設物価単価ファイル参照(分類①)
            this.ReferenceCSVFileCRIBasicUnitPriceCategory1Command = new ReactiveCommand();
            this.ReferenceCSVFileCRIBasicUnitPriceCategory1Command.Subscribe(_ => this.ReferenceCSVFileCRIBasicUnitPriceCategory1());
            // 建設物価単価ファイル参照(分類②)
            this.ReferenceCSVFileCRIBasicUnitPriceCategory2Command = new ReactiveCommand();
            this.ReferenceCSVFileCRIBasicUnitPriceCategory2Command.Subscribe(_ => this.ReferenceCSVFileCRIBasicUnitPriceCategory2());
            // 建設物価単価ファイル参照(分類③)
            this.ReferenceCSVFileCRIBasicUnitPriceCategory3Command = new ReactiveCommand();
            this.ReferenceCSVFileCRIBasicUnitPriceCategory3Command.Subscribe(_ => this.ReferenceCSVFileCRIBasicUnitPriceCategory3());
            // 建設物価単価ファイル参照
            this.ReferenceCSVFileCRIBasicUnitPriceCommand = new ReactiveCommand();
            this.ReferenceCSVFileCRIBasicUnitPriceCommand.Subscribe(_ => this.ReferenceCSVFileCRIBasicUnitPrice());
            // 建設単価ファイル削除
            this.RemoveCSVFileCRIBasicUnitPriceCommand = new ReactiveCommand();
            this.RemoveCSVFileCRIBasicUnitPriceCommand.Subscribe(_ => this.RemoveCSVFileCRIBasicUnitPrice());

            // 戻る処理
            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => this.Return());

            // 取込処理
            this.ExecuteCommand = new[]
            {
                SelectedCRIBasicUnitPriceYears.Select(x => x != null),
                SelectedCRIBasicUnitPriceDistrict.Select(x => x != null),
                CRIBasicUnitPriceUnitPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
                CRIBasicUnitPriceCityPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
                CRIBasicUnitPriceCategory1Path.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
                CRIBasicUnitPriceCategory2Path.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
                CRIBasicUnitPriceCategory3Path.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
                CRIBasicUnitPricePaths.Select(x => x != null && x.Count > 0),
                UnitExcelVersion.RpIsPrepared.Select(x => x),
                CityExcelVersion.RpIsPrepared.Select(x => x),
            }.CombineLatest(s => s.All(x => x)).ToReactiveCommand();
            // The array above feeds ten boolean streams into CombineLatest, and CanExecute is the
            // AND of their latest values. For example, if only Category3Path is still null, one
            // stream is false and the command stays disabled. Setting that path re-evaluates the
            // condition and enables the command. Execute relies on this gate when it dereferences
            // each Value without null checks.
            this.ExecuteCommand.Subscribe(_ => this.Execute());

            // The handler is attached before the first load, so every later change of the selected
            // revision reloads the district list. The initial GetCRIBasicUnitPriceYears call does
            // not set a selection, so no districts load at construction.
            this.SelectedCRIBasicUnitPriceYears.PropertyChanged += SelectedCRIBasicUnitPriceYears_PropertyChanged;

            // 改訂年月の情報を取得
            GetCRIBasicUnitPriceYears();
        }

        /// <summary>
        /// The finalizer detaches the handler that the constructor attached to the revision
        /// selection.
        /// </summary>
        ~LoadCRIBasicUnitPriceViewModel()
        {
            this.SelectedCRIBasicUnitPriceYears.PropertyChanged -= SelectedCRIBasicUnitPriceYears_PropertyChanged;
        }

        #endregion

        #region プロパティ変更対応

        /// <summary>
        /// 改訂年月の変更時に適用地域を取得します.
        /// </summary>
        /// <param name="sender">対象データ</param>
        /// <param name="e">変更引数</param>
        private void SelectedCRIBasicUnitPriceYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // 適用地域の情報を取得
            GetCRIBasicUnitPriceDistricts();
        }

        #endregion

        #region 登録・削除状態制御

        /// <summary>
        /// 改訂年月の登録
        /// </summary>
        private void EntryCRIBasicUnitPriceYears()
        {
            // Nothing is written unless the dialog returns true, which means the user confirmed a
            // year and month.
            var window = new Windows.CreateYears.Views.CreateYearsView();
            if (window.ShowDialog() == true)
            {
                var model = new CRIBasicUnitPriceModel();

                // Year and month are taken as strings from the dialog's combo boxes and are stored
                // in the entity in that form.
                var year = window.cbYears.SelectedValue.ToString();
                var month = window.cbMonths.SelectedValue.ToString();
                
                var entity = new CRIBasicUnitPriceYearsDBEntity();
                entity.CRIBasicUnitPriceYear = year;
                entity.CRIBasicUnitPriceMonth = month;
                // The revision number comes from the model for this year and month. It is stored
                // together with them, so that year, month and revision together identify the new
                // entry.
                entity.CRIBasicUnitPriceRevision =
                    model.GetCRIBasicUnitPriceYearsMaxRevision(year, month);
                entity.Enabled = true;
                // The editing user's code comes from the DataManagerModel singleton, as in every
                // write on this screen.
                entity.UpdateUserCode =
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode;
                entity.UpdateTimestamp = DateTime.Now;

                model.EntryCRIBasicUnitPriceYears(entity);

                // The list is reloaded from the store so it includes the new entry. Find then
                // selects the row matching year, month and revision. If no row matches, the
                // selection becomes null. A new selection also triggers the district reload
                // through the PropertyChanged handler.
                GetCRIBasicUnitPriceYears();

                this.SelectedCRIBasicUnitPriceYears.Value =
                    this.CRIBasicUnitPriceYears.Value.Find(x =>
                        x.Year == entity.CRIBasicUnitPriceYear &&
                        x.Month == entity.CRIBasicUnitPriceMonth &&
                        x.Revision == entity.CRIBasicUnitPriceRevision);
            }
        }

        /// <summary>
        /// 改訂年月の削除
        /// </summary>
        private void DeleteCRIBasicUnitPriceYears()
        {
            // With no revision selected there is nothing to delete, so the call does nothing.
            if (this.SelectedCRIBasicUnitPriceYears.Value == null)
            {
                return;
            }
            var model = new CRIBasicUnitPriceModel();
            model.DeleteCRIBasicUnitPriceYears(
                this.SelectedCRIBasicUnitPriceYears.Value.Year,
                this.SelectedCRIBasicUnitPriceYears.Value.Month,
                this.SelectedCRIBasicUnitPriceYears.Value.Revision);

            // After the delete the list is reloaded. The first remaining entry is then selected,
            // or null if the list is empty.
            GetCRIBasicUnitPriceYears();

            this.SelectedCRIBasicUnitPriceYears.Value =
                this.CRIBasicUnitPriceYears.Value.FirstOrDefault();
        }

        /// <summary>
        /// 適用地域の登録
        /// </summary>
        private void EntryCRIBasicUnitPriceDistrict()
        {
            // A district always belongs to the selected revision, so without a revision selection
            // no dialog is shown.
            if (this.SelectedCRIBasicUnitPriceYears.Value == null)
            {
                return;
            }
            var window = new Windows.CreateDistrict.Views.CreateDistrictView();
            if (window.ShowDialog() == true)
            {
                var model = new CRIBasicUnitPriceModel();
                // Code and name are read as raw text from the dialog's text boxes.
                var code = window.txtDistrictCode.Text;
                var name = window.txtDistrictName.Text;

                // The entity's year, month and revision are copied from the current selection,
                // which ties the district to that revision.
                var entity = new CRIBasicUnitPriceDistrictDBEntity();
                entity.CRIBasicUnitPriceYear = this.SelectedCRIBasicUnitPriceYears.Value.Year;
                entity.CRIBasicUnitPriceMonth = this.SelectedCRIBasicUnitPriceYears.Value.Month;
                entity.CRIBasicUnitPriceRevision = this.SelectedCRIBasicUnitPriceYears.Value.Revision;
                entity.CRIBasicUnitPriceDistrictCode = code;
                entity.CRIBasicUnitPriceDistrictName = name;
                entity.Enabled = true;
                entity.UpdateUserCode = DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode;
                entity.UpdateTimestamp = System.DateTime.Now;

                model.EntryCRIBasicUnitPriceDistrict(entity);

                // The districts are reloaded for the current revision, and the new district is
                // selected by its code. Find yields null if the code is not in the reloaded list.
                GetCRIBasicUnitPriceDistricts();

                this.SelectedCRIBasicUnitPriceDistrict.Value =
                    this.CRIBasicUnitPriceDistricts.Value.Find(x =>
                        x.Key == entity.CRIBasicUnitPriceDistrictCode);
            }
        }
        
        /// <summary>
        /// 適用地域の削除
        /// </summary>
        private void DeleteCRIBasicUnitPriceDistrict()
        {
            // Deleting needs both keys: the revision (year, month, revision) and the district
            // code.
            if (this.SelectedCRIBasicUnitPriceYears.Value == null || this.SelectedCRIBasicUnitPriceDistrict.Value == null)
            {
                return;
            }
            var model = new CRIBasicUnitPriceModel();
            model.DeleteCRIBasicUnitPriceDistrict(
                this.SelectedCRIBasicUnitPriceYears.Value.Year,
                this.SelectedCRIBasicUnitPriceYears.Value.Month,
                this.SelectedCRIBasicUnitPriceYears.Value.Revision,
                this.SelectedCRIBasicUnitPriceDistrict.Value.Key);

            // Both lists are refreshed. The revision selection itself is not reassigned here, so
            // the districts reload for the same year, month and revision.
            GetCRIBasicUnitPriceYears();
            GetCRIBasicUnitPriceDistricts();

            // The first remaining district is selected, or null when none is left, which disables
            // ExecuteCommand.
            this.SelectedCRIBasicUnitPriceDistrict.Value =
                this.CRIBasicUnitPriceDistricts.Value.FirstOrDefault();
        }



        #endregion

        #region コマンド

        /// <summary>
        /// 公共設計労務単価・市場単価表のファイル参照をファイルダイアログから選択します
        /// </summary>
        private void ReferenceExcelFileCRIBasicUnitPriceUnit()
        {
            // The dialog starts in the Excel directory from the ExcelConfiguration singleton.
            // FilterIndex is 1-based, so the .xlsx filter is preselected and "All Files" stays
            // available.
            var dialog = new OpenFileDialog();
            dialog.Title = "ファイル選択";
            dialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            dialog.FilterIndex = 1;
            dialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            dialog.Multiselect = false;

            if (dialog.ShowDialog() == true)
            {
                // Assigning a new PathListViewModel replaces the Value, which re-evaluates the
                // Unit-path condition of ExecuteCommand. If the dialog is cancelled, the previous
                // path is kept.
                this.CRIBasicUnitPriceUnitPath.Value = new PathListViewModel(dialog.FileName);
            }
        }

        /// <summary>
        /// 建設資材物価指数(東京・建物物価)のファイル参照をファイルダイアログから選択
        /// </summary>
        private void ReferenceExcelFileCRIBasicUnitPriceCity()
        {
            // Same dialog setup as the Unit file. The result goes into CityPath instead.
            var dialog = new OpenFileDialog();
            dialog.Title = "ファイル選択";
            dialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            dialog.FilterIndex = 1;
            dialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            dialog.Multiselect = false;

            if (dialog.ShowDialog() == true)
            {
                this.CRIBasicUnitPriceCityPath.Value = new PathListViewModel(dialog.FileName);
            }
        }

        /// <summary>
        /// 建設物価単価ファイル(分類①)参照
        /// </summary>
        private void ReferenceCSVFileCRIBasicUnitPriceCategory1()
        {
            // The CSV dialogs start in the directory from CSVConfiguration rather than
            // ExcelConfiguration.
            var dialog = new OpenFileDialog();
            dialog.Title = "ファイル選択";
            dialog.InitialDirectory = CSVConfiguration.GetInstance().InitialDirectory;
            dialog.FilterIndex = 1;
            dialog.Filter = "CSVファイル(.csv)|*.csv|All Files (*.*)|*.*";
            dialog.Multiselect = false;

            if (dialog.ShowDialog() == true)
            {
                // Replacing the Value is what updates the Category1 condition of ExecuteCommand.
                // Cancelling keeps the earlier path.
                this.CRIBasicUnitPriceCategory1Path.Value = new PathListViewModel(dialog.FileName);
            }
        }

        /// <summary>
        /// 建設物価単価ファイル(分類②)参照
        /// </summary>
        private void ReferenceCSVFileCRIBasicUnitPriceCategory2()
        {
            var dialog = new OpenFileDialog();
            dialog.Title = "ファイル選択";
            dialog.InitialDirectory = CSVConfiguration.GetInstance().InitialDirectory;
            dialog.FilterIndex = 1;
            dialog.Filter = "CSVファイル(.csv)|*.csv|All Files (*.*)|*.*";
            dialog.Multiselect = false;

            if (dialog.ShowDialog() == true)
            {
                // Same pattern for Category2: only a confirmed dialog replaces the stored path.
                this.CRIBasicUnitPriceCategory2Path.Value = new PathListViewModel(dialog.FileName);
            }
        }

        /// <summary>
        /// 建設物価単価ファイル(分類③)参照
        /// </summary>
        private void ReferenceCSVFileCRIBasicUnitPriceCategory3()
        {
            var dialog = new OpenFileDialog();
            dialog.Title = "ファイル選択";
            dialog.InitialDirectory = CSVConfiguration.GetInstance().InitialDirectory;
            dialog.FilterIndex = 1;
            dialog.Filter = "CSVファイル(.csv)|*.csv|All Files (*.*)|*.*";
            dialog.Multiselect = false;

            if (dialog.ShowDialog() == true)
            {
                // Same pattern for Category3: only a confirmed dialog replaces the stored path.
                this.CRIBasicUnitPriceCategory3Path.Value = new PathListViewModel(dialog.FileName);
            }
        }

        /// <summary>
        /// 建設物価単価ファイル(分類④：積算単価)参照
        /// </summary>
        private void ReferenceCSVFileCRIBasicUnitPrice()
        {
            // This is the only dialog that allows several files at once, and it appends to the
            // list instead of replacing it.
            var dialog = new OpenFileDialog();
            dialog.Title = "ファイル選択";
            dialog.InitialDirectory = CSVConfiguration.GetInstance().InitialDirectory;
            dialog.FilterIndex = 1;
            dialog.Filter = "CSVファイル(.csv)|*.csv|All Files (*.*)|*.*";
            dialog.Multiselect = true;

            if (dialog.ShowDialog() == true)
            {
                // A new list is built rather than adding to the existing one. Only assigning Value
                // raises the change that re-evaluates the Count > 0 condition; adding to the old
                // list in place would not. Old entries are recreated from their paths only.
                var items = new List<PathListViewModel>();
                // 前回作成したものがある場合はその情報を設定
                if (this.CRIBasicUnitPricePaths.Value != null)
                {
                    foreach (var item in this.CRIBasicUnitPricePaths.Value)
                    {
                        items.Add(new PathListViewModel(item.Path));
                    }
                }
                // The chosen files are appended after the existing ones without a duplicate check.
                // For example, existing [a.csv] plus picks b.csv and a.csv gives [a.csv, b.csv,
                // a.csv].
                foreach (var item in dialog.FileNames)
                {
                    items.Add(new PathListViewModel(item));
                }
                // 建設物価単価ファイルの設定
                this.CRIBasicUnitPricePaths.Value = items;
            }
        }

        /// <summary>
        /// 単価ファイルを削除
        /// </summary>
        private void RemoveCSVFileCRIBasicUnitPrice()
        {
            // With no list yet there is nothing to remove.
            if (this.CRIBasicUnitPricePaths.Value == null)
            {
                return;
            }
            var items = new List<PathListViewModel>();
            foreach (var item in this.CRIBasicUnitPricePaths.Value)
            {
                // Entries whose IsSelected is false are kept. For example, [a (selected), b, c
                // (selected)] becomes [b]. Removing every entry leaves an empty list, which fails
                // Count > 0 and disables ExecuteCommand.
                if (item.IsSelected == false)
                {
                    items.Add(item);
                }
            }

            // A new list instance is assigned so that the property raises a change notification
            // and the bound view and ExecuteCommand update.
            this.CRIBasicUnitPricePaths.Value = items;
        }

        /// <summary>
        /// 戻る処理.
        /// </summary>
        private void Return()
        {
            // Setting KeepAlive to false before navigating lets Prism remove this view from the
            // region when it is navigated away from. Without this, the instance and its selections
            // would be reused.
            this.KeepAlive = false;
            // This navigates the "MainRegion" region to "MainMenuView".
            this.RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        /// <summary>
        /// 取込処理.
        /// </summary>
        private void Execute()
        {
            // Any exception from Load is caught and its message is shown in the app's message box.
            // The screen state is left unchanged so the user can correct inputs and run again.
            try
            {
                // Load receives the revision key (year, month, revision), the district code, the
                // two Excel paths, the three category CSV paths, and the path list turned into
                // strings. It also receives the versions chosen in both Excel version combos, the
                // user code and the current time.
                var model = new LoadCRIBasicUnitPriceModel();
                model.Load(
                    this.SelectedCRIBasicUnitPriceYears.Value.Year,
                    this.SelectedCRIBasicUnitPriceYears.Value.Month,
                    this.SelectedCRIBasicUnitPriceYears.Value.Revision,
                    this.SelectedCRIBasicUnitPriceDistrict.Value.Key,
                    this.CRIBasicUnitPriceUnitPath.Value.Path,
                    this.CRIBasicUnitPriceCityPath.Value.Path,
                    this.CRIBasicUnitPriceCategory1Path.Value.Path,
                    this.CRIBasicUnitPriceCategory2Path.Value.Path,
                    this.CRIBasicUnitPriceCategory3Path.Value.Path,
                    this.CRIBasicUnitPricePaths.Value.Select(x => x.Path).ToList(),
                    this.UnitExcelVersion.GetVersion(),
                    this.CityExcelVersion.GetVersion(),
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode,
                    System.DateTime.Now);

                // A success message is shown only when Load returns without throwing.
                var message = new Windows.MessageBox.Views.MessageBoxView("Privizo", "正常に終了しました");
                message.ShowDialog();
            }
            catch (Exception exp)
            {
                // Only exp.Message is shown; the exception is not rethrown.
                var message = new Windows.MessageBox.Views.MessageBoxView("Privizo", exp.Message);
                message.ShowDialog();
            }
        }

        /// <summary>
        /// 改訂年月の情報を取得します
        /// </summary>
        private void GetCRIBasicUnitPriceYears()
        {
            // The whole list is replaced with one view-model row per stored entry, built from
            // year, month and revision. The current selection is not changed here; callers that
            // need a new selection set it afterwards.
            var model = new CRIBasicUnitPriceModel();
            this.CRIBasicUnitPriceYears.Value = 
                model.GetCRIBasicUnitPriceYears()
                    .Select(x => new YearsListViewModel(x.CRIBasicUnitPriceYear, x.CRIBasicUnitPriceMonth, x.CRIBasicUnitPriceRevision))
                    .ToList();
        }

        /// <summary>
        /// 適用地域の情報を取得します
        /// </summary>
        private void GetCRIBasicUnitPriceDistricts()
        {
            // With no revision selected, the district list is left as it is and no query is made.
            if (this.SelectedCRIBasicUnitPriceYears.Value == null)
            {
                return;
            }
            var model = new CRIBasicUnitPriceModel();
            // The model is queried with the selected year, month and revision. Each result becomes
            // a key/value row, with the district code as Key, which the select-by-code and delete
            // steps match on.
            this.CRIBasicUnitPriceDistricts.Value =
                model.GetCRIBasicUnitPriceDistricts(
                    this.SelectedCRIBasicUnitPriceYears.Value.Year,
                    this.SelectedCRIBasicUnitPriceYears.Value.Month,
                    this.SelectedCRIBasicUnitPriceYears.Value.Revision)
                    .Select(x => new KeyValueListViewModel(x.CRIBasicUnitPriceDistrictCode, x.CRIBasicUnitPriceDistrictName))
                    .ToList();
        }
        
        #endregion

        #region インターフェースの実装

        /// <summary>
        /// Returning true makes Prism reuse this instance for every navigation to the view while it
        /// is kept alive.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// No state is saved or cleared when leaving the view.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Nothing is reloaded on arrival, so selections and paths persist between visits as long
        /// as KeepAlive stays true.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {}
        #endregion
    }
}
