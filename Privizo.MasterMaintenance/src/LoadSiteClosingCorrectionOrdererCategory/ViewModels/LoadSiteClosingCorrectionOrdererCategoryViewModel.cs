/*
 * Drives the page that imports an orderer category Excel file into a chosen year, month and
 * revision of property correction data. The constructor wires the commands and builds
 * ExecuteCommand from three combined conditions. It then hooks the selection's PropertyChanged and
 * loads the year list, leaving no year selected. Changing the selected year reloads the orderer
 * category list. Adding or deleting a year reloads the year list and then sets the selection, and
 * that new selection in turn refreshes the categories. Execute hands the selection, file path,
 * Excel version, current user and time to the import model, reloads the categories, and reports
 * success or the exception message.
 */
namespace Privizo.MasterMaintenance.Pages.LoadSiteClosingCorrectionOrdererCategory.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reactive.Linq;
    using Microsoft.Win32;
    using Reactive.Bindings;
    using Privizo.MasterMaintenance.Configurations;
    using Privizo.MasterMaintenance.DataStore.Models;
    using Privizo.MasterMaintenance.ExcelVersions;
    using Privizo.MasterMaintenance.Models;
    using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
    using Privizo.MasterMaintenance.Windows.CreateYears.Views;
    using Privizo.MasterMaintenance.Windows.MessageBox.Views;

    /// <summary>
    /// 【物件修正率】物件修正率取込ページ ビューモデルクラス
    /// </summary>
    public class LoadSiteClosingCorrectionOrdererCategoryViewModel : Common.ViewModels.Controls.PageViewModelBase
    {
        #region コマンド

        /// <summary>
        /// 実行コマンド
        /// </summary>
        public ReactiveCommand ExecuteCommand { get; private set; }

        /// <summary>
        /// 物件修正率年度入力コマンド
        /// </summary>
        public ReactiveCommand EntrySiteClosingCorrectionYearsCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 物件修正率年度削除コマンド
        /// </summary>
        public ReactiveCommand DeleteSiteClosingCorrectionYearsCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 物件修正率発注者区分ファイル参照コマンド
        /// </summary>
        public ReactiveCommand ReferenceExcelFileStackAreaOrdererCategoryCommand { get; } = new ReactiveCommand();

        #endregion

        #region プロパティ

        /// <summary>
        /// 物件修正率年リスト
        /// </summary>
        public ReactivePropertySlim<IEnumerable<YearsListViewModel>> SiteClosingCorrectionYears { get; } = new ReactivePropertySlim<IEnumerable<YearsListViewModel>>();

        /// <summary>
        /// 選択物件修正率年リスト
        /// </summary>
        public ReactivePropertySlim<YearsListViewModel> SelectedSiteClosingCorrectionYears { get; } = new ReactivePropertySlim<YearsListViewModel>();

        /// <summary>
        /// 物件修正率発注者区分ファイルパス
        /// </summary>
        public ReactivePropertySlim<PathListViewModel> SiteClosingCorrectionOrdererCategoryPath { get; } = new ReactivePropertySlim<PathListViewModel>();

        /// <summary>
        /// 物件修正率発注者区分一覧
        /// </summary>
        public ReactivePropertySlim<IEnumerable<KeyValueListViewModel>> SiteClosingCorrectionOrdererCategories { get; } = new ReactivePropertySlim<IEnumerable<KeyValueListViewModel>>();

        /// <summary>
        /// 物件修正率発注者区分Excelバージョン
        /// </summary>
        public ExcelVersionViewModel<SiteClosingCorrectionOrdererCategoryExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<SiteClosingCorrectionOrdererCategoryExcelVersion>();

        #endregion

        #region 初期化

        /// <summary>
        /// 初期化
        /// </summary>
        public LoadSiteClosingCorrectionOrdererCategoryViewModel()
        {
            // コマンドの設定
            this.EntrySiteClosingCorrectionYearsCommand.Subscribe(this.EntrySiteClosingCorrectionYears);
            // Deleting acts only on the current selection and then reselects the first remaining
            // year.
            this.DeleteSiteClosingCorrectionYearsCommand.Subscribe(this.DeleteSiteClosingCorrectionYears);

            // Choosing a file only sets the path property, which is one of the inputs to the
            // execute condition built below.
            this.ReferenceExcelFileStackAreaOrdererCategoryCommand.Subscribe(this.ReferenceExcelFileSiteClosingCorrectionOrdererCategory);

            // 実行可能条件
            var observableCanExecute = this.SelectedSiteClosingCorrectionYears.Select(x => x is YearsListViewModel).CombineLatest(
                this.SiteClosingCorrectionOrdererCategoryPath.Select(x => x is PathListViewModel && !string.IsNullOrEmpty(x.Path)),
                this.ExcelVersion.RpIsPrepared.Select(x => x),
                (y, p, e) => y && p && e);

            // 実行コマンド
            this.ExecuteCommand = observableCanExecute.ToReactiveCommand();
            // The command is enabled only while a year is selected, the path is non-empty and the
            // Excel version reports prepared. For example, picking a file while no year is
            // selected leaves it disabled.
            this.ExecuteCommand.Subscribe(this.Execute);

            // プロパティ変更時イベント
            this.SelectedSiteClosingCorrectionYears.PropertyChanged += this.SelectedSiteClosingCorrectionYears_PropertyChanged;

            // 物件修正率リストの取得
            this.GetSiteClosingCorrectionYears();
        }

        /// <summary>
        /// 破棄
        /// </summary>
        ~LoadSiteClosingCorrectionOrdererCategoryViewModel()
        {
            // 破棄
            this.SelectedSiteClosingCorrectionYears.PropertyChanged -= this.SelectedSiteClosingCorrectionYears_PropertyChanged;
        }
        #endregion

        #region プロパティ変更時のイベント

        /// <summary>
        /// 物件修正率リスト選択時に発生
        /// </summary>
        private void SelectedSiteClosingCorrectionYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 物件修正率リストを変更した場合、物件修正率発注者区分リストの取得
            this.GetSiteClosingCorrectionOrdererCategories();
        }
        #endregion

        #region コマンド実行

        /// <summary>
        /// 物件修正率年度入力
        /// </summary>
        private void EntrySiteClosingCorrectionYears()
        {
            var createStackStageYearsWindow = new CreateYearsView();
            // ShowDialog returns a nullable bool, so both a cancel (false) and a closed dialog
            // (null) leave the data unchanged.
            if (createStackStageYearsWindow.ShowDialog() != true)
            {
                return;
            }

            // Year and month are read as strings from the dialog's combo boxes and are used
            // unchanged as the key for the lookup and save below.
            string selectedYear = createStackStageYearsWindow.cbYears.SelectedValue.ToString();
            string selectedMonth = createStackStageYearsWindow.cbMonths.SelectedValue.ToString();

            // The value returned for this year and month is stored as the new row's revision. The
            // same value is used afterwards to find the new entry in the reloaded list.
            short maxRevision = new SiteClosingCorrectionModel().GetSiteClosingCorrectionMaxRevision(selectedYear, selectedMonth);

            var siteClosingCorrectionYears = new MariaDB.DBEntities.SiteClosingCorrectionYearsDBEntity()
            {
                SiteClosingCorrectionYear = selectedYear,
                SiteClosingCorrectionMonth = selectedMonth,
                SiteClosingCorrectionRevision = maxRevision
            };

            // 共通項目設定
            siteClosingCorrectionYears.Enabled = true;
            // The updater is the management user held by the shared DataManagerModel instance.
            siteClosingCorrectionYears.UpdateUserCode = DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode;
            // The timestamp is local time taken at save.
            siteClosingCorrectionYears.UpdateTimestamp = DateTime.Now;

            // 物件修正率年度保存
            new SiteClosingCorrectionModel().EntrySiteClosingCorrectionYears(siteClosingCorrectionYears);

            // 物件修正率年度リストの取得
            this.GetSiteClosingCorrectionYears();

            // 入力された年度を選択状態にする
            this.SelectedSiteClosingCorrectionYears.Value = this.SiteClosingCorrectionYears.Value.FirstOrDefault(x =>
                x.Year == selectedYear && x.Month == selectedMonth && x.Revision == maxRevision);
        }

        /// <summary>
        /// 物件修正率年度削除
        /// </summary>
        private void DeleteSiteClosingCorrectionYears()
        {
            // With nothing selected there is nothing to delete, so the model is not called.
            if (this.SelectedSiteClosingCorrectionYears.Value == null)
            {
                return;
            }

            // 選択された物件修正率年度を削除する
            new SiteClosingCorrectionModel().DeleteSiteClosingCorrectionYears(
                this.SelectedSiteClosingCorrectionYears.Value.Year, this.SelectedSiteClosingCorrectionYears.Value.Month, this.SelectedSiteClosingCorrectionYears.Value.Revision);

            // 物件修正率年度リストの取得
            this.GetSiteClosingCorrectionYears();

            // 一番先頭を選択状態にする
            this.SelectedSiteClosingCorrectionYears.Value = this.SiteClosingCorrectionYears.Value.FirstOrDefault();
        }

        /// <summary>
        /// 物件修正率区分のExcelファイル参照
        /// </summary>
        private void ReferenceExcelFileSiteClosingCorrectionOrdererCategory()
        {
            // FilterIndex 1 selects the .xlsx filter by default, and only a single file can be
            // picked.
            var fileDialog = new OpenFileDialog()
            {
                Title = "ファイル選択",
                InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory,
                FilterIndex = 1,
                Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
                Multiselect = false,
            };

            // The path is replaced only when the user confirms a file; cancelling keeps any
            // earlier choice.
            if (fileDialog.ShowDialog() == true)
            {
                // A new PathListViewModel is assigned, so the path observable emits and the
                // execute condition is evaluated again.
                this.SiteClosingCorrectionOrdererCategoryPath.Value = new PathListViewModel(fileDialog.FileName);
            }
        }

        /// <summary>
        /// 実行
        /// </summary>
        private void Execute()
        {
            // This check repeats part of the command's enable condition before the selection is
            // dereferenced below.
            if (this.SelectedSiteClosingCorrectionYears.Value == null)
            {
                return;
            }

            // Any exception from building or running the import, or from reloading the categories,
            // is caught here and shown as a message. Nothing is rethrown, and no success message
            // appears.
            try
            {
                // All inputs are captured at this moment, including the Excel version from
                // GetVersion and DateTime.Now as the update time.
                var model = new LoadSiteClosingCorrectionOrdererCategoryModel(
                    this.SelectedSiteClosingCorrectionYears.Value.Year,
                    this.SelectedSiteClosingCorrectionYears.Value.Month,
                    this.SelectedSiteClosingCorrectionYears.Value.Revision,
                    this.SiteClosingCorrectionOrdererCategoryPath.Value.Path,
                    this.ExcelVersion.GetVersion(),
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode,
                    DateTime.Now);
                model.Execute();

                // 物件修正率発注者区分リストの取得
                this.GetSiteClosingCorrectionOrdererCategories();

                // The success message appears only after the import and the category reload both
                // finish without throwing.
                var view = new MessageBoxView("Privizo", "正常に終了しました");
                view.ShowDialog();
            }
            catch (Exception ex)
            {
                var view = new MessageBoxView("Privizo", ex.Message);
                view.ShowDialog();
            }
        }

        /// <summary>
        /// 物件修正率リストの取得
        /// </summary>
        private void GetSiteClosingCorrectionYears()
        {
            // The year rows are mapped into YearsListViewModel items and materialised with
            // ToArray. Later FirstOrDefault lookups then search this array instead of querying the
            // model again.
            var siteClosingCorrectionYears = new SiteClosingCorrectionModel().GetSiteClosingCorrectionYears();
            this.SiteClosingCorrectionYears.Value = siteClosingCorrectionYears.Select(x =>
                new YearsListViewModel(
                    x.SiteClosingCorrectionYear,
                    x.SiteClosingCorrectionMonth,
                    x.SiteClosingCorrectionRevision)).ToArray();
        }

        /// <summary>
        /// 物件修正率発注者区分リストの取得
        /// </summary>
        private void GetSiteClosingCorrectionOrdererCategories()
        {
            // Without a selected year the category list is set to null, the same value used when a
            // year has no categories.
            if (this.SelectedSiteClosingCorrectionYears.Value == null)
            {
                this.SiteClosingCorrectionOrdererCategories.Value = null;
                return;
            }

            // Categories are fetched for the exact year, month and revision of the selection. This
            // keeps them matched to the rows the import writes to.
            var siteClosingCorrectionOrdererCategories = new SiteClosingCorrectionModel().GetSiteClosingCorrectionOrdererCategories(
                this.SelectedSiteClosingCorrectionYears.Value.Year,
                this.SelectedSiteClosingCorrectionYears.Value.Month,
                this.SelectedSiteClosingCorrectionYears.Value.Revision);

            // データが1件でもある場合
            if (siteClosingCorrectionOrdererCategories.Any())
            {
                // Each category becomes a key/value pair of its code and name, materialised once
                // as an array.
                this.SiteClosingCorrectionOrdererCategories.Value = siteClosingCorrectionOrdererCategories.Select(x =>
                    new KeyValueListViewModel(
                        x.SiteClosingCorrectionOrdererCategoryCode,
                        x.SiteClosingCorrectionOrdererCategoryName)).ToArray();
            }
            // データが 0
            else
            {
                // An empty result gives null rather than an empty array. The view therefore sees
                // the same state as when no year is selected.
                this.SiteClosingCorrectionOrdererCategories.Value = null;
            }
        }
        #endregion
    }
}
