/*
 * Drives the screen that loads common-table Excel files into the yardstick data store, and copies
 * one selection's tables onto another. The user picks a year, then an orderer category, then a
 * standard category; each change clears every lower level and reloads the next one from
 * YardstickModel. Chosen Excel paths build up through a file dialog and are removed by their
 * IsSelected flags. Execute passes the three selections, the paths, the Excel version and the
 * current management user code to LoadYardstickCommonTableModel.Load, then refreshes the table
 * list. A context menu stores the current selection in CopyData, and Paste later hands it to
 * Duplicate together with the new target selection.
 */
using Prism;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;

namespace Privizo.MasterMaintenance.Pages.LoadYardstickCommonTable.ViewModels
{
    /// <summary>
    /// IRegionMemberLifetime lets KeepAlive decide whether Prism keeps this instance in the region
    /// after navigating away; INavigationAware supplies the navigation callbacks at the end of the
    /// class.
    /// </summary>
    internal class LoadYardstickCommonTableViewModel : IRegionMemberLifetime, INavigationAware
    {
        /// <summary>
        /// True keeps the instance and its selections across navigation; Return sets it to false so
        /// the view is discarded when going back to the main menu.
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// Its RpIsPrepared stream is one of the five inputs that enable ExecuteCommand, and its
        /// GetVersion result is passed to Load.
        /// </summary>
        public ExcelVersionViewModel<Privizo.MasterMaintenance.ExcelVersions.YardstickCommonTableExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<Privizo.MasterMaintenance.ExcelVersions.YardstickCommonTableExcelVersion>();

        /// <summary>
        /// Filled once in the constructor; each entry carries a year, month and revision, and
        /// together these key every later query.
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> YardstickYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        /// <summary>
        /// Setting this value raises PropertyChanged, which runs
        /// SelectedYardstickYears_PropertyChanged and restarts the cascade below it.
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedYardstickYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> YardstickOrdererCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedYardstickOrdererCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> YardstickStandardCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedYardstickStandardCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        /// <summary>
        /// Display list for the current three-level selection. SetContextMenuEnableStatus allows
        /// Paste only while this list is empty.
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> YardstickCommonTables { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>
        /// Every update assigns a new list rather than changing the old one, so the property raises
        /// a change and the commands built on it re-evaluate.
        /// </summary>
        public ReactiveProperty<List<PathListViewModel>> YardstickCommonTableFilePaths { get; private set; } = new ReactiveProperty<List<PathListViewModel>>();
        public ReactiveCommand ReferenceExcelFileYardstickCommonTableCommand { get; private set; }
        public ReactiveCommand ExcludeExcelFileYardstickCommonTableCommand { get; private set; }


        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }


        public LoadYardstickCommonTableViewModel(IRegionManager regionManager)
        {
            //初期化
            this.RegionManager = regionManager;

            this.ReferenceExcelFileYardstickCommonTableCommand = new ReactiveCommand().WithSubscribe(() => this.ReferenceExcelFileYardstickCommonTable());
            // Exclude is enabled only while at least one path is listed; a null list counts as
            // empty.
            this.ExcludeExcelFileYardstickCommonTableCommand = this.YardstickCommonTableFilePaths.Select(x => x is not null && x.Count > 0).ToReactiveCommand().WithSubscribe(() => this.ExcludeExcelFileYardstickCommonTable());
            this.ReturnCommand = new ReactiveCommand().WithSubscribe(() => this.Return());
            // The command is executable only while a year, both categories, a non-empty path list
            // and a prepared Excel version are all present; any input turning false disables it
            // again, and Execute relies on this for its non-null accesses.
            this.ExecuteCommand =
                this.SelectedYardstickYears.Select(x => x is not null)
                .CombineLatest(
                this.SelectedYardstickOrdererCategory.Select(x => x is not null),
                this.SelectedYardstickStandardCategory.Select(x => x is not null),
                this.YardstickCommonTableFilePaths.Select(x => x is not null && x.Count > 0),
                this.ExcelVersion.RpIsPrepared.Select(x => x),
                (w, x, y, z, e) => w && x && y && z && e).ToReactiveCommand().WithSubscribe(() => this.Execute());

            //選択した年のプロパティが変更された場合のイベント設定
            this.SelectedYardstickYears.PropertyChanged += new PropertyChangedEventHandler(this.SelectedYardstickYears_PropertyChanged);
            // The three handlers form a cascade: each level's change clears the levels below it
            // and then fetches the next level.
            this.SelectedYardstickOrdererCategory.PropertyChanged += new PropertyChangedEventHandler(this.SelectedYardstickOrdererCategory_PropertyChanged);
            this.SelectedYardstickStandardCategory.PropertyChanged += new PropertyChangedEventHandler(this.SelectedYardstickStandardCategory_PropertyChanged);

            //コンテキストメニューのコマンド設定
            this.RcContextMenuOpeningCommand = new ReactiveCommand().WithSubscribe(() => this.SetContextMenuEnableStatus());
            this.RcCopyCommand = new ReactiveCommand().WithSubscribe(() => this.Copy());
            this.RcPasteCommand = new ReactiveCommand().WithSubscribe(() => this.Paste());

            //初期値取得
            this.GetYardstickYears();
        }

