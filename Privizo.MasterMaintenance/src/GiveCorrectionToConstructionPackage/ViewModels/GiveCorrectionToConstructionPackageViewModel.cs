/*
 * Lets the user pick a construction package year entry (year, month, revision), an orderer
 * category and a standard category, choose an Excel file, and load corrections from it. The
 * selections cascade: the year list is read once at construction. Each year change clears both
 * category lists and selections, then reloads the orderer categories. Each orderer change clears
 * the standard categories and reloads them for that orderer. ExecuteCommand needs all three
 * selections, a non-empty path and a prepared Excel version. Execute passes these to
 * LoadConstructionPackageToCorrectionModel and shows the result in a message box.
 */
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.Elements;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;

namespace Privizo.MasterMaintenance.Pages.GiveCorrectionToConstructionPackage.ViewModels
{
    internal class GiveCorrectionToConstructionPackageViewModel : IRegionMemberLifetime, INavigationAware
    {
        /// <summary>
        /// Return sets this to false before navigating away, so Prism drops the page instead of
        /// keeping it alive in the region.
        /// </summary>
        public bool KeepAlive { get; set; } = true;
        public IRegionManager RegionManager { get; set; }

        #region 工事年度・区分の選択
        /// <summary>
        /// 工事年度、版、改訂の一覧と選択値
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> ConstructionPackageYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        /// <summary>
        /// Its Year, Month and Revision key both category lookups and the load request; changing it
        /// resets every selection below it in the cascade.
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedConstructionPackageYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// 発注者区分の一覧と選択値
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> ConstructionPackageOrdererCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        /// <summary>
        /// Its Key narrows the standard category lookup and is passed to the loader as the orderer
        /// category code.
        /// </summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedConstructionPackageOrdererCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>
        /// 標準区分の一覧と選択値
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> ConstructionPackageStandardCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        /// <summary>
        /// Its Key becomes the standard category code for the loader; it is reset to null whenever
        /// the year or the orderer selection changes.
        /// </summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedConstructionPackageStandardCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        #endregion

        #region ExcelVersion
        /// <summary>
        /// RpIsPrepared gates ExecuteCommand, and GetVersion supplies the version passed to the
        /// loader.
        /// </summary>
        public ExcelVersionViewModel<ConstructionPackageToCorrectionExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<ConstructionPackageToCorrectionExcelVersion>();
        #endregion

        #region ファイルパス
        /// <summary>
        /// 補正の読込元となるExcelファイルパス
        /// </summary>
        public ReactiveProperty<PathListViewModel> GiveCorrectionToConstructionPackagePath { get; private set; } = new ReactiveProperty<PathListViewModel>();
        // ファイルパス
        public ReactiveCommand ReferenceExcelFileGiveCorrectionToConstructionPackageCommand { get; private set; }
        #endregion


        #region コマンドボタン
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }
        #endregion

        public GiveCorrectionToConstructionPackageViewModel(IRegionManager regionManager)
        {
            RegionManager = regionManager;

            // ファイルパスボタンが押された時にファイルパスを照会する
            ReferenceExcelFileGiveCorrectionToConstructionPackageCommand = new ReactiveCommand();
            ReferenceExcelFileGiveCorrectionToConstructionPackageCommand.Subscribe(_ => ReferenceExcelFileGiveCorrectionToConstructionPackage());

            // 戻るボタンが押された時に実行
            ReturnCommand = new ReactiveCommand();

            ReturnCommand.Subscribe(_ => Return());

            // 実行ボタンが押された時に実行
            ExecuteCommand =
                SelectedConstructionPackageYears
                .Select(x => x != null)
                .CombineLatest(
                    SelectedConstructionPackageOrdererCategory
                    .Select(x => x != null),
                    SelectedConstructionPackageStandardCategory
                    .Select(x => x != null),
                    GiveCorrectionToConstructionPackagePath
                    .Select(x => x != null &&
                                 !string.IsNullOrEmpty(x.Path)),
                    ExcelVersion.RpIsPrepared
                    .Select(x => x),
                    (a, b, c, d, e) => a & b & c & d & e)
                .ToReactiveCommand();

            // The command is enabled only while all five latest flags are true. For example, after
            // a year change clears the standard selection, d becomes false and the button stays
            // disabled until a standard category is chosen again. Execute dereferences every
            // selection and relies on this gate.
            ExecuteCommand.Subscribe(_ => Execute());

            // 選択変更時の処理を登録する
            SelectedConstructionPackageYears.PropertyChanged += SelectedConstructionPackageYears_PropertyChanged;
            // The two handlers form the cascade. The year handler resets both the orderer data and
            // the standard data, and the orderer handler resets only the standard data.
            SelectedConstructionPackageOrdererCategory.PropertyChanged += SelectedConstructionPackageOrdererCategory_PropertyChanged;

            // ViewModelの生成時に、工事年度、版、改訂を照会する
            GetConstructionPackageYears();
        }

        // デストラクタで購読解除
        ~GiveCorrectionToConstructionPackageViewModel()
        {
            SelectedConstructionPackageYears.PropertyChanged -= SelectedConstructionPackageYears_PropertyChanged;
            SelectedConstructionPackageOrdererCategory.PropertyChanged -= SelectedConstructionPackageOrdererCategory_PropertyChanged;
        }

