/*
 * Drives the aggregate unit-price report screen. The constructor takes a one-time snapshot of the
 * rows held by ReportBasicUnitPriceAggregateDocumentManager, wraps each in a row view model and
 * subscribes to every row's check change. Each change then recomputes the output-button state, the
 * select-all button label and the total of ticked amounts. Commands open the report settings
 * dialog, send the import notification, or build report entities from all rows and pass them to
 * the template manager for PDF, Excel or printing, with every button disabled while output runs.
 */
using System.Collections.Generic;
using System.Linq;
using Reactive.Bindings;
using System;
using Privizo.Common;
using Privizo.Model.Notifiers;
using Privizo.Function.ReportSetting.View;
using Privizo.Types;
using System.ComponentModel;
using Privizo.Model.BasicUnitPriceAggregateOutput;
using GrapeCity.Viewer.Common;
using Privizo.Core.Entities.Report;
using System.Windows.Controls;

namespace Privizo.Pages.ReportBasicUnitPriceAggregate.ViewModel
{
    /// <summary>
    /// 参照設計のViewModel
    /// </summary>
    public class ReportBasicUnitPriceAggregateViewModel
    {
        /// <summary>
        /// 事業単価表に計上しないデータを全て選択解除するボタンの文字
        /// </summary>
        private readonly string TextRemoveAllItems = "事業単価表に計上しないデータを全て選択解除";

        /// <summary>
        /// 事業単価表に計上するデータを全て選択するボタンの文字
        /// </summary>
        private readonly string TextSelectAllItems = "事業単価表に計上するデータを全て選択";

        /// <summary>
        /// リスト表示用の別ViewModel
        /// </summary>
        public IEnumerable<ReportBasicUnitPriceAggregateItemViewModel> Items { get; }

        /// <summary>
        /// 参照設計設定を開くボタン押下時のコマンド
        /// </summary>
        public ReactiveCommand RcOpenReportSettingWindow { get; } = new ReactiveCommand();

        /// <summary>
        /// 事業単価表に計上するデータのみ単価積算書へインポートボタン押下時のコマンド
        /// </summary>
        public ReactiveCommand RcCopytBasicUnitPriceAggregate { get; } = new ReactiveCommand();

        /// <summary>
        /// PDF出力ボタン押下時のコマンド
        /// </summary>
        public ReactiveCommand RcOutputPDFReport { get; } = new ReactiveCommand();

        /// <summary>
        /// Excel出力ボタン押下時のコマンド
        /// </summary>
        public ReactiveCommand RcOutputExcelReport { get; } = new ReactiveCommand();

        /// <summary>
        /// 印刷ボタン押下時のコマンド
        /// </summary>
        public ReactiveCommand RcPrintReport { get; } = new ReactiveCommand();

        /// <summary>
        /// 事業単価表に計上するデータを全て選択or解除 ボタン押下時のコマンド
        /// </summary>
        public ReactiveCommand RcHeaderButton { get; } = new ReactiveCommand();

        /// <summary>
        /// 事業単価表に計上するデータを全て選択or解除のボタン 
        /// 文字バインド用
        /// </summary>
        public ReactivePropertySlim<string> RpHeaderButtonText { get; set; } = new ReactivePropertySlim<string>();

        /// <summary>
        /// 事業単価表に計上するデータを全て選択or解除のボタン IsEnabledバインド用
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnabledHeaderButton { get; } = new ReactivePropertySlim<bool>(true);

        /// <summary>
        /// 参照設計設定を開くのボタン IsEnabledバインド用
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnabledReportSettingWindowButton { get; } = new ReactivePropertySlim<bool>(true);

        /// <summary>
        /// 事業単価表に計上するデータのみ単価積算書へインポートボタン ボタン IsEnabledバインド用
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnabledCopytBasicUnitPriceAggregateButton { get; } = new ReactivePropertySlim<bool>(true);

        /// <summary>
        /// 印刷、Pdf、Excelボタン IsEnabledバインド用
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnabledOutputButton { get; } = new ReactivePropertySlim<bool>(true);

        /// <summary>
        /// 印刷、Pdf、Excelボタン IsEnabled取得用
        /// </summary>
        /// <returns>IsEnabledの値</returns>
        private bool GetIsEnabledOutputButton()
        {
            //アイテムで一つでもチェックが入っていればtrueを、入ってなければfalseを返す。
            return !Items.All(vm => !vm.RpIsChecked.Value);
        }

        /// <summary>
        /// 合計金額 表示用
        /// </summary>
        public ReactivePropertySlim<decimal> RpTotalAmount { get; } = new ReactivePropertySlim<decimal>(decimal.Zero);

        /// <summary>
        /// 単価集計表作成ボタンの色をマッチするタブの色に変えるために使う文字列
        /// </summary>
        public string BasicUnitPriceAggregatePanelTabName { get; }