        ~LoadYardstickCommonTableViewModel()
        {
            // Removal uses new delegate instances; delegates on the same target and method compare
            // equal, so these match the ones added in the constructor.
            this.SelectedYardstickYears.PropertyChanged -= new PropertyChangedEventHandler(this.SelectedYardstickYears_PropertyChanged);
            this.SelectedYardstickOrdererCategory.PropertyChanged -= new PropertyChangedEventHandler(this.SelectedYardstickOrdererCategory_PropertyChanged);
            this.SelectedYardstickStandardCategory.PropertyChanged -= new PropertyChangedEventHandler(this.SelectedYardstickStandardCategory_PropertyChanged);
        }


        /// <summary>
        /// 選択年が変更されたとき後続処理する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedYardstickYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // When the orderer selection was non-null, clearing it fires that property's own
            // handler. That handler clears the standard level again and calls
            // GetYardstickStandardCategories, which returns early because the orderer is now null.
            this.YardstickOrdererCategories.Value = null;
            this.SelectedYardstickOrdererCategory.Value = null;
            this.YardstickStandardCategories.Value = null;
            this.SelectedYardstickStandardCategory.Value = null;
            this.YardstickCommonTables.Value = null;

            // Loads the orderer categories for the new year. If the year became null the call
            // returns early and the list stays null.
            this.GetYardstickOrdererCategories();
        }
        /// <summary>
        /// 選択元分類が変更されたとき後続処理する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedYardstickOrdererCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The same clearing pattern one level down; the year selection is kept.
            this.YardstickStandardCategories.Value = null;
            this.SelectedYardstickStandardCategory.Value = null;
            this.YardstickCommonTables.Value = null;

