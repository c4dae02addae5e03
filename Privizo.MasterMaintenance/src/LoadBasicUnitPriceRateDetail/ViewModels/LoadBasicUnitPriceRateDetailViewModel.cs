/*
 * Drives a screen that imports rate-detail Excel files for one chosen base unit price period and
 * cost category. The constructor wires the commands, hooks the two selection handlers and loads
 * the period list, so choosing a period reloads the categories, and choosing a category rebuilds
 * the shared duplicate-check data and reloads the unit price list. File paths are collected
 * through the reference and exclude commands. Execute passes the selections, paths, Excel version
 * and current management user code to a load model through the base class duplicate check, then
 * refreshes the unit price list and reports success or the exception message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;

namespace Privizo.MasterMaintenance.Pages.LoadBasicUnitPriceRateDetail.ViewModels
{
    /// <summary>
    /// 歩掛標準書取込　画面ViewModel
    /// </summary>
    internal class LoadBasicUnitPriceRateDetailViewModel : BaseDuplicateCheckableViewModel
    {
        /// <summary>基準単価　年選択リスト</summary>
        public ReactiveProperty<List<YearsListViewModel>> BasicUnitPriceYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();

        /// <summary>選択基準単価　年　見出し</summary>
        public ReactiveProperty<YearsListViewModel> SelectedBasicUnitPriceYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>基準単価　費目リスト</summary>
        public ReactiveProperty<List<KeyValueListViewModel>> BasicUnitPriceCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>選択リストアイテム　費目見出し</summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedBasicUnitPriceCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>選択リストアイテム　工種リスト</summary>
        public ReactiveProperty<List<KeyValueListViewModel>> BasicUnitPrices { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>リストアイテム　歩掛標準書明細リスト</summary>
        public ReactiveProperty<List<PathListViewModel>> BasicUnitPriceRateDetailFilePaths { get; private set; } = new ReactiveProperty<List<PathListViewModel>>();

        /// <summary>条件ボタン　参照ボタン</summary>
        public ReactiveCommand ReferenceExcelFileBasicUnitPriceRateDetailCommand { get; private set; }

        /// <summary>条件ボタン　解除ボタン</summary>
        public ReactiveCommand ExcludeExcelFileBasicUnitPriceRateDetailCommand { get; private set; }

        /// <summary>戻るボタン</summary>
        public ReactiveCommand ReturnCommand { get; private set; }

        /// <summary>実行ボタン</summary>
        public ReactiveCommand ExecuteCommand { get; private set; }

        /// <summary>エクセルバージョンリスト</summary>
        public ExcelVersionViewModel<Privizo.MasterMaintenance.ExcelVersions.BasicUnitPriceRateDetailExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<Privizo.MasterMaintenance.ExcelVersions.BasicUnitPriceRateDetailExcelVersion>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="regionManager">リージョンマネージャのインスタンス</param>
        public LoadBasicUnitPriceRateDetailViewModel(IRegionManager regionManager) : base(regionManager)
        {
            //==========================================================================================
            // 条件ボタン　参照ボタン
            //==========================================================================================
            this.ReferenceExcelFileBasicUnitPriceRateDetailCommand = new ReactiveCommand();
            // A plain ReactiveCommand with no condition observable, so the reference button is
            // always enabled.
            this.ReferenceExcelFileBasicUnitPriceRateDetailCommand.Subscribe(_ => this.ReferenceExcelFileBasicUnitPriceRateDetail());

            //==========================================================================================
            // 条件ボタン　解除ボタン
            //==========================================================================================
            var canExcludeExcelFileBasicUnitPriceRateDetail = this.BasicUnitPriceRateDetailFilePaths.Select(x => x != null && x.Count() > 0);
            // The exclude button is enabled only while the path list is non-null and has at least
            // one entry. The handlers assign a new list instead of changing the old one, so each
            // change reaches this condition.
            this.ExcludeExcelFileBasicUnitPriceRateDetailCommand = canExcludeExcelFileBasicUnitPriceRateDetail.ToReactiveCommand();
            this.ExcludeExcelFileBasicUnitPriceRateDetailCommand.Subscribe(_ => this.ExcludeExcelFileBasicUnitPriceRateDetail());

            //==========================================================================================
            // 戻るボタン
            //==========================================================================================
            this.ReturnCommand = new ReactiveCommand();
            // Return takes no condition, so the back button is always enabled.
            this.ReturnCommand.Subscribe(_ => this.Return());

            //==========================================================================================
            // 実行ボタン
            //==========================================================================================
            var canExecutable =　Observable.CombineLatest(
                    this.SelectedBasicUnitPriceYears.Select(x => x != null),
                    this.SelectedBasicUnitPriceCategory.Select(x => x != null),
                    this.BasicUnitPriceRateDetailFilePaths.Select(x => x != null && x.Count() > 0),
                    this.ExcelVersion.RpIsPrepared.Select(x => x),
                    (x, y, z, e) => x && y && z && e);
            // CombineLatest re-evaluates whenever any of the four sources emits, and ANDs them
            // together. Execute is enabled only when a period and a category are selected, at
            // least one file path is listed, and the Excel version view model reports it is
            // prepared.
            this.ExecuteCommand = canExecutable.ToReactiveCommand();
            this.ExecuteCommand.Subscribe(_ => this.Execute());

            //==========================================================================================
            // 各アイテム変更を監視
            //==========================================================================================
            this.SelectedBasicUnitPriceYears.PropertyChanged += SelectedBasicUnitPriceYears_PropertyChanged;
            // These handlers chain the screen together: a period change reloads categories, and a
            // category change rebuilds the duplicate-check data and the unit price list.
            this.SelectedBasicUnitPriceCategory.PropertyChanged += SelectedBasicUnitPriceCategory_PropertyChanged;

            //==========================================================================================
            // 表示処理
            //==========================================================================================
            this.GetBasicUnitPriceYears();
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~LoadBasicUnitPriceRateDetailViewModel()
        {
            // Unhooks the two handlers that were added in the constructor; this runs only when the
            // garbage collector finalizes the instance.
            this.SelectedBasicUnitPriceYears.PropertyChanged -= SelectedBasicUnitPriceYears_PropertyChanged;
            this.SelectedBasicUnitPriceCategory.PropertyChanged -= SelectedBasicUnitPriceCategory_PropertyChanged;
        }

        /// <summary>
        /// 選択基準単価　見出しの変更イベント
        /// </summary>
        /// <param name="sender">イベント送信者</param>
        /// <param name="e">プロパティ変更情報</param>
        private void SelectedBasicUnitPriceYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 基準単価データベースエンティティ　費目コード取得
            this.GetBasicUnitPriceCategories();
        }

        /// <summary>
        /// 選択費目　見出しの変更イベント
        /// </summary>
        /// <param name="sender">イベント送信者</param>
        /// <param name="e">プロパティ変更情報</param>
        private void SelectedBasicUnitPriceCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 重複チェックデータ作成
            BaseDuplicateCheckableViewModel.CreateBasicUnitPriceDisplayCodeDuplicateChackData(
                this.SelectedBasicUnitPriceYears.Value,
                this.SelectedBasicUnitPriceCategory.Value);

            // 基準単価データベースエンティティリストを取得
            this.GetBasicUnitPrices();
        }

        /// <summary>
        /// 基準単価データベースエンティティリスト　年を取得
        /// </summary>
        private void GetBasicUnitPriceYears()
        {
            // 「基準単価」モデルからデータベースの値を取得し、
            // 表示用データに変換
            var basicUnitPriceModel = new BasicUnitPriceModel();
            // Runs once from the constructor, and each list entry keeps the year, month and
            // revision together. Those three values are later passed as a set to every other model
            // query.
            this.BasicUnitPriceYears.Value = basicUnitPriceModel.GetBasicUnitPriceYears().Select(x => new YearsListViewModel(x.BasicUnitPriceYear, x.BasicUnitPriceMonth, x.BasicUnitPriceRevision)).ToList();
        }

        /// <summary>
        /// 基準単価データベースエンティティリスト　費目を取得
        /// </summary>
        private void GetBasicUnitPriceCategories()
        {
            // With no period selected, the category list is left as it is rather than cleared.
            if (this.SelectedBasicUnitPriceYears.Value == null)
            {
                return;
            }

            // 「基準単価」モデルからデータベースの値を取得し、
            // 表示用データに変換
            var basicUnitPriceModel = new BasicUnitPriceModel();
            var basicUnitPriceCategories = basicUnitPriceModel.GetBasicUnitPriceCategories(
                this.SelectedBasicUnitPriceYears.Value.Year,
                this.SelectedBasicUnitPriceYears.Value.Month,
                this.SelectedBasicUnitPriceYears.Value.Revision);
            // An empty result sets the category list to null instead of an empty list.
            // SelectedBasicUnitPriceCategory is not reset here, so any earlier selection remains.
            if (basicUnitPriceCategories.Count == 0)
            {
                this.BasicUnitPriceCategories.Value = null;
                return;
            }

            // Each entry's Key is the category code and its value is the category name; the code
            // is what GetBasicUnitPrices and Execute pass on.
            this.BasicUnitPriceCategories.Value = basicUnitPriceCategories.Select(x => new KeyValueListViewModel(x.BasicUnitPriceCategoryCode, x.BasicUnitPriceCategoryName)).ToList();
        }

        /// <summary>
        /// 基準単価データベースエンティティリスト　工種単価を取得
        /// </summary>
        private void GetBasicUnitPrices()
        {
            // Both a period and a category are needed for the query, so if either is missing the
            // unit price list is cleared to null.
            if (this.SelectedBasicUnitPriceYears.Value == null || this.SelectedBasicUnitPriceCategory.Value == null)
            {
                this.BasicUnitPrices.Value = null;

                return;
            }

            // 「基準単価」モデルからデータベースの値を取得し、
            // 表示用データに変換
            var basicUnitPriceModel = new BasicUnitPriceModel();
            // The category is passed by its Key, which holds the category code.
            var basicUnitPrices = basicUnitPriceModel.GetBasicUnitPrices(
                this.SelectedBasicUnitPriceYears.Value.Year,
                this.SelectedBasicUnitPriceYears.Value.Month,
                this.SelectedBasicUnitPriceYears.Value.Revision,
                this.SelectedBasicUnitPriceCategory.Value.Key);
            // As with categories, an empty result is shown as a null list, not an empty one.
            if (basicUnitPrices.Count == 0)
            {
                this.BasicUnitPrices.Value = null;

                return;
            }

            // The display text is the name alone when the standard name is empty, otherwise the
            // name, a space and the standard name. For example, name "A" with standard name "B"
            // gives "A B", and with "" it gives "A".
            this.BasicUnitPrices.Value = basicUnitPrices.Select(x => 
                new KeyValueListViewModel(
                    x.BasicUnitPriceCode,
                    x.BasicUnitPriceName + (x.BasicUnitPriceStandardName == "" ? "" : " " + x.BasicUnitPriceStandardName)))
                .ToList();
        }

        /// <summary>
        /// 歩掛標準書明細の取込対象となるEXCELファイルを参照する
        /// </summary>
        private void ReferenceExcelFileBasicUnitPriceRateDetail()
        {
            // ファイルダイアログを開く
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "ファイル選択";
            // The starting folder comes from the ExcelConfiguration singleton.
            openFileDialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            // FilterIndex is 1-based, so 1 selects the .xlsx filter from the Filter string below
            // as the default.
            openFileDialog.FilterIndex = 1;
            openFileDialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            // Several files can be picked in one dialog, and each of them is read from FileNames
            // below.
            openFileDialog.Multiselect = true;
            var dialogresult = openFileDialog.ShowDialog();

            // ダイアログでOKを押された場合は以下の処理を行う
            if (dialogresult != true)
            {
                // ShowDialog returns a nullable bool, so a cancelled or closed dialog leaves the
                // path list unchanged.
                return;
            }

            // A new list is built so that assigning it raises a change, which updates the enable
            // state of both the exclude and execute commands.
            var newBasicUnitPriceRateDetailFileLists = new List<PathListViewModel>();

            // 既存データの値をリストに追加する
            if (this.BasicUnitPriceRateDetailFilePaths.Value != null)
            {
                foreach (var item in this.BasicUnitPriceRateDetailFilePaths.Value)
                {
                    // For existing entries, only the path is copied into a fresh PathListViewModel
                    // rather than reusing the old instance.
                    newBasicUnitPriceRateDetailFileLists.Add(new PathListViewModel(item.Path));
                }
            }

            // 複数ファイルが選択された場合、リストにファイルパスを追加する
            foreach (var item in openFileDialog.FileNames)
            {
                // New paths are appended after the existing ones with no duplicate filtering, so
                // picking a file that is already listed adds a second entry.
                newBasicUnitPriceRateDetailFileLists.Add(new PathListViewModel(item));
            }

            this.BasicUnitPriceRateDetailFilePaths.Value = newBasicUnitPriceRateDetailFileLists;
        }

        /// <summary>
        /// 選択されたEXCELファイルを歩掛標準書明細の取込対象から解除する
        /// </summary>
        private void ExcludeExcelFileBasicUnitPriceRateDetail()
        {
            // The new list holds the same entry instances that were not selected. For example,
            // with three paths and only the second selected, the first and third remain.
            var newBasicUnitPriceRateDetailFilePaths = new List<PathListViewModel>();
            // Value is not null-checked; this method is reached through the exclude command, which
            // is enabled only while the list has entries.
            foreach (var item in BasicUnitPriceRateDetailFilePaths.Value)
            {
                if (!item.IsSelected)
                    newBasicUnitPriceRateDetailFilePaths.Add(item);
            }

            // Assigning a new list re-evaluates both command conditions. Removing every entry
            // disables exclude and execute.
            BasicUnitPriceRateDetailFilePaths.Value = newBasicUnitPriceRateDetailFilePaths;
        }

        /// <summary>
        /// 戻るボタン処理
        /// </summary>
        private void Return()
        {
            // 重複チェックデータを解除する
            BaseDuplicateCheckableViewModel.CreateBasicUnitPriceDisplayCodeDuplicateChackData(
                    null,
                    null);

            // The duplicate-check data has already been reset with nulls for both arguments;
            // KeepAlive is set to false before the navigation request.
            this.KeepAlive = false;
            // Navigates the "MainRegion" region to "MainMenuView".
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }


        /// <summary>
        /// 実行ボタン処理
        /// </summary>
        private void Execute()
        {
            // 重複チェックを行い取込処理を実行する
            try
            {
                // Execute can only run when both selections and the path list are non-null, which
                // makes these dereferences valid. The paths are passed as an array in list order,
                // with the version from ExcelVersion and the code of the current management user.
                // If this call or any later step throws, the refresh steps are skipped and the
                // catch block shows the exception message.
                BaseDuplicateCheckableViewModel.LoadWithDuplicateCheck(
                    new LoadBasicUnitPriceRateDetailModel(
                        this.SelectedBasicUnitPriceYears.Value.Year,
                        this.SelectedBasicUnitPriceYears.Value.Month,
                        this.SelectedBasicUnitPriceYears.Value.Revision,
                        this.SelectedBasicUnitPriceCategory.Value.Key,
                        this.BasicUnitPriceRateDetailFilePaths.Value.Select(x => x.Path).ToArray(),
                        this.ExcelVersion.GetVersion(),
                        DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode));

                // 重複チェックデータ作成
                BaseDuplicateCheckableViewModel.CreateBasicUnitPriceDisplayCodeDuplicateChackData(
                    this.SelectedBasicUnitPriceYears.Value,
                    this.SelectedBasicUnitPriceCategory.Value);

                // 基準単価データベースエンティティリストを取得
                this.GetBasicUnitPrices();

                // 正常に終了したメッセージ表示
                var messageBoxView = new MessageBoxView("Privizo", "正常に終了しました");
                // After a successful import, the duplicate-check data and unit price list have
                // been rebuilt for the same period and category, so the screen shows the newly
                // loaded data when this message appears.
                messageBoxView.ShowDialog();
            }
            catch (Exception err)
            {
                // エラーメッセージ表示
                var messageBoxView = new MessageBoxView("Privizo", err.Message);
                // Every exception type from the import or the refresh is caught here, and only its
                // Message is shown; the selections and file list stay as they were.
                messageBoxView.ShowDialog();
            }
        }

    }
}
