/*
 * Backs a screen that loads construction-package Excel files into the database for a chosen
 * year/month/revision, orderer category and standard category, and that copies one such set onto
 * another. The three selections cascade: choosing a year fills the orderer list, choosing an
 * orderer fills the standard list, and choosing a standard fills the package list, with each
 * change clearing everything below it. Excel paths are collected through a file dialog and trimmed
 * by checkbox. The execute command's enabled state is recomputed from the selections, the paths
 * and the Excel version. The context menu stores the current selection in CopyData and later
 * duplicates it onto the new selection.
 */
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;

namespace Privizo.MasterMaintenance.Pages.LoadConstructionPackage.ViewModels
{
    /// <summary>
    /// The view model is a page in a Prism region. It builds all of its commands and change
    /// handlers in the constructor and then loads the year list, so the first dropdown is filled as
    /// soon as the page exists.
    /// </summary>
    internal class LoadConstructionPackageViewModel : BaseDuplicateCheckableViewModel
    {
        #region プロパティ

        /// <summary>コピーする情報</summary>
        private CopyDatasStruct CopyData;

        /// <summary>工事メニュー 年リスト</summary>
        public ReactiveProperty<List<YearsListViewModel>>               ConstructionPackageYears                    { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();

        /// <summary>工事メニュー 年リスト 選択中オブジェクト</summary>
        public ReactiveProperty<YearsListViewModel>                     SelectedConstructionPackageYears            { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>工事メニュー 発注者分類リスト</summary>
        public ReactiveProperty<List<KeyValueListViewModel>>            ConstructionPackageOrdererCategories        { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>工事メニュー 発注者分類リスト 選択中オブジェクト</summary>
        public ReactiveProperty<KeyValueListViewModel>                  SelectedConstructionPackageOrdererCategory  { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>工事メニュー 工事メニュー基準分類リスト</summary>
        public ReactiveProperty<List<KeyValueListViewModel>>            ConstructionPackageStandardCategories       { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>工事メニュー 工事メニュー基準分類リスト 選択中オブジェクト</summary>
        public ReactiveProperty<KeyValueListViewModel>                  SelectedConstructionPackageStandardCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>工事リスト</summary>
        public ReactiveProperty<List<KeyValueListViewModel>>            ConstructionPackages                        { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>工事メニュー Excelファイルパスリスト</summary>
        public ReactiveProperty<List<PathListViewModel>>                ConstructionPackageFilePaths                { get; private set; } = new ReactiveProperty<List<PathListViewModel>>();

        /// <summary>工事メニュー Excelバージョン</summary>
        public ExcelVersionViewModel<ConstructionPackageExcelVersion>   ExcelVersion                                { get; } = new ExcelVersionViewModel<ConstructionPackageExcelVersion>();


        /// <summary>コンテキストメニュー 読み込むボタン 有効／無効</summary>
        public ReactivePropertySlim<bool>                               RpIsEnabledContextMenuCopy                  { get; private set; } = new ReactivePropertySlim<bool>(false);

        /// <summary>コンテキストメニュー 貼り付けボタン 有効／無効</summary>
        public ReactivePropertySlim<bool>                               RpIsEnabledContextMenuPaste                 { get; private set; } = new ReactivePropertySlim<bool>(false);

        /// <summary>ステータスバー コピー中の情報</summary>
        public ReactivePropertySlim<string>                             RpCopyDataText                              { get; private set; } = new ReactivePropertySlim<string>(String.Empty);
        #endregion



        #region コマンド

        /// <summary>Excelファイル 参照ボタン</summary>
        public ReactiveCommand                                          ReferenceExcelFileConstructionPackageCommand            { get; private set; }

        /// <summary>Excelファイル 除外ボタン</summary>
        public ReactiveCommand                                          ExcludeExcelFileConstructionPackageCommand              { get; private set; }

        /// <summary>戻るボタン</summary>
        public ReactiveCommand                                          ReturnCommand                                           { get; private set; }

        /// <summary>実行ボタン</summary>
        public ReactiveCommand                                          ExecuteCommand                                          { get; private set; }

        /// <summary>コンテキストメニュー 表示処理用</summary>
        public ReactiveCommand                                          RcContextMenuOpeningCommand                             { get; private set; }

        /// <summary>コンテキストメニュー 読み込む</summary>
        public ReactiveCommand                                          RcCopyCommand                                           { get; private set; }

        /// <summary>コンテキストメニュー 貼り付ける</summary>
        public ReactiveCommand                                          RcPasteCommand                                          { get; private set; }
        #endregion



        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="regionManager">リージョンマネージャ</param>
        public LoadConstructionPackageViewModel(IRegionManager regionManager) : base(regionManager)
        {
            // Excelファイル 参照ボタン押下
            ReferenceExcelFileConstructionPackageCommand = new ReactiveCommand();
            // The reference command has no enabling condition. The dialog can always be opened,
            // even with no selection made.
            ReferenceExcelFileConstructionPackageCommand.Subscribe(_ => ReferenceExcelFileConstructionPackage());

            // Excelファイル 除外ボタン押下
            ExcludeExcelFileConstructionPackageCommand = ConstructionPackageFilePaths
                .Select(x => x != null && x.Count > 0)
                .ToReactiveCommand();

            // The exclude command is enabled only while the path list is non-null and non-empty.
            // That is why ExcludeExcelFileConstructionPackage can enumerate the list without a
            // null check.
            ExcludeExcelFileConstructionPackageCommand.Subscribe(_ => ExcludeExcelFileConstructionPackage());

            // 戻るボタン押下
            ReturnCommand = new ReactiveCommand();
            // ReturnCommand has no enabling condition.
            ReturnCommand.Subscribe(_ => Return());

            // 実行ボタン押下
            ExecuteCommand = SelectedConstructionPackageYears
                .Select(x => x != null)
                .CombineLatest
                (
                    SelectedConstructionPackageOrdererCategory.Select(x => x != null),
                    SelectedConstructionPackageStandardCategory.Select(x => x != null),
                    ConstructionPackageFilePaths.Select(x => x != null && x.Count > 0),
                    ExcelVersion.RpIsPrepared.Select(x => x),
                    (w, x, y, z, e) => w & x & y & z & e
                )
                .ToReactiveCommand();

            // The execute command is enabled only when all five streams are true through a
            // non-short-circuit AND. For example, with a year, an orderer and a standard category
            // selected, two paths listed and the Excel version prepared, it is enabled. Removing
            // every path makes the path stream false and disables it.
            ExecuteCommand.Subscribe(_ => Execute());

            // プロパティ変更時イベント設定
            SelectedConstructionPackageYears          .PropertyChanged += SelectedConstructionPackageYears_PropertyChanged;
            // These handlers drive the cascade. The year handler is attached above with the same
            // pattern, and each handler reloads the next level down.
            SelectedConstructionPackageOrdererCategory.PropertyChanged += SelectedConstructionPackageOrdererCategory_PropertyChanged;
            SelectedConstructionPackageStandardCategory.PropertyChanged += SelectedConstructionPackageStandardCategory_PropertyChanged;

            // コンテキストメニュー イベント設定
            RcContextMenuOpeningCommand = new ReactiveCommand();
            // The enabled flags for the menu items are recalculated each time the menu opens, not
            // when the selection changes. They reflect the state at the moment of opening.
            RcContextMenuOpeningCommand.Subscribe(_ => SetContextMenuEnableStatus());

            RcCopyCommand = new ReactiveCommand();
            // Copy only records the current selection in CopyData and the status text. Nothing is
            // written to the database until Paste.
            RcCopyCommand.Subscribe(_ => Copy());

            RcPasteCommand = new ReactiveCommand();
            // Paste duplicates the recorded source selection onto the currently selected target.
            RcPasteCommand.Subscribe(_ => Paste());

            // The year list is loaded once, here. The lower lists are loaded only through the
            // change handlers.
            GetConstructionPackageYears();
        }
        #endregion


        #region デストラクタ
        /// <summary>
        /// デストラクタ
        /// </summary>
        ~LoadConstructionPackageViewModel()
        {
            // プロパティ変更時イベント設定
            SelectedConstructionPackageYears          .PropertyChanged -= SelectedConstructionPackageYears_PropertyChanged;
            // The finalizer detaches the same three handlers that the constructor attached.
            SelectedConstructionPackageOrdererCategory.PropertyChanged -= SelectedConstructionPackageOrdererCategory_PropertyChanged;
            SelectedConstructionPackageStandardCategory.PropertyChanged -= SelectedConstructionPackageStandardCategory_PropertyChanged;
        }
        #endregion



        #region イベント

        /// <summary>
        /// 工事メニュー年リスト値変更時イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedConstructionPackageYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 値を初期化する
            ConstructionPackageOrdererCategories.Value        = null;
            // Clearing the selected orderer can itself raise that property's change handler. That
            // handler clears the lower levels again and returns early from its reload because no
            // orderer is selected any more.
            SelectedConstructionPackageOrdererCategory.Value  = null;
            ConstructionPackageStandardCategories.Value       = null;
            SelectedConstructionPackageStandardCategory.Value = null;
            ConstructionPackages.Value                        = null;

            // 発注者分類を取得する
            GetConstructionPackageOrdererCategories();
        }

        /// <summary>
        /// 工事メニュー発注者分類値変更時イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedConstructionPackageOrdererCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 値を初期化する
            ConstructionPackageStandardCategories.Value       = null;
            // Clearing the selected standard category can likewise run its handler. That handler
            // returns early without loading packages because the standard is now null.
            SelectedConstructionPackageStandardCategory.Value = null;
            ConstructionPackages.Value                        = null;

            // 基準分類を取得する
            GetConstructionPackageStandardCategories();
        }

        /// <summary>
        /// 工事メニュー基準分類値変更時イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedConstructionPackageStandardCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The old package list is cleared first, so a stale list never stays shown if the
            // reload returns early.
            ConstructionPackages.Value = null;

            // 工事を取得する
            GetConstructionPackages();
        }
        #endregion



        #region その他メソッド

        /// <summary>
        /// 工事メニュー年リスト取得
        /// </summary>
        private void GetConstructionPackageYears()
        {
            // データ取得
            ConstructionPackageModel constructionPackageModel = new ConstructionPackageModel();
            // Each year row keeps its year, month and revision together. Those three values are
            // passed as one key to every lower-level query and to the load and duplicate models.
            ConstructionPackageYears.Value = constructionPackageModel.GetConstructionPackageYears().Select(x => new YearsListViewModel(x.ConstructionPackageYear, x.ConstructionPackageMonth, x.ConstructionPackageRevision)).ToList();
        }

        /// <summary>
        /// 工事メニュー発注者分類リスト取得
        /// </summary>
        private void GetConstructionPackageOrdererCategories()
        {
            // The year handler also runs when the year is cleared. In that case the orderer list
            // stays null, as the handler has just set it.
            if (this.SelectedConstructionPackageYears.Value == null)
            {
                return;
            }

            // モデル取得
            ConstructionPackageModel constructionPackageModel = new ConstructionPackageModel();

            // データ取得
            List<ConstructionPackageOrdererCategoryDBEntity> datas = constructionPackageModel.GetConstructionPackageOrdererCategories
                                                                        (
                                                                            this.SelectedConstructionPackageYears.Value.Year,
                                                                            this.SelectedConstructionPackageYears.Value.Month,
                                                                            this.SelectedConstructionPackageYears.Value.Revision
                                                                        );

            // An empty result is stored as null rather than as an empty list, so the dropdown has
            // no items.
            if (datas.Count == 0)
            {
                this.ConstructionPackageOrdererCategories.Value = null;
                return;
            }

            // Each orderer item keeps the category code as Key. That Key is what the
            // standard-category and package queries receive.
            this.ConstructionPackageOrdererCategories.Value = datas.Select(x => new KeyValueListViewModel(x.ConstructionPackageOrdererCategoryCode, x.ConstructionPackageOrdererCategoryName)).ToList();
        }

        /// <summary>
        /// This reloads the standard-category list for the selected year and orderer.
        /// </summary>
        private void GetConstructionPackageStandardCategories()
        {
            // Both upper selections are required, because the query is keyed by year, month,
            // revision and orderer code.
            if (this.SelectedConstructionPackageYears.Value == null)
            {
                return;
            }
            if (this.SelectedConstructionPackageOrdererCategory.Value == null)
            {
                return;
            }

            // モデル取得
            ConstructionPackageModel constructionPackageModel = new ConstructionPackageModel();

            // データ取得
            List<ConstructionPackageStandardCategoryDBEntity> datas = constructionPackageModel.GetConstructionPackageStandardCategories
                                                                        (
                                                                            this.SelectedConstructionPackageYears.Value.Year,
                                                                            this.SelectedConstructionPackageYears.Value.Month,
                                                                            this.SelectedConstructionPackageYears.Value.Revision,
                                                                            this.SelectedConstructionPackageOrdererCategory.Value.Key
                                                                        );

            // As with orderers, no matching standard categories leaves the list null instead of
            // empty.
            if (datas.Count == 0)
            {
                this.ConstructionPackageStandardCategories.Value = null;
                return;
            }

            this.ConstructionPackageStandardCategories.Value = datas.Select(x => new KeyValueListViewModel(x.ConstructionPackageStandardCategoryCode, x.ConstructionPackageStandardCategoryName)).ToList();
        }

        /// <summary>
        /// 工事メニューリスト取得
        /// </summary>
        private void GetConstructionPackages()
        {
            // All three selections must be present. Any missing level leaves ConstructionPackages
            // null, which the handlers have already set.
            if (this.SelectedConstructionPackageYears.Value == null)
            {
                return;
            }
            if (this.SelectedConstructionPackageOrdererCategory.Value == null)
            {
                return;
            }
            if (this.SelectedConstructionPackageStandardCategory.Value == null)
            {
                return;
            }

            // モデル取得
            ConstructionPackageModel constructionPackageModel = new ConstructionPackageModel();

            // データ取得
            ConstructionPackages.Value = constructionPackageModel.GetConstructionPackages
                                            (
                                                this.SelectedConstructionPackageYears.Value.Year,
                                                this.SelectedConstructionPackageYears.Value.Month,
                                                this.SelectedConstructionPackageYears.Value.Revision, 
                                                this.SelectedConstructionPackageOrdererCategory.Value.Key,
                                                this.SelectedConstructionPackageStandardCategory.Value.Key
                                            ).Select(x => new KeyValueListViewModel(x.ConstructionPackageCode, x.ConstructionPackageName)).ToList();
        }

        /// <summary>
        /// 工事メニュー Excelファイルパス参照
        /// </summary>
        private void ReferenceExcelFileConstructionPackage()
        {
            // ダイアログを開く
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Title = "ファイル選択",
                InitialDirectory = Configurations.ExcelConfiguration.GetInstance().InitialDirectory,
                FilterIndex = 1,
                Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
                Multiselect = true,
            };

            // ShowDialog returns true only when files were confirmed. Cancel or closing the dialog
            // leaves the current list unchanged.
            bool? result = openFileDialog.ShowDialog();

            if (result == true)
            {
                // A new list is built and assigned instead of editing the old one. The
                // reassignment is what notifies the bound view and the exclude and execute
                // commands.
                List<PathListViewModel> pathLists = new List<PathListViewModel>();

                // 既存のデータ設定
                if (this.ConstructionPackageFilePaths.Value != null)
                {
                    // Existing entries are recreated from their paths alone, so every checkbox is
                    // cleared after files are added. A path picked again is listed again, because
                    // no duplicate check is made.
                    foreach (PathListViewModel path in this.ConstructionPackageFilePaths.Value)
                    {
                        // チェック状態は引き継がない
                        pathLists.Add(new PathListViewModel(path.Path));
                    }
                }

                // 追加データ設定
                foreach (string fileName in openFileDialog.FileNames)
                {
                    // New files are appended after the existing ones, in the order the dialog
                    // returns them.
                    pathLists.Add(new PathListViewModel(fileName));
                }

                // Assigning the new list here re-evaluates both commands that depend on the paths.
                this.ConstructionPackageFilePaths.Value = pathLists;
            }
        }

        /// <summary>
        /// 工事メニュー Excelファイルパス除外
        /// </summary>
        private void ExcludeExcelFileConstructionPackage()
        {
            // The rows that are kept are the same objects, so their state carries over. The
            // exclude command is enabled only while the path list is non-empty, so Value is not
            // null here.
            List<PathListViewModel> pathLists = new List<PathListViewModel>();

            foreach (PathListViewModel item in this.ConstructionPackageFilePaths.Value)
            {
                // Only rows with IsSelected set are dropped. With none selected, an equal list is
                // reassigned and nothing is removed.
                if (!item.IsSelected)
                {
                    pathLists.Add(item);
                }
            }

            // If every row was checked, the result is an empty list. That disables both the
            // exclude and the execute commands.
            this.ConstructionPackageFilePaths.Value = pathLists;
        }

        /// <summary>
        /// 戻る処理
        /// </summary>
        private void Return()
        {
            // KeepAlive is cleared before navigating away from this page.
            this.KeepAlive = false;
            // This navigates the "MainRegion" region to the "MainMenuView" view.
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        /// <summary>
        /// 実行処理
        /// </summary>
        private void Execute()
        {
            // The execute command guarantees the three selections and a non-empty path list, so
            // the values read below are present when it is enabled.
            try
            {
                // The load receives the year key, both category codes, every listed path in list
                // order, the chosen Excel version, the current management user's code and the
                // current time.
                LoadWithDuplicateCheck(new LoadConstructionPackageModel
                    (
                        SelectedConstructionPackageYears.Value.Year,
                        SelectedConstructionPackageYears.Value.Month,
                        SelectedConstructionPackageYears.Value.Revision,
                        SelectedConstructionPackageOrdererCategory.Value.Key,
                        SelectedConstructionPackageStandardCategory.Value.Key,
                        this.ConstructionPackageFilePaths.Value.Select(x => x.Path).ToList(),
                        this.ExcelVersion.GetVersion(),
                        DataStore.Models.DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode,
                        DateTime.Now
                    )
                );

                // The package list is reloaded so that packages created by the load appear. If the
                // load throws, control goes straight to the catch and this reload is skipped.
                GetConstructionPackages();

                // メッセージ表示
                MessageBoxView message = new MessageBoxView("Privizo", "正常に終了しました");
                // The success message appears only after both the load and the reload have
                // completed.
                message.ShowDialog();
            }
            catch (Exception ex)
            {
                // メッセージ表示
                MessageBoxView message = new MessageBoxView("Privizo", ex.Message);
                // Any exception from the load or the reload is reported by its message text.
                // Nothing is rethrown, so the page stays open with its selections intact.
                message.ShowDialog();
            }
        }

        /// <summary>
        /// 内容コピー該当がで 読み込むボタンの有効／無効制御
        /// </summary>
        private void SetContextMenuEnableStatus()
        {
            // Copy is offered whenever a standard category is selected. This implies a year and an
            // orderer are selected as well, because the cascade clears the lower selections
            // whenever an upper one changes.
            if (this.SelectedConstructionPackageStandardCategory.Value != null)
            {
                RpIsEnabledContextMenuCopy.Value = true;
            }
            else
            {
                RpIsEnabledContextMenuCopy.Value = false;
            }

            // コピーされている内容もがあり かつ 基準分類が選択されている時に表示
            if (RpCopyDataText.Value != String.Empty
                && this.SelectedConstructionPackageStandardCategory.Value != null
                && !this.ConstructionPackages.Value.Any())
            {
                // Paste is offered only when something has been copied (non-empty status text), a
                // target standard category is selected, and the target currently has no packages.
                // Duplication therefore only fills an empty target.
                RpIsEnabledContextMenuPaste.Value = true;
            }
            else
            {
                RpIsEnabledContextMenuPaste.Value = false;
            }
        }

        /// <summary>
        /// コピー処理 コンテキストメニュー[読み込む]押下時
        /// </summary>
        private void Copy()
        {
            // CopyData is a struct field, so these assignments update it in place. The year row
            // object itself is kept, not its individual values.
            this.CopyData.Years = this.SelectedConstructionPackageYears.Value;
            this.CopyData.ConstructionPackageOrdererCategoryCode     = this.SelectedConstructionPackageOrdererCategory.Value.Key;
            this.CopyData.ConstructionPackageStandardCategoryCode    = this.SelectedConstructionPackageStandardCategory.Value.Key;
            // The display text is stored so that Paste can show the source category in its warning
            // after the selection has changed.
            this.CopyData.ConstructionPackageStandardCategoryDisplayKeyValue = this.SelectedConstructionPackageStandardCategory.Value.DisplayKeyValue;

            // ステータスバー コピーしている内容を表示
            this.RpCopyDataText.Value = 
                    "コピー中データ" + 
                    "  " + this.SelectedConstructionPackageYears.Value.DisplayYears + 
                    "  " + "/" + 
                    "  " + this.SelectedConstructionPackageOrdererCategory.Value.DisplayKeyValue + 
                    "  " + "/" + 
                    "  " + this.SelectedConstructionPackageStandardCategory.Value.DisplayKeyValue;
        }

        /// <summary>
        /// 貼り付け処理 コンテキストメニュー[貼り付ける]押下時
        /// </summary>
        private void Paste()
        {
            // 貼り付ける前とコピー元の基準分類コードが違う場合は警告を出す
            if (this.SelectedConstructionPackageStandardCategory.Value.Key != this.CopyData.ConstructionPackageStandardCategoryCode)
            {
                // This warning appears only when the source and target standard codes differ.
                // Different years or orderers with the same standard code paste without any
                // prompt.
                YesNoMessageBoxView message = new YesNoMessageBoxView("Privizo",
                                                             $"コピー元と貼り付け先で基準分類コードが異なります。本当に実行しますか？\n\n" +
                                                             $"コピー元       {this.CopyData.ConstructionPackageStandardCategoryDisplayKeyValue}\n" +
                                                             $"貼り付け先  {this.SelectedConstructionPackageStandardCategory.Value.DisplayKeyValue}");
                message.ShowDialog();

                // いいえ
                if (message.MessageBoxResult != MessageBoxResult.Yes)
                {
                    // 処理を終了する
                    return;
                }
            }

            // Any answer other than Yes returns before this point, so the duplicate runs only on
            // confirmation or when the codes match.
            try
            {
                // The first five arguments identify the copy source taken from CopyData, the next
                // five identify the current selection as the target, and the last one is the
                // acting management user's code.
                new LoadConstructionPackageModel
                    (
                        this.CopyData.Years.Year,
                        this.CopyData.Years.Month,
                        this.CopyData.Years.Revision,
                        this.CopyData.ConstructionPackageOrdererCategoryCode,
                        this.CopyData.ConstructionPackageStandardCategoryCode,

                        this.SelectedConstructionPackageYears.Value.Year,
                        this.SelectedConstructionPackageYears.Value.Month,
                        this.SelectedConstructionPackageYears.Value.Revision,
                        this.SelectedConstructionPackageOrdererCategory.Value.Key,
                        this.SelectedConstructionPackageStandardCategory.Value.Key,

                        DataStore.Models.DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode
                    )
                .Duplicate();

                // 画面情報更新
                GetConstructionPackages();

                // メッセージ表示
                MessageBoxView message = new MessageBoxView("Privizo", "正常に終了しました");
                // The success message follows the reload of the target's package list, which now
                // contains the duplicated packages.
                message.ShowDialog();
            }
            catch (Exception ex)
            {
                // メッセージ表示
                MessageBoxView message = new MessageBoxView("Privizo", ex.Message);
                // As in Execute, failures are shown as a message. CopyData and the status text are
                // kept, so the paste can be retried.
                message.ShowDialog();
            }
        }

        /// <summary>
        /// コピーデータ構造体
        /// </summary>
        public struct CopyDatasStruct
        {
            /// <summary>年月リビジョン</summary>
            public YearsListViewModel Years;

            /// <summary>発注者分類コード</summary>
            public string ConstructionPackageOrdererCategoryCode;

            /// <summary>基準分類コード</summary>
            public string ConstructionPackageStandardCategoryCode;

            /// <summary>コンボボックス表示の基準分類コードと分類名</summary>
            public string ConstructionPackageStandardCategoryDisplayKeyValue;
        }
        #endregion
    }
}