            this.GetYardstickStandardCategories();
        }
        /// <summary>
        /// 基準分類が変更されたとき後続処理する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedYardstickStandardCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Cleared first, so an early return or a failing query leaves no stale tables from the
            // previous selection.
            this.YardstickCommonTables.Value = null;

            this.GetYardstickCommonTables();
        }


        /// <summary>
        /// 年の配列を取得する
        /// </summary>
        private void GetYardstickYears()
        {
            var model = new YardstickModel();

            // The years are fetched in whatever order the model returns them, and the result
            // replaces the list as a whole.
            this.YardstickYears.Value = model.GetYardstickYears().Select(x => new YearsListViewModel(x.YardstickYear, x.YardstickMonth, x.YardstickRevision)).ToList();
        }
        /// <summary>
        /// 元分類の配列を取得する
        /// </summary>
        private void GetYardstickOrdererCategories()
        {
            // The year's Year, Month and Revision are the query keys, so without a selected year
            // there is nothing to fetch.
            if (this.SelectedYardstickYears.Value is null)
            {
                return;
            }

            var model = new YardstickModel();

            this.YardstickOrdererCategories.Value = model.GetYardstickOrdererCategories(
                this.SelectedYardstickYears.Value.Year,
                this.SelectedYardstickYears.Value.Month,
                this.SelectedYardstickYears.Value.Revision)
                .Select(x => new KeyValueListViewModel(x.YardstickOrdererCategoryCode, x.YardstickOrdererCategoryName)).ToList();
        }
        /// <summary>
        /// 基準分類の配列を取得する
        /// </summary>
        private void GetYardstickStandardCategories()
        {
            if (this.SelectedYardstickYears.Value is null)
            {
                return;
            }

            // The orderer code is the fourth query key; if it is missing, the list stays at the
            // null set by the caller.
            if (this.SelectedYardstickOrdererCategory.Value is null)
            {
                return;
            }

            var model = new YardstickModel();

            this.YardstickStandardCategories.Value = model.GetYardstickStandardCategories(
                this.SelectedYardstickYears.Value.Year,
                this.SelectedYardstickYears.Value.Month,
                this.SelectedYardstickYears.Value.Revision,
                this.SelectedYardstickOrdererCategory.Value.Key)
                .Select(x => new KeyValueListViewModel(x.YardstickStandardCategoryCode, x.YardstickStandardCategoryName)).ToList();
        }
        /// <summary>
        /// 共通表の配列を取得する
        /// </summary>
        private void GetYardstickCommonTables()
        {
            if (this.SelectedYardstickYears.Value is null)
            {
                return;
            }

            if (this.SelectedYardstickOrdererCategory.Value is null)
            {
                return;
            }

            // All three levels are needed. Execute and Paste also call this method to refresh the
            // list after they write.
            if (this.SelectedYardstickStandardCategory.Value is null)
            {
                return;
            }

            var model = new YardstickModel();

            // If the number is an empty string, only the title is shown. Otherwise the number
            // comes first, followed by a space and the title; for example, number "A-1" and title
            // "Walls" give "A-1 Walls".
            this.YardstickCommonTables.Value = model.GetYardstickCommonTables(
                this.SelectedYardstickYears.Value.Year,
                this.SelectedYardstickYears.Value.Month,
                this.SelectedYardstickYears.Value.Revision,
                this.SelectedYardstickOrdererCategory.Value.Key,
                this.SelectedYardstickStandardCategory.Value.Key)
                .Select(x => new KeyValueListViewModel(x.CommonTableCode, x.CommonTableNumber == "" ? x.CommonTableTitle : $"{x.CommonTableNumber} {x.CommonTableTitle}")).ToList();
        }


        /// <summary>
        /// 基準表Excelファイルを参照
        /// </summary>
        private void ReferenceExcelFileYardstickCommonTable()
        {
            var ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Title = "ファイル選択";
            // The starting folder comes from the ExcelConfiguration singleton.
            ofd.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            // FilterIndex counts from 1, so 1 preselects the .xlsx entry rather than All Files.
            ofd.FilterIndex = 1;
            ofd.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            ofd.Multiselect = true;

            // ShowDialog returns a nullable bool. Only an explicit true adds files; cancelling
            // leaves the list as it was.
            if (ofd.ShowDialog() == true)
            {
                // Existing entries are rebuilt from their paths alone, and the new files are added
                // after them. Paths are not deduplicated, so picking the same file twice lists it
                // twice.
                var files = new List<PathListViewModel>();
                if (this.YardstickCommonTableFilePaths.Value is not null)
                {
                    foreach (var f in this.YardstickCommonTableFilePaths.Value)
                    {
                        files.Add(new PathListViewModel(f.Path));
                    }
                }
                foreach (var filename in ofd.FileNames)
                {
                    files.Add(new PathListViewModel(filename));
                }

                this.YardstickCommonTableFilePaths.Value = files;
            }
        }
        /// <summary>
        /// 基準表Excelファイルを除く
        /// </summary>
        private void ExcludeExcelFileYardstickCommonTable()
        {
            // Keeps the entries not marked IsSelected, in their order. If all were marked, the
            // list becomes empty, which disables Exclude and Execute.
            var files = new List<PathListViewModel>();

            foreach (var x in this.YardstickCommonTableFilePaths.Value)
            {
                if (!x.IsSelected)
                {
                    files.Add(x);
                }
            }

            this.YardstickCommonTableFilePaths.Value = files;
        }

        /// <summary>
        /// 戻る
        /// </summary>
        private void Return()
        {
            //メインメニュー画面へ遷移
            this.KeepAlive = false;

            // With KeepAlive now false, Prism drops this view from "MainRegion" once
            // "MainMenuView" replaces it.
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }


        /// <summary>
        /// 読み込む
        /// </summary>
        private void Execute()
        {
            // Any exception from Load or from the refresh is caught here and only its message is
            // shown in a dialog, so a failed load leaves the screen usable.
            try
            {
                var model = new LoadYardstickCommonTableModel();
                model.Load(
                    this.SelectedYardstickYears.Value.Year,
                    this.SelectedYardstickYears.Value.Month,
                    this.SelectedYardstickYears.Value.Revision,
                    this.SelectedYardstickOrdererCategory.Value.Key,
                    this.SelectedYardstickStandardCategory.Value.Key,
                    this.YardstickCommonTableFilePaths.Value.Select(x => x.Path).ToList(),
                    this.ExcelVersion.GetVersion(),
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);

                // Reloads the common tables for the current selection so the newly loaded data
                // appears, which also closes the Paste path for this selection.
                this.GetYardstickCommonTables();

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
        /// コンテキストメニューの活性状態を設定する
        /// </summary>
        private void SetContextMenuEnableStatus()
        {
            // Copy needs a selected standard category, because Copy reads all three selection
            // levels.
            if (this.SelectedYardstickStandardCategory.Value is not null)
            {
                this.RpIsEnabledContextMenuCopy.Value = true;
            }
            else
            {
                this.RpIsEnabledContextMenuCopy.Value = false;
            }

            // Paste needs copied data, a selected target standard category and a target with no
            // common tables yet, so it never duplicates onto a selection that already has tables.
            // RpCopyDataText starts as string.Empty and only Copy changes it, so a non-empty value
            // means a copy exists.
            if (this.RpCopyDataText.Value != string.Empty && this.SelectedYardstickStandardCategory.Value is not null && !this.YardstickCommonTables.Value.Any())
            {
                this.RpIsEnabledContextMenuPaste.Value = true;
            }
            else
            {
                this.RpIsEnabledContextMenuPaste.Value = false;
            }
        }

        /// <summary>
        /// コンテキストメニュー：コピー
        /// </summary>
        private void Copy()
        {
            // CopyData is a struct field, so these assignments write into the field itself. The
            // year entry is kept as a reference and the categories as codes.
            this.CopyData.Years = this.SelectedYardstickYears.Value;
            this.CopyData.YardstickOrdererCategoryCode = this.SelectedYardstickOrdererCategory.Value.Key;
            this.CopyData.YardstickStandardCategoryCode = this.SelectedYardstickStandardCategory.Value.Key;
            this.CopyData.YardstickStandardCategoryDisplayKeyValue = this.SelectedYardstickStandardCategory.Value.DisplayKeyValue;

            // The label shows the user which year, orderer category and standard category are
            // currently held for pasting.
            this.RpCopyDataText.Value = $"コピー中データ  {this.SelectedYardstickYears.Value.DisplayYears}  /  {this.SelectedYardstickOrdererCategory.Value.DisplayKeyValue}  /  {this.SelectedYardstickStandardCategory.Value.DisplayKeyValue}";
        }

        /// <summary>
        /// コンテキストメニュー：貼り付け
        /// </summary>
        private void Paste()
        {
            // If the standard category codes of source and target differ, the user must confirm,
            // and any answer other than Yes cancels before anything is written.
            if (this.SelectedYardstickStandardCategory.Value.Key != this.CopyData.YardstickStandardCategoryCode)
            {
                var yesNoMessageBoxView = new YesNoMessageBoxView("Privizo", $"コピー元と貼り付け先で基準分類コードが異なります。本当に実行しますか？\n\nコピー元       {this.CopyData.YardstickStandardCategoryDisplayKeyValue}\n貼り付け先  {this.SelectedYardstickStandardCategory.Value.DisplayKeyValue}");
                yesNoMessageBoxView.ShowDialog();
                if (yesNoMessageBoxView.MessageBoxResult != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            try
            {
                var model = new LoadYardstickCommonTableModel();
                // Source keys come from CopyData as captured at copy time, and target keys from
                // the current selection. A copy therefore keeps its source even after the
                // selection moves on.
                model.Duplicate(
                    this.CopyData.Years.Year,
                    this.CopyData.Years.Month,
                    this.CopyData.Years.Revision,
                    this.CopyData.YardstickOrdererCategoryCode,
                    this.CopyData.YardstickStandardCategoryCode,
                    this.SelectedYardstickYears.Value.Year,
                    this.SelectedYardstickYears.Value.Month,
                    this.SelectedYardstickYears.Value.Revision,
                    this.SelectedYardstickOrdererCategory.Value.Key,
                    this.SelectedYardstickStandardCategory.Value.Key,
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);

                // The refresh shows the duplicated tables and, because the list is no longer
                // empty, disables Paste for this target.
                this.GetYardstickCommonTables();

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
        /// Returning true makes Prism reuse this same instance whenever the view is navigated to
        /// again.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        #region ContextMenu
        /// <summary>
        /// Snapshot of the source selection, written by Copy and read by Paste; it holds a year
        /// entry and three strings.
        /// </summary>
        public struct CopyDatasStruct
        {
            public YearsListViewModel Years;
            public string YardstickOrdererCategoryCode;
            public string YardstickStandardCategoryCode;
            public string YardstickStandardCategoryDisplayKeyValue;
        }

        /// <summary>
        /// Starts with every member at its default value and stays so until the first Copy; Paste
        /// is only enabled after that.
        /// </summary>
        private CopyDatasStruct CopyData;

        /// <summary>
        /// コンテキストメニュー：開く
        /// </summary>
        public ReactiveCommand RcContextMenuOpeningCommand { get; private set; }

        /// <summary>
        /// コンテキストメニュー：コピー
        /// </summary>
        public ReactiveCommand RcCopyCommand { get; private set; }

        /// <summary>
        /// コンテキストメニュー：貼り付け
        /// </summary>
        public ReactiveCommand RcPasteCommand { get; private set; }

        /// <summary>
        /// 状態値：コピー
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnabledContextMenuCopy { get; private set; } = new ReactivePropertySlim<bool>(mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe);

        /// <summary>
        /// 状態値：貼り付け
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnabledContextMenuPaste { get; private set; } = new ReactivePropertySlim<bool>(mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe);

        //コピーのデータ
        /// <summary>
        /// データ：コピー
        /// </summary>
        public ReactivePropertySlim<string> RpCopyDataText { get; private set; } = new ReactivePropertySlim<string>(string.Empty, mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe);
        #endregion ContextMenu
    }
}