        /// <summary>
        /// Lists and selections are cleared before the reload, so no orderer or standard choice
        /// from the previous year survives. Setting the orderer selection to null can itself raise
        /// the orderer handler. That handler clears the standard data again and then returns early
        /// from its lookup, because the orderer is now null. The end state is the same either way.
        /// </summary>
        private void SelectedConstructionPackageYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 工事年度が変更されたら発注者区分、標準区分を全て初期化する
            ConstructionPackageOrdererCategories.Value = null;
            SelectedConstructionPackageOrdererCategory.Value = null;
            ConstructionPackageStandardCategories.Value = null;
            SelectedConstructionPackageStandardCategory.Value = null;
            // Reloads the orderer categories for the new year; nothing is loaded if the year was
            // cleared to null.
            GetConstructionPackageOrdererCategories();
        }

        /// <summary>
        /// Like the year handler, this ignores the event arguments and resets on every
        /// notification, including when the selection is set to null.
        /// </summary>
        private void SelectedConstructionPackageOrdererCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 発注者区分が変更されたら標準区分を初期化する
            ConstructionPackageStandardCategories.Value = null;
            SelectedConstructionPackageStandardCategory.Value = null;
            GetConstructionPackageStandardCategories();
        }

        /// <summary>
        /// Opens a single-file dialog in the configured Excel directory with the .xlsx filter
        /// preselected (FilterIndex is 1-based). Cancelling keeps the existing path.
        /// </summary>
        private void ReferenceExcelFileGiveCorrectionToConstructionPackage()
        {
            var dialog = new OpenFileDialog
            {
                // ダイアログのタイトルを指定する
                Title = "ファイル選択",

                // 初期ディレクトリを指定する
                InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory,

                // [ファイルの種類]ボックスのテキスト
                FilterIndex = 1,
                Filter = @"Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",

                // [複数のファイルを選択する]チェックボックスの有無
                Multiselect = false,
            };

            // ダイアログを開く
            bool? result = dialog.ShowDialog();

            // OKボタンがクリックされたら、選択されたファイルを出力する
            if (result == true)
            {
                // Assigning a new path value re-evaluates the path flag in ExecuteCommand's
                // condition.
                GiveCorrectionToConstructionPackagePath.Value = new PathListViewModel(dialog.FileName);
            }
        }

        private void Return()
        {
            KeepAlive = false;
            // With KeepAlive now false, Prism removes this page from the region after switching it
            // to the menu view.
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        /// <summary>
        /// Builds the loader from the current path, Excel version, year entry and both category
        /// keys, then runs Load. Any exception is caught and its message shown instead, so the
        /// success message appears only when Load completes.
        /// </summary>
        private void Execute()
        {
            try
            {
                // Excelファイルから補正を読み込む
                LoadConstructionPackageToCorrectionModel model = new LoadConstructionPackageToCorrectionModel(
                    new FilePathElement(GiveCorrectionToConstructionPackagePath.Value.Path),
                    ExcelVersion.GetVersion(),
                    new ConstructionPackageYearElement(SelectedConstructionPackageYears.Value.Year),
                    new ConstructionPackageMonthElement(SelectedConstructionPackageYears.Value.Month),
                    new ConstructionPackageRevisionElement(SelectedConstructionPackageYears.Value.Revision),
                    new ConstructionPackageOrdererCategoryCodeElement(SelectedConstructionPackageOrdererCategory.Value.Key),
                    new ConstructionPackageStandardCategoryCodeElement(SelectedConstructionPackageStandardCategory.Value.Key)
                    );
                model.Load();

                MessageBoxView messageBox = new MessageBoxView("Privizo", "正常に終了しました");
                messageBox.ShowDialog();
            }
            catch (Exception exc)
            {
                MessageBoxView messageBox = new MessageBoxView("Privizo", exc.Message);
                messageBox.ShowDialog();
                return;
            }
        }

        private void GetConstructionPackageYears()
        {
            ConstructionPackageModel constructionPackageModel = new ConstructionPackageModel();

            // Replaces the year list with one YearsListViewModel per returned row, mapping the
            // row's year, month and revision.
            ConstructionPackageYears.Value = constructionPackageModel.GetConstructionPackageYears().Select(x => new YearsListViewModel(x.ConstructionPackageYear, x.ConstructionPackageMonth, x.ConstructionPackageRevision)).ToList();
        }

        private void GetConstructionPackageOrdererCategories()
        {
            // Returns early when the year has been cleared to null, because the lookup needs its
            // year, month and revision.
            if (SelectedConstructionPackageYears.Value == null) return;

            ConstructionPackageModel constructionPackageModel = new ConstructionPackageModel();

            // An empty result here becomes an empty list, not null.
            ConstructionPackageOrdererCategories.Value = constructionPackageModel.GetConstructionPackageOrdererCategories(SelectedConstructionPackageYears.Value.Year, SelectedConstructionPackageYears.Value.Month, SelectedConstructionPackageYears.Value.Revision).Select(x => new KeyValueListViewModel(x.ConstructionPackageOrdererCategoryCode, x.ConstructionPackageOrdererCategoryName)).ToList();
        }

        private void GetConstructionPackageStandardCategories()
        {
            // Both guards are needed: the orderer handler also runs when its selection is set to
            // null during a year reset, and the lookup needs the year fields together with the
            // orderer key.
            if (SelectedConstructionPackageYears.Value == null) return;
            if (SelectedConstructionPackageOrdererCategory.Value == null) return;

            ConstructionPackageModel constructionPackageModel = new ConstructionPackageModel();

            ConstructionPackageStandardCategories.Value = constructionPackageModel.GetConstructionPackageStandardCategories(SelectedConstructionPackageYears.Value.Year, SelectedConstructionPackageYears.Value.Month, SelectedConstructionPackageYears.Value.Revision, SelectedConstructionPackageOrdererCategory.Value.Key).Select(x => new KeyValueListViewModel(x.ConstructionPackageStandardCategoryCode, x.ConstructionPackageStandardCategoryName)).ToList();
        }

        #region INavigationAware
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true tells Prism to reuse this instance when navigating to this view
            // again.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
        #endregion
    }
}
