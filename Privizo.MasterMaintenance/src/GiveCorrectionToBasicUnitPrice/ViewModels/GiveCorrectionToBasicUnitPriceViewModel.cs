/*
 * Lets the user pick a basic unit price year entry (year, month, revision) and a category, choose
 * an Excel file, and load corrections from that file for the chosen entry. The year list is read
 * once, when the view model is built. Each change notification on the selected year then reloads
 * the category list for that entry. ExecuteCommand stays disabled until a year, a category, a
 * non-empty file path and a prepared Excel version are all present. Execute passes those values to
 * LoadBasicUnitPriceToCorrectionModel and reports the outcome in a message box.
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

namespace Privizo.MasterMaintenance.Pages.GiveCorrectionToBasicUnitPrice.ViewModels
{
    internal class GiveCorrectionToBasicUnitPriceViewModel : IRegionMemberLifetime, INavigationAware
    {
        /// <summary>
        /// While this is true, Prism keeps this view model in the region after the user navigates
        /// away. Return sets it to false just before leaving, so the page is discarded rather than
        /// reused.
        /// </summary>
        public bool KeepAlive { get; set; } = true;
        public IRegionManager RegionManager { get; set; }

        #region 年度・職種の選択
        /// <summary>
        /// 年度、版、改訂の一覧と選択値
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> BasicUnitPriceYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        /// <summary>
        /// Year, Month and Revision of the selected entry drive both the category lookup and the
        /// load request; a null value disables ExecuteCommand.
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedBasicUnitPriceYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// ユーザーが選択した職種
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> BasicUnitPriceCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedBasicUnitPriceCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        #endregion

        #region ExcelVersion
        /// <summary>
        /// Its RpIsPrepared stream is one of the ExecuteCommand conditions, and GetVersion supplies
        /// the version handed to the loader.
        /// </summary>
        public ExcelVersionViewModel<BasicUnitPriceToCorrectionExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<BasicUnitPriceToCorrectionExcelVersion>();
        #endregion

        #region ファイルパス
        /// <summary>
        /// 補正の読込元となるExcelファイルパス
        /// </summary>
        public ReactiveProperty<PathListViewModel> GiveCorrectionToBasicUnitPricePath { get; private set; } = new ReactiveProperty<PathListViewModel>();
        // ファイルパス
        public ReactiveCommand ReferenceExcelFileGiveCorrectionToBasicUnitPriceCommand { get; private set; }
        #endregion

        #region コマンドボタン
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }
        #endregion

        public GiveCorrectionToBasicUnitPriceViewModel(IRegionManager regionManager)
        {
            RegionManager = regionManager;

            // ファイルパスボタンが押された時にファイルパスを照会する
            ReferenceExcelFileGiveCorrectionToBasicUnitPriceCommand = new ReactiveCommand();
            ReferenceExcelFileGiveCorrectionToBasicUnitPriceCommand.Subscribe(_ => ReferenceExcelFileGiveCorrectionToBasicUnitPrice());

            // 戻るボタンが押された時に実行
            ReturnCommand = new ReactiveCommand();

            ReturnCommand.Subscribe(_ => Return());

            // 実行ボタンが押された時に実行
            ExecuteCommand =
                SelectedBasicUnitPriceYears
                .Select(x => x != null)
                .CombineLatest(
                    SelectedBasicUnitPriceCategory
                    .Select(x => x != null),
                    GiveCorrectionToBasicUnitPricePath
                    .Select(x => x != null &&
                                 !string.IsNullOrEmpty(x.Path)),
                    ExcelVersion.RpIsPrepared
                    .Select(x => x),
                    (a, b, c, e) => a & b & c & e)
                .ToReactiveCommand();

            // The command is enabled only while the latest values of all four flags are true. For
            // example, a year and a category with an empty path give true & true & false & true,
            // which is false. Execute reads the selections and the path without null checks and
            // depends on this gate.
            ExecuteCommand.Subscribe(_ => Execute());

            // 選択変更時の処理を登録する
            SelectedBasicUnitPriceYears.PropertyChanged += SelectedBasicUnitPriceYears_PropertyChanged;

            // ViewModelの生成時に、年度、版、改訂を照会する
            GetBasicUnitPriceYears();
        }
        // デストラクタで購読解除
        ~GiveCorrectionToBasicUnitPriceViewModel()
        {
            SelectedBasicUnitPriceYears.PropertyChanged -= SelectedBasicUnitPriceYears_PropertyChanged;
        }

        /// <summary>
        /// The event arguments are not inspected, so any change notification from the property,
        /// including a change to null, triggers a reload; the null case is ignored inside
        /// GetBasicUnitPriceCategories.
        /// </summary>
        private void SelectedBasicUnitPriceYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 年度が変更されたら職種の一覧を取得し直す
            GetBasicUnitPriceCategories();
        }

        /// <summary>
        /// Shows a single-file open dialog that starts in the configured Excel directory.
        /// FilterIndex is 1-based, so the .xlsx filter is preselected. Cancelling the dialog leaves
        /// the current path as it was.
        /// </summary>
        private void ReferenceExcelFileGiveCorrectionToBasicUnitPrice()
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
                GiveCorrectionToBasicUnitPricePath.Value = new PathListViewModel(dialog.FileName);
            }
        }

        private void Return()
        {
            KeepAlive = false;
            // Navigates the main region to the menu view; because KeepAlive is now false, Prism
            // removes this page once it is deactivated.
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        /// <summary>
        /// Any exception from building or running the loader is caught and its message is shown, so
        /// a failed load is reported to the user instead of propagating. The success message
        /// appears only after Load returns.
        /// </summary>
        private void Execute()
        {
            try
            {
                // Excelファイルから補正を読み込む
                LoadBasicUnitPriceToCorrectionModel model = new LoadBasicUnitPriceToCorrectionModel(
                    new FilePathElement(GiveCorrectionToBasicUnitPricePath.Value.Path),
                    ExcelVersion.GetVersion(),
                    new BasicUnitPriceYearElement(SelectedBasicUnitPriceYears.Value.Year),
                    new BasicUnitPriceMonthElement(SelectedBasicUnitPriceYears.Value.Month),
                    new BasicUnitPriceRevisionElement(SelectedBasicUnitPriceYears.Value.Revision),
                    new BasicUnitPriceCategoryCodeElement(SelectedBasicUnitPriceCategory.Value.Key)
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

        private void GetBasicUnitPriceYears()
        {
            BasicUnitPriceModel basicUnitPriceModel = new BasicUnitPriceModel();

            // Replaces the whole year list with one YearsListViewModel per row returned by the
            // model, carrying that row's year, month and revision.
            BasicUnitPriceYears.Value = basicUnitPriceModel.GetBasicUnitPriceYears().Select(x => new YearsListViewModel(x.BasicUnitPriceYear, x.BasicUnitPriceMonth, x.BasicUnitPriceRevision)).ToList();
        }

        private void GetBasicUnitPriceCategories()
        {
            // Returns early when the selection has been cleared, because the lookup needs year,
            // month and revision.
            if (SelectedBasicUnitPriceYears.Value == null) return;

            BasicUnitPriceModel basicUnitPriceModel = new BasicUnitPriceModel();

            var result = basicUnitPriceModel.GetBasicUnitPriceCategories(SelectedBasicUnitPriceYears.Value.Year, SelectedBasicUnitPriceYears.Value.Month, SelectedBasicUnitPriceYears.Value.Revision);
            if (result.Count == 0)
            {
                // An empty lookup sets the list to null rather than to an empty list.
                BasicUnitPriceCategories.Value = null;
                return;
            }

            BasicUnitPriceCategories.Value = result.Select(x => new KeyValueListViewModel(x.BasicUnitPriceCategoryCode, x.BasicUnitPriceCategoryName)).ToList();
        }

        #region INavigationAware
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this existing instance when the user navigates to
            // this view again.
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