        /// <summary>
        /// フィルターの選択結果文字列
        /// </summary>
        public string FilterItem
        {
            get
            {
                // Example with three filter items: none selected returns an empty string, one or
                // two selected gives フィルター：あり, and all three selected gives フィルター：なし. The text is
                // recomputed on every read.
                if (!ReportBasicUnitPriceAggregateDocumentManager.FilterItems.All(item => !item.RpIsSelected.Value))
                {
                    if (!ReportBasicUnitPriceAggregateDocumentManager.FilterItems.All(item => item.RpIsSelected.Value))
                    {
                        return "フィルター：あり";
                    }
                    else
                    {
                        return "フィルター：なし";
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// フィルターのツールチップ文字列
        /// </summary>
        public string FilterItemToolTip
        {
            get
            {
                // The selected category names are joined by commas only when at least one item is
                // unselected. When all are selected the result is empty, and when none are
                // selected the join of nothing is also empty.
                if (!ReportBasicUnitPriceAggregateDocumentManager.FilterItems.All(x => x.RpIsSelected.Value))
                {
                    return string.Join(", ", ReportBasicUnitPriceAggregateDocumentManager.FilterItems.Where(item => item.RpIsSelected.Value).Select(item => item.BasicUnitPriceAggregateCategoryName));
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ReportBasicUnitPriceAggregateViewModel()
        {
            //Subscribe一覧
            RcOpenReportSettingWindow.Subscribe(() => OpenReportSetting());
            // Each command only forwards to a private method. The three output commands differ
            // just in the ReportOutputType they pass to Output.
            RcCopytBasicUnitPriceAggregate.Subscribe(() => CopyBasicUnitPriceAggregate());
            RcOutputPDFReport.Subscribe(() => OutputPDFFile());
            RcOutputExcelReport.Subscribe(() => OutputExcelFile());
            RcPrintReport.Subscribe(() => PrintReport());
            RcHeaderButton.Subscribe(() => ChangeAllCheckBoxChecked());

            //文字列初期化
            RpHeaderButtonText.Value = TextRemoveAllItems;

            //ビンディング用の別Viewmodelリスト化
            Items = ReportBasicUnitPriceAggregateDocumentManager.ReportBasicUnitPriceAggregateItems.Select(item =>
                    new ReportBasicUnitPriceAggregateItemViewModel(item.AggregateCategoryName, item.DisplayCode, item.Name,
                            item.StandardName, item.ActualQuantity, item.Unit, item.UnitPrice, item.ActualPrice)).ToList();

            // Items was materialised with ToList, so the row set is fixed after construction and
            // these handlers stay on the same row objects until Dispose removes them.
            Items.ForEach(item => item.RpIsChecked.PropertyChanged += DetailsCheckBox_PropertyChanged);

            //単価集計徴作成ボタンの色合わせ用文字列初期化
            BasicUnitPriceAggregatePanelTabName = GetBasicUnitPriceAggregatePanelTabName();

            //合計金額算出
            CalculateTotalAmount();

            // With no rows, the output state would already compute as false because All on an
            // empty sequence is true. No check event ever fires to apply it, though, so both
            // buttons are switched off here directly.
            if (Items.Count() == 0) 
            {
                RpIsEnabledHeaderButton.Value = false;
                RpIsEnabledOutputButton.Value = false;
            }
        }

        /// <summary>
        /// 単価集計表作成ボタンの色合わせ用文字列取得
        /// </summary>
        /// <returns>単価集計表作成ボタンの色合わせ用文字列</returns>
        private string GetBasicUnitPriceAggregatePanelTabName()
        {
            // Finds the enum field named after the current SelectedTab value so its
            // DescriptionAttribute can be read. Every tab value must be a single named member
            // carrying a Description, because the result is dereferenced without a null check.
            var enumInfo = ReportBasicUnitPriceAggregateDocumentManager.SelectedTab.GetType().GetField(ReportBasicUnitPriceAggregateDocumentManager.SelectedTab.ToString());

            var att = Attribute.GetCustomAttribute(enumInfo, typeof(DescriptionAttribute));

            return "タブ　　　：" + (att as DescriptionAttribute).Description;
        }

        /// <summary>
        /// 参照設計設定を開く 
        /// </summary>
        private void OpenReportSetting()
        {
            var view = new ReportSettingView(ReportSettingViewType.BasicUnitPriceAggregate) { ShowInTaskbar = false, Owner = App.PrivizoMainWindow };
            var result = view.ShowDialog();

            // The template update notification is sent only when the dialog was accepted and its
            // view model reports a changed common property. Cancelling or changing nothing sends
            // nothing.
            if (result == true && view.ViewModelObj.IsChangeCommonProperty)
            {
                //必要なときだけ参照設計を更新
                using (var notifier = new UpdateReportTemplateNotifier())
                {
                    notifier.Notify();
                }
            }
        }

        /// <summary>
        /// 参照設計にあるデータの明細の中の一つの行のチェックボックスが変わった時のイベント
        /// </summary>
        /// <param name="sender">呼び出し函数</param>
        /// <param name="e">イベント変数</param>
        private void DetailsCheckBox_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //操作できるボタンを操作
            RpIsEnabledOutputButton.Value = GetIsEnabledOutputButton();
            // Output buttons are enabled when at least one row is ticked, because the inverted All
            // is equivalent to Any. The header button offers to untick when every row is ticked
            // and to tick everything otherwise.
            RpHeaderButtonText.Value = GetIsAllChecked() == true ? TextRemoveAllItems : TextSelectAllItems;

            // Sums ActualPrice over ticked rows only. For rows priced 1000, 250.5 and 300 with the
            // second unticked the total is 1300, and with nothing ticked or no rows it is zero.
            CalculateTotalAmount();
        }

        /// <summary>
        /// 全部行のデータのチェックボックスが選択されているかどうか取得
        /// </summary>
        /// <returns>有無</returns>
        private bool GetIsAllChecked()
        {
            // Also returns true for an empty list, since All holds vacuously.
            if (Items.All(item => item.RpIsChecked.Value))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 参照設計にあるデータのチェックボックスを一括で変更する
        /// </summary>
        private void ChangeAllCheckBoxChecked()
        {
            //反転用
            var IsChecked = !GetIsAllChecked();

            // The new state is the inverse of all-ticked: with 2 of 3 rows ticked every row
            // becomes ticked, and only when all 3 are ticked do they all become unticked. The
            // handler is detached around each assignment so the total and buttons are not
            // recomputed once per row. One direct call with null arguments, which the handler
            // never reads, then refreshes them once.
            Items.ForEach(item =>
            {
                //処理中データが変わった時のイベントを停止
                item.RpIsChecked.PropertyChanged -= DetailsCheckBox_PropertyChanged;

                //チェック状態変更
                item.RpIsChecked.Value = IsChecked;

                //変更された時のイベントに戻す
                item.RpIsChecked.PropertyChanged += DetailsCheckBox_PropertyChanged;
            });

            //もう一回呼んで画面を切り替える
            DetailsCheckBox_PropertyChanged(null, null);
        }

        /// <summary>
        /// PDF Export
        /// </summary>
        private void OutputPDFFile()
        {
            Output(ReportOutputType.PDF);
        }

        /// <summary>
        /// Excel Export
        /// </summary>
        private void OutputExcelFile()
        {
            Output(ReportOutputType.EXCEL);
        }

        /// <summary>
        /// Print
        /// </summary>
        private void PrintReport()
        {
            Output(ReportOutputType.PRINTER);
        }

        /// <summary>
        /// 各値を数値データにアウトプットする
        /// </summary>
        /// <param name="reportOutputState">出力状態
        /// ReportOutputType.PDF or ReportOutputType.EXCEL or ReportOutputType.PRINTER
        /// </param>
        private void Output(ReportOutputType reportOutputState)
        {
            AllButtonIsEnabled(false);

            //明細データの処理
            var catchEntities = Items.Select(item => new ReportBasicUnitPriceAggregateItemEntity(
                item.RpIsChecked.Value,
                item.AggregateCategoryName,
                item.RpDisplayCode.Value,
                item.RpName.Value,
                item.RpStandardName.Value,
                item.ActualQuantity,
                item.Unit,
                item.UnitPrice,
                item.ActualPrice));

            // Entities are built for every row, ticked or not, each carrying its check flag and
            // the current edited text values. The Select is deferred, so the rows are read when
            // OutputReport enumerates the sequence.
            var reportBasicUnitPriceAggregateTemplateManager = new ReportBasicUnitPriceAggregateTemplateManager();
            reportBasicUnitPriceAggregateTemplateManager.OutputReport(catchEntities, reportOutputState);
            AllButtonIsEnabled(true);
        }

        /// <summary>
        /// 全部のボタン操作可能かどうか
        /// </summary>
        /// <param name="isEnabled">操作可能かどうか</param>
        private void AllButtonIsEnabled(bool isEnabled)
        {
            // The four enable flags are set together, while DetailsCheckBox_PropertyChanged later
            // recalculates only the output flag.
            RpIsEnabledHeaderButton.Value = isEnabled;
            RpIsEnabledOutputButton.Value = isEnabled;
            RpIsEnabledReportSettingWindowButton.Value = isEnabled;
            RpIsEnabledCopytBasicUnitPriceAggregateButton.Value = isEnabled;
        }

        /// <summary>
        /// 合計金額算出 表示用
        /// </summary>
        private void CalculateTotalAmount()
        {
            //合計金額
            RpTotalAmount.Value = Items.Where(item => item.RpIsChecked.Value).Sum(item => item.ActualPrice);
        }

        /// <summary>
        /// 事業単価表に計上するデータのみ単価積算書へインポート
        /// </summary>
        /// <returns></returns>
        private void CopyBasicUnitPriceAggregate()
        {
            // Only a notification is raised here, and no rows or tick states are passed with it.
            using (var notifier = new CopyBasicUnitPriceAggregateNotifier())
            {
                notifier.Notify();
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Detaches the handlers added in the constructor so the rows no longer call back into
            // this view model.
            Items.ForEach(item => item.RpIsChecked.PropertyChanged -= DetailsCheckBox_PropertyChanged);
        }
    }
}
