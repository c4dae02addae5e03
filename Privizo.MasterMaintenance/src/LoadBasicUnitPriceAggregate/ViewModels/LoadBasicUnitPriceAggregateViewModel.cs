/*
 * Drives the page that imports a unit-price aggregate Excel workbook and shows two lists read from
 * the database: the aggregate categories, and the mapping of original unit prices to those
 * categories. The constructor wires the commands and loads both lists once. Picking a file fills
 * the path, and Execute is enabled only when a path exists and the Excel version selector reports
 * it is prepared. A successful import reloads both lists and reports the outcome in a message box,
 * and Return discards this instance and navigates back to the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;

namespace Privizo.MasterMaintenance.Pages.LoadBasicUnitPriceAggregate.ViewModels
{
    /// <summary>
    /// Implements IRegionMemberLifetime so that KeepAlive decides whether Prism keeps the view in
    /// its region after navigating away, and INavigationAware so that the navigation hooks at the
    /// end are called.
    /// </summary>
    internal class LoadBasicUnitPriceAggregateViewModel : IRegionMemberLifetime, INavigationAware
    {
        /// <summary>
        /// シーンを入れ替える為のリージョン
        /// </summary>
        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// エクセルファイル参照イベント
        /// </summary>
        public ReactiveCommand ReferenceExcelFileBasicUnitPriceAggregateCommand { get; private set; }

        /// <summary>
        /// 戻るイベント
        /// </summary>
        public ReactiveCommand ReturnCommand { get; private set; }

        /// <summary>
        /// 実行イベント
        /// </summary>
        public ReactiveCommand ExecuteCommand { get; private set; }

        /// <summary>
        /// 使い回して良いかどうか
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        /// <summary>
        /// 単価集計Excelファイルのパス
        /// </summary>
        public ReactiveProperty<PathListViewModel> BasicUnitPriceAggregatePath { get; private set; } = new ReactiveProperty<PathListViewModel>();

        /// <summary>
        /// 単価集計一覧
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> BasicUnitPriceAggregates { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>
        /// 単価集計一覧(パターンで選択込み)
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> OriginalBasicUnitPricesToAggregates { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>
        /// Excelバージョン
        /// </summary>
        public ExcelVersionViewModel<ExcelVersions.BasicUnitPriceAggregateExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<ExcelVersions.BasicUnitPriceAggregateExcelVersion>();

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="regionManager"></param>
        public LoadBasicUnitPriceAggregateViewModel(IRegionManager regionManager)
        {
            this.RegionManager = regionManager;
            this.ReferenceExcelFileBasicUnitPriceAggregateCommand = new ReactiveCommand();
            // The file-picker and return commands are created without a condition, so they can
            // always execute.
            this.ReferenceExcelFileBasicUnitPriceAggregateCommand.Subscribe(_ => { this.ReferenceExcelFileBasicUnitPriceAggregate(); });
            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => { this.Return(); });

            // 実行イベント
            this.ExecuteCommand = Observable.CombineLatest(
                this.BasicUnitPriceAggregatePath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
                this.ExcelVersion.RpIsPrepared.Select(x => x),
                (p, e) => p && e).ToReactiveCommand();
            // The command built above is enabled only when both inputs hold. CombineLatest yields
            // nothing until each source has produced a value, then re-evaluates on every change.
            // For example, a chosen path with an unprepared version gives true && false, so the
            // command stays disabled.
            this.ExecuteCommand.Subscribe(_ =>
            {
                this.Execute();
            });

            // 単価集計を取得
            this.SetBasicUnitPriceAggregates();

            // 元の単価→単価集計マッピングを取得
            this.SetOriginalBasicUnitPricesToAggregates();
        }

        /// <summary>
        /// 単価集計Excelファイル参照
        /// </summary>
        private void ReferenceExcelFileBasicUnitPriceAggregate()
        {
            // 開くファイルを指定するダイアログを生成する
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog
            {
                // ファイルを開くダイアログのプロパティを設定
                Title = "ファイル選択",
                InitialDirectory = Configurations.ExcelConfiguration.GetInstance().InitialDirectory,
                FilterIndex = 1,
                Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
                Multiselect = false
            };

            // ダイアログを表示する
            bool? result = dlg.ShowDialog();

            // OKボタンが押されて場合
            if (result == true)
            {
                // ファイルパスを設定
                this.BasicUnitPriceAggregatePath.Value = new PathListViewModel(dlg.FileName);
            }
        }

        /// <summary>
        /// 戻る
        /// </summary>
        private void Return()
        {
            // 生存フラグOFF
            this.KeepAlive = false;

            // With KeepAlive now false, Prism removes this instance from the region after this
            // navigation, so the next visit builds a new view model and the constructor reloads
            // both lists.
            RegionManager.RequestNavigate("MainRegion", nameof(Pages.MainMenu.Views.MainMenuView));
        }

        /// <summary>
        /// 実行
        /// </summary>
        private void Execute()
        {
            // ファイルパスが設定されていない場合
            if (this.BasicUnitPriceAggregatePath.Value == null)
            {
                // The command's condition already requires a path, and this guard also stops a
                // direct call when no file has been chosen.
                return;
            }

            // ファイルパスが設定されている場合
            try
            {
                // 単価集計取込を実行
                LoadBasicUnitPriceAggregateModel model = new LoadBasicUnitPriceAggregateModel(
                    this.BasicUnitPriceAggregatePath.Value.Path,
                    ExcelVersion.GetVersion(),
                    DataStore.Models.DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode,
                    System.DateTime.Now);
                // The model receives the path, the selected Excel version, the signed-in
                // management user code and the current time, then performs the import. Any
                // exception it throws skips both reloads and the success message.
                model.LoadBasicUnitPriceAggregate();

                // 単価集計を再取得
                this.SetBasicUnitPriceAggregates();

                // 元の単価→単価集計マッピングを取得
                this.SetOriginalBasicUnitPricesToAggregates();

                // メッセージボックス起動
                MessageBoxView messageBoxView = new MessageBoxView("Privizo", "正常に終了しました");
                // A failure in either reload after the import also lands in the catch below, so an
                // error box can appear even though the import itself finished.
                messageBoxView.ShowDialog();
            }
            catch (System.Exception e)
            {
                // メッセージボックス起動
                MessageBoxView messageBoxView = new MessageBoxView("Privizo", e.Message);
                // Only the exception message is shown, and the exception is not rethrown, so the
                // page stays usable for another attempt.
                messageBoxView.ShowDialog();
            }
        }

        /// <summary>
        /// 単価集計を取得
        /// </summary>
        private void SetBasicUnitPriceAggregates()
        {
            // 単価集計モデルクラス
            BasicUnitPriceAggregateModel model = new BasicUnitPriceAggregateModel();

            // 単価集計を取得
            var aggregates = model.GetBasicUnitPriceAggregates();

            // 取得件数が0の場合終了
            if (!aggregates.Any())
            {
                // コントロールの表示をクリア
                this.BasicUnitPriceAggregates.Value = null;
                // An empty result sets null rather than an empty list, which clears the bound
                // control.
                return;
            }

            // コントロールに表示するように変更
            this.BasicUnitPriceAggregates.Value = aggregates.Select(x => new KeyValueListViewModel(x.BasicUnitPriceAggregateCategoryCode, x.BasicUnitPriceAggregateCategoryName)).ToList();
        }

        /// <summary>
        /// 元の単価→単価集計マッピングを取得
        /// </summary>
        private void SetOriginalBasicUnitPricesToAggregates()
        {
            // 単価集計モデルクラス
            BasicUnitPriceAggregateModel model = new BasicUnitPriceAggregateModel();

            // 元の単価→単価集計マッピングを取得
            var mappings = model.GetOriginalBasicUnitPricesToAggregates();

            // 表示用に単価集計を取得
            var aggregates = model.GetBasicUnitPriceAggregates();

            // 取得件数が0の場合終了
            if (!mappings.Any())
            {
                // コントロールの表示をクリア
                this.OriginalBasicUnitPricesToAggregates.Value = null;
                // Aggregates are read before this check, so they are fetched even when there are
                // no mappings to show.
                return;
            }

            // 表示用1
            var data1 = mappings.Select(x =>
            {
                // Each mapping is keyed by its aggregate code and labelled with the matching
                // aggregate name. FirstOrDefault scans the aggregate list once per mapping.
                string category1 = x.BasicUnitPriceAggregateCategoryCode;
                var aggregate = aggregates.FirstOrDefault(y => y.BasicUnitPriceAggregateCategoryCode == x.BasicUnitPriceAggregateCategoryCode);
                // A code with no matching aggregate row gets a fixed not-registered label instead
                // of a name.
                string category2 = aggregate != null ? aggregate.BasicUnitPriceAggregateCategoryName : "【マスタに登録無し】";
                // Mappings flagged as the default setting get a circle mark appended to their
                // label.
                string select = x.DefaultSetting ? "〇" : string.Empty;
                return (category1, category2, select);
            });

            // 表示用2
            var data2 = data1.Select(x => new KeyValueListViewModel(x.category1, $"{x.category2} {x.select}"));

            // data1 and data2 are lazy and run only here. For example, a default mapping to code
            // A1 whose aggregate is named Food becomes key A1 with text "Food 〇", while a
            // non-default one becomes "Food " with a trailing space.
            this.OriginalBasicUnitPricesToAggregates.Value = data2.ToList();
        }

        /// <summary>
        /// このオブジェクトが特定条件で使用可能かどうかを示す値を取得します。
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns></returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance whenever it is navigated to while
            // still kept alive.
            return true;
        }

        /// <summary>
        /// このオブジェクトから離れるときに呼び出す。
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Nothing is saved or reset when leaving the page.
            return;
        }

        /// <summary>
        /// このオブジェクトに切り替わってきたときに呼び出す。
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Nothing is reloaded on arrival, so a reused instance shows the lists as they were
            // last loaded.
            return;
        }
    }
}
