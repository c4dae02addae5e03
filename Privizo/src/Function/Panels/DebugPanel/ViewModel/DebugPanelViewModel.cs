/*
 * Serves as the view model for a developer panel that collects log text, forces garbage
 * collection, lists undo history, flips between document views and drives automated checks over
 * price tables and expense kinds. Cascading selections narrow each check: for price tables, year
 * leads to orderer category and then to standard category; for expense kinds, year leads to
 * hierarchy category and then to expense kind. Each change clears the lower selection and picks
 * its first item. Progress, completion and error events from PriceTableTestManager and
 * ExpenseKindTestManager update counters and the log, and Dispose detaches those handlers. Test
 * state is split between static flags on the managers and the Rp properties here, so pause, resume
 * and cancel must update both together.
 */
using Microsoft.Practices.ServiceLocation;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Common.Manager;
using Privizo.Core;
using Privizo.Core.Entities;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Core.UndoRedo;
using Privizo.Function.Common.ViewModel;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.ViewModel;
using Privizo.Panels.ExpenseKindSettingPanel.Managers;
using Privizo.Panels.ExpenseKindSettingPanel.ViewModel;
using Privizo.Pages.Home.View;
using Privizo.Pages.Home.ViewModel;
using Privizo.Pages.Stack.ClassificationType.View;
using Privizo.Pages.Stack.HierarchicalType.View;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Privizo.Function.Panels.DebugPanel.ViewModel
{
    /// <summary>
    /// Holds only UI-facing state and forwards test work to the static manager types; it implements
    /// IDisposable so its handlers on shared events can be detached when the panel goes away.
    /// </summary>
    internal class DebugPanelViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// Caption for the button while a test is running, meaning pause; it is also the word
        /// written to the log when a pause happens.
        /// </summary>
        private const String TestStopContent = "一時停止";
        /// <summary>
        /// Caption for the button while a test is paused, meaning resume; it is also the word
        /// written to the log when a resume happens.
        /// </summary>
        private const String TestRestartContent = "再開";

        /// <summary>
        /// Acts as a toggle for ChangeRepeatedlyDocument: it is true while the navigation loop
        /// runs, and clearing it stops the loop at its next check.
        /// </summary>
        private bool IsChangeRepeatedly;

        /// <summary>
        /// Grows only through Append, and each append reassigns the whole string; ConsolCopy copies
        /// it as one block.
        /// </summary>
        public ReactiveProperty<String> RpConsoleValues { get; private set; }
        public ReactiveProperty<long> RpTotalMemory { get; }

        /// <summary>
        /// Represents one row of the undo history display: a 1-based position plus the reason
        /// recorded for that undo stack.
        /// </summary>
        public class UndoRedoItemViewModel : BindableBase
        {
            public UndoRedoItemViewModel(int number, AddUndoStackReasonType reason)
            {
                this.Number = number;
                this.Reason = reason;
            }
            public int Number { get; }
            public AddUndoStackReasonType Reason { get; }
        }
        /// <summary>
        /// Is emptied and refilled in full by UndoRedo_UndoRedoStateChanged, so its rows always
        /// match the current order of the history stacks.
        /// </summary>
        public IList<UndoRedoItemViewModel> UndoRedoItems { get; } = new System.Collections.ObjectModel.ObservableCollection<UndoRedoItemViewModel>();

        /// <summary>
        /// Gates SendSlackMessage and is also passed to both test managers when a run starts, so
        /// one checkbox decides whether messages are sent for both kinds of test.
        /// </summary>
        public ReactiveProperty<bool> RpIsSendErroMessageToSlack { get; }

        #region 代価表テスト用
        /// <summary>
        /// Mirrors the static PriceTableTestManager.IsOutputWarning through
        /// ChangedPriceTableOutputWarning.
        /// </summary>
        public ReactiveProperty<bool> RpIsPriceTableOutputWarning { get; }
        public ReactiveProperty<double> RpPriceTableDefaultInputValue { get; }
        /// <summary>
        /// Gives the 0-based first item of the run. ChangedPriceTableTestEndIndex clamps it to at
        /// most RpPriceTableTestStartIndexMax.
        /// </summary>
        public ReactiveProperty<int> RpPriceTableTestStartIndex { get; }
        /// <summary>
        /// Gives the end of the run; a new standard category sets it to the item count, and
        /// changing it recomputes the start limit.
        /// </summary>
        public ReactiveProperty<int> RpPriceTableTestEndIndex { get; }
        public ReactiveProperty<int> RpPriceTableTestStartIndexMax { get; }
        /// <summary>
        /// Shows an absolute position rather than a count from zero: it is seeded with the start
        /// index and then grows by one per ProgressDataTest event.
        /// </summary>
        public ReactiveProperty<int> RpPriceTableTestFinishedDataCount { get; }
        /// <summary>
        /// Counts the price table items for the chosen standard category, leaving out the three
        /// Original element types.
        /// </summary>
        public ReactiveProperty<int> RpPriceTableTestDataCount { get; }
        public ReactiveProperty<string> RpPriceTableTestStopOrRestartContent { get; }
        public ReactiveProperty<string> RpPriceTableTestDataName { get; }
        public ReactiveProperty<string> RpPriceTableTestConditionName { get; }

        public ReactiveProperty<string> RpExpenseKindTestStopOrRestartContent { get; }
        /// <summary>
        /// Holds the expected paused state of the expense-kind test, set just before the manager
        /// toggles so the UI does not wait for the manager's own flag.
        /// </summary>
        public ReactiveProperty<bool> RpExpenseKindWaitTask { get; }
        public ReactiveProperty<int> RpExpenseKindTestFinishedDataCount { get; }
        public ReactiveProperty<string> RpExpenseKindTestDataName { get; }


        /// <summary>
        /// Is true from ExcutePriceTableTest until cancel or completion; it lets the UI tell
        /// whether a price table run is active.
        /// </summary>
        public ReactiveProperty<bool> RpIsTestPriceTable { get; }
        public ReactiveProperty<bool> RpIsTestExpenseKind { get; }

        /// <summary>
        /// Lists the year items for the price table check; choosing one refills the orderer
        /// category list below it.
        /// </summary>
        public ReactiveProperty<IEnumerable<YearMonthRevisionListItemViewModel>> RpPriceTableYearItem { get; }
        public ReactiveProperty<YearMonthRevisionListItemViewModel> RpSelectedPriceTableYear { get; }
        public ReactiveProperty<IEnumerable<PriceTableOrdererCategoryListItemViewModel>> RpPriceTableOrderCategoryItem { get; }
        public ReactiveProperty<PriceTableOrdererCategoryListItemViewModel> RpSelectedPriceTableOrderCategory { get; }
        public ReactiveProperty<IEnumerable<PriceTableStandardCategoryListItemViewModel>> RpPriceTableStandardCategoryItem { get; }
        public ReactiveProperty<PriceTableStandardCategoryListItemViewModel> RpSelectedPriceTableStandardCategory { get; }

        /// <summary>
        /// Lists the year items for the expense-kind check; choosing one refills the hierarchy
        /// category list, and choosing a category then refills the expense-kind list.
        /// </summary>
        public ReactiveProperty<IEnumerable<YearMonthRevisionListItemViewModel>> RpExpenseKindYearItem { get; }
        public ReactiveProperty<YearMonthRevisionListItemViewModel> RpSelectedExpenseKindYear { get; }
        public ReactiveProperty<IEnumerable<ExpenseKindHierarchyCategoryNodeViewModel>> RpExpenseKindCategoryItem { get; }
        public ReactiveProperty<ExpenseKindHierarchyCategoryNodeViewModel> RpSelectedExpenseKindCategory { get; }
        public ReactiveProperty<IEnumerable<ExpenseKindGridRowViewModel>> RpExpenseKindItem { get; }
        public ReactiveProperty<ExpenseKindGridRowViewModel> RpSelectedExpenseKind { get; }
        /// <summary>
        /// Holds the skip items; only the ones whose RpIsSkip is checked are passed to
        /// ExpenseKindTestManager when a run starts.
        /// </summary>
        public ReactiveProperty<IEnumerable<ExpenseSkipListItemViewModel>> RpExpenseSkipItems { get; }
        #endregion 代価表テスト用

        public ReactiveCommand RcConsolCopyCommand { get; }
        public ReactiveCommand RcConsolClearCommand { get; }
        public ReactiveCommand RcGCCollectCommand { get; }
        public ReactiveCommand RcChangeRepeatedlyDocumentCommand { get; }
        public ReactiveCommand RcClearUndoRedoManagerCommand { get; }
        public ReactiveCommand RcPriceTableTestCommand { get; }
        /// <summary>
        /// 一時停止 or 再開
        /// </summary>
        public ReactiveCommand RcPriceTableTestStopOrRestartCommand { get; }
        public ReactiveCommand RcPriceTableTestCancelCommand { get; }

        public ReactiveCommand RcExpenseKindTestCommand { get; }
        /// <summary>
        /// 一時停止 or 再開
        /// </summary>
        public ReactiveCommand RcExpenseKindTestStopOrRestartCommand { get; }
        public ReactiveCommand RcExpenseKindTestCancelCommand { get; }

        /// <summary>
        /// Lists the estimate's price-table standards and expense-kind editions, chains each
        /// selection to the next list, binds the commands and follows the undo history and the
        /// events of the two test managers.
        /// </summary>
        public DebugPanelViewModel()
        {
            this.RpConsoleValues = new ReactiveProperty<string>(string.Empty);
            this.RpTotalMemory = new ReactiveProperty<long>(GC.GetTotalMemory(false));
            this.RpIsSendErroMessageToSlack = new ReactiveProperty<bool>();
            this.RpIsPriceTableOutputWarning = new ReactiveProperty<bool>(PriceTableTestManager.IsOutputWarning);
            this.RpPriceTableDefaultInputValue = new ReactiveProperty<double>();
            this.RpPriceTableTestStartIndex = new ReactiveProperty<int>();
            this.RpPriceTableTestEndIndex = new ReactiveProperty<int>();
            this.RpPriceTableTestStartIndexMax = new ReactiveProperty<int>();
            this.RpPriceTableTestFinishedDataCount = new ReactiveProperty<int>();
            this.RpPriceTableTestDataCount = new ReactiveProperty<int>();
            this.RpPriceTableTestStopOrRestartContent = new ReactiveProperty<string>(TestStopContent);
            this.RpPriceTableTestDataName = new ReactiveProperty<string>(string.Empty);
            this.RpPriceTableTestConditionName = new ReactiveProperty<string>(string.Empty);
            this.RpExpenseKindTestStopOrRestartContent = new ReactiveProperty<string>(TestStopContent);
            this.RpExpenseKindWaitTask = new ReactiveProperty<bool>();
            this.RpExpenseKindTestFinishedDataCount = new ReactiveProperty<int>();
            this.RpExpenseKindTestDataName = new ReactiveProperty<string>(string.Empty);
            this.RpIsTestPriceTable = new ReactiveProperty<bool>();
            this.RpIsTestExpenseKind = new ReactiveProperty<bool>();
            this.RpPriceTableYearItem = new ReactiveProperty<IEnumerable<YearMonthRevisionListItemViewModel>>(Enumerable.Empty<YearMonthRevisionListItemViewModel>());
            this.RpSelectedPriceTableYear = new ReactiveProperty<YearMonthRevisionListItemViewModel>();
            this.RpPriceTableOrderCategoryItem = new ReactiveProperty<IEnumerable<PriceTableOrdererCategoryListItemViewModel>>(Enumerable.Empty<PriceTableOrdererCategoryListItemViewModel>());
            this.RpSelectedPriceTableOrderCategory = new ReactiveProperty<PriceTableOrdererCategoryListItemViewModel>();
            this.RpPriceTableStandardCategoryItem = new ReactiveProperty<IEnumerable<PriceTableStandardCategoryListItemViewModel>>(Enumerable.Empty<PriceTableStandardCategoryListItemViewModel>());
            this.RpSelectedPriceTableStandardCategory = new ReactiveProperty<PriceTableStandardCategoryListItemViewModel>();
            this.RpExpenseKindYearItem = new ReactiveProperty<IEnumerable<YearMonthRevisionListItemViewModel>>(Enumerable.Empty<YearMonthRevisionListItemViewModel>());
            this.RpSelectedExpenseKindYear = new ReactiveProperty<YearMonthRevisionListItemViewModel>();
            this.RpExpenseKindCategoryItem = new ReactiveProperty<IEnumerable<ExpenseKindHierarchyCategoryNodeViewModel>>(Enumerable.Empty<ExpenseKindHierarchyCategoryNodeViewModel>());
            this.RpSelectedExpenseKindCategory = new ReactiveProperty<ExpenseKindHierarchyCategoryNodeViewModel>();
            this.RpExpenseKindItem = new ReactiveProperty<IEnumerable<ExpenseKindGridRowViewModel>>(Enumerable.Empty<ExpenseKindGridRowViewModel>());
            this.RpSelectedExpenseKind = new ReactiveProperty<ExpenseKindGridRowViewModel>();
            this.RpExpenseSkipItems = new ReactiveProperty<IEnumerable<ExpenseSkipListItemViewModel>>(Enumerable.Empty<ExpenseSkipListItemViewModel>());

            this.RcConsolCopyCommand = new ReactiveCommand();
            this.RcConsolCopyCommand.Subscribe(_ => this.ConsolCopy());
            this.RcConsolClearCommand = new ReactiveCommand();
            this.RcConsolClearCommand.Subscribe(_ => this.RpConsoleValues.Value = string.Empty);
            this.RcGCCollectCommand = new ReactiveCommand();
            this.RcGCCollectCommand.Subscribe(_ => { this.GCCollect(); this.RpTotalMemory.Value = GC.GetTotalMemory(false); });
            this.RcChangeRepeatedlyDocumentCommand = new ReactiveCommand();
            this.RcChangeRepeatedlyDocumentCommand.Subscribe(_ => this.ChangeRepeatedlyDocument());
            this.RcClearUndoRedoManagerCommand = new ReactiveCommand();
            this.RcClearUndoRedoManagerCommand.Subscribe(_ => this.ClearUndoRedoManager());
            this.RcPriceTableTestCommand = this.RpIsTestPriceTable.Select(x => !x).ToReactiveCommand();
            this.RcPriceTableTestCommand.Subscribe(_ => this.ExcutePriceTableTest());
            this.RcPriceTableTestStopOrRestartCommand = this.RpIsTestPriceTable.ToReactiveCommand();
            this.RcPriceTableTestStopOrRestartCommand.Subscribe(_ => this.StopOrRestartPriceTableTest());
            this.RcPriceTableTestCancelCommand = this.RpIsTestPriceTable.ToReactiveCommand();
            this.RcPriceTableTestCancelCommand.Subscribe(_ => this.CancelPriceTableTest());
            this.RcExpenseKindTestCommand = this.RpIsTestExpenseKind.Select(x => !x).ToReactiveCommand();
            this.RcExpenseKindTestCommand.Subscribe(_ => this.ExcuteExpenseKindTest());
            this.RcExpenseKindTestStopOrRestartCommand = this.RpIsTestExpenseKind.ToReactiveCommand();
            this.RcExpenseKindTestStopOrRestartCommand.Subscribe(_ => this.StopOrRestartExpenseKindTest());
            this.RcExpenseKindTestCancelCommand = this.RpIsTestExpenseKind.ToReactiveCommand();
            this.RcExpenseKindTestCancelCommand.Subscribe(_ => this.CancelExpenseKindTest());

            this.RpIsPriceTableOutputWarning.Subscribe(this.ChangedPriceTableOutputWarning);
            this.RpSelectedPriceTableYear.Subscribe(this.ChangedSelectedPriceTableYear);
            this.RpSelectedPriceTableOrderCategory.Subscribe(this.ChangedSelectedPriceTableOrderCategory);
            this.RpSelectedPriceTableStandardCategory.Subscribe(this.ChangedSelectedPriceTableStandardCategory);
            this.RpPriceTableTestStartIndex.Subscribe(this.ChangedPriceTableTestStartIndex);
            this.RpPriceTableTestEndIndex.Subscribe(this.ChangedPriceTableTestEndIndex);
            this.RpSelectedExpenseKindYear.Subscribe(this.ChangedSelectedExpenseKindYear);
            this.RpSelectedExpenseKindCategory.Subscribe(this.ChangedSelectedExpenseKindCategory);
            // The conditions that can be skipped follow the chosen expense kind; they can be changed while no test runs.
            this.RpSelectedExpenseKind.Subscribe(x => this.RpExpenseSkipItems.Value = x == null
                ? Enumerable.Empty<ExpenseSkipListItemViewModel>()
                : ExpenseKindTestManager.CreateRootConditionsWithRecomendChild(
                    CoreContext.Construction.UnitPriceKind.ExpenseKinds.First(y => y.ExpenseKindYear.Value == this.RpSelectedExpenseKindYear.Value.Year
                        && y.ExpenseKindMonth.Value == this.RpSelectedExpenseKindYear.Value.Month
                        && y.ExpenseKindRevision.Value == this.RpSelectedExpenseKindYear.Value.Revision),
                    x, this.RpIsTestExpenseKind.Select(y => !y).ToReactiveProperty()));

            UndoRedo.UndoRedoStateChanged += this.UndoRedo_UndoRedoStateChanged;
            PriceTableTestManager.ChangedTestDataName += this.PriceTableTestManager_ChangedTestDataName;
            PriceTableTestManager.ChangedConditionName += this.PriceTableTestManager_ChangedConditionName;
            PriceTableTestManager.ProgressDataTest += this.PriceTableTestManager_ProgressDataTest;
            PriceTableTestManager.FinishedDataTest += this.PriceTableTestManager_FinishedDataTest;
            PriceTableTestManager.OccurredError += this.ReceiveConsoleMessage;
            ExpenseKindTestManager.ChangedTestDataName += this.ExpenseKinTestManager_ChangedTestDataName;
            ExpenseKindTestManager.FinishedDataTest += this.ExpenseKindTestManager_FinishedDataTest;
            ExpenseKindTestManager.OccurredError += this.ReceiveConsoleMessage;

            if (CoreContext.Construction == null) return;
            var unitPriceKind = CoreContext.Construction.UnitPriceKind;
            this.RpPriceTableYearItem.Value = unitPriceKind.PriceTableStandards
                .Select(x => new YearMonthRevisionListItemViewModel(x.PriceTableStandardYear.Value, x.PriceTableStandardMonth.Value, x.PriceTableStandardRevision.Value)).ToArray();
            this.RpSelectedPriceTableYear.Value = this.RpPriceTableYearItem.Value.FirstOrDefault();
            this.RpExpenseKindYearItem.Value = unitPriceKind.ExpenseKinds
                .Select(x => new YearMonthRevisionListItemViewModel(x.ExpenseKindYear.Value, x.ExpenseKindMonth.Value, x.ExpenseKindRevision.Value)).ToArray();
            this.RpSelectedExpenseKindYear.Value = this.RpExpenseKindYearItem.Value.FirstOrDefault();
        }

        /// <summary>
        /// Builds a new string on every call, so a long log makes each later append slower.
        /// </summary>
        public void Append(string value)
        {
            this.RpConsoleValues.Value += value;
        }

        /// <summary>
        /// Adds Environment.NewLine so each message sent from the managers takes one line in the
        /// console.
        /// </summary>
        public void AppendLine(string value)
        {
            this.Append(value + Environment.NewLine);
        }

        /// <summary>
        /// コンソールをクリップボードにコピー
        /// </summary>
        private void ConsolCopy()
        {
            if (!string.IsNullOrEmpty(this.RpConsoleValues.Value))
            {
                try
                {
                    Clipboard.SetText(this.RpConsoleValues.Value);
                }
                catch (System.Runtime.InteropServices.ExternalException ex)
                {
                    var result = System.Windows.MessageBox.Show(App.PrivizoMainWindow,
                        ex.Message + Environment.NewLine + "リモートデスクトップから操作してる場合、" + Environment.NewLine + "接続設定でクリップボードの共有設定をＯＮにしておく必要があります",
                        "コピー失敗",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
                catch
                {
                    // A bare throw rethrows the exception with its stack trace kept.
                    throw;
                }
            }
        }

        /// <summary>
        /// コンソールにメッセージが来たとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"></param>
        private void ReceiveConsoleMessage(object sender, string message)
        {
            this.AppendLine(message);
        }

        /// <summary>
        /// GCコレクト
        /// </summary>
        private void GCCollect()
        {
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }

        /// <summary>
        /// ドキュメントを繰り返し切り替える
        /// </summary>
        private async void ChangeRepeatedlyDocument()
        {
            if (this.IsChangeRepeatedly)
            {
                this.IsChangeRepeatedly = false;
                return;
            }

            // Does nothing when there is no region manager or it has no regions; then
            // IsChangeRepeatedly stays false.
            if (App.PrivizoRegionManager?.Regions.Any() == true)
            {
                // Takes the first region whose name starts with "CtlTab"; the active view of that
                // region decides the next step.
                var region = App.PrivizoRegionManager.Regions.FirstOrDefault(x => x.Name.StartsWith("CtlTab"));
                this.IsChangeRepeatedly = true;

                // The active view picks the target each pass: a classification or hierarchical
                // stack view goes to home, home goes to the expense detail, and any other view
                // goes to the stack view. Starting from home, for example, the order is home, then
                // expense detail, then stack view, then home again.
                while (this.IsChangeRepeatedly)
                {
                    // First() throws if the region has no active view at that moment.
                    var view = region.ActiveViews.First();
                    if (view is ClassificationTypeView
                        || view is HierarchicalTypeView)
                    {
                        DocumentManager.NavigateToHome();
                    }
                    else if (view is HomeView)
                    {
                        DocumentManager.NavigateToExpenseDetail();
                    }
                    else
                    {
                        DocumentManager.NavigateToStackView();
                    }

                    // The await gives the UI thread back for 500 ms between switches; this lets a
                    // second click run and clear the flag, and it lets each view render before the
                    // next switch.
                    await Task.Delay(500);
                }
            }
        }

        /// <summary>
        /// UndoRedoの状態が変わったとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UndoRedo_UndoRedoStateChanged(object sender, EventArgs e)
        {
            this.UndoRedoItems.Clear();
            var number = 1;
            foreach (var stack in UndoRedo.PrivizoUndoRedoHistory.UndoRedoStacks)
            {
                this.UndoRedoItems.Add(new UndoRedoItemViewModel(number++, stack.Reason));
            }
        }

        /// <summary>
        /// UndoRedo情報をクリアしてInitialize
        /// </summary>
        private void ClearUndoRedoManager()
        {
            UndoRedo.UndoRedoInitialize(CoreContext.Construction.DocumentViewType.DocumentViewType.Value, CoreContext.Construction.RpDisplayStackId.Value, CoreContext.Construction.RpSelectedStackId.Value);
        }

        /// <summary>
        /// A new data item has no condition yet, so the condition name shown for the previous item
        /// is cleared here.
        /// </summary>
        private void PriceTableTestManager_ChangedTestDataName(object sender, string dataName)
        {
            this.RpPriceTableTestDataName.Value = dataName;
            this.RpPriceTableTestConditionName.Value = string.Empty;
        }

        private void PriceTableTestManager_ChangedConditionName(object sender, string conditionName)
        {
            this.RpPriceTableTestConditionName.Value = conditionName;
        }

        /// <summary>
        /// Runs once per finished item; since the counter was seeded with the start index, starting
        /// at 10 shows 10, then 11, and so on.
        /// </summary>
        private void PriceTableTestManager_ProgressDataTest(object sender, EventArgs e)
        {
            this.RpPriceTableTestFinishedDataCount.Value++;
        }

        /// <summary>
        /// 警告メッセージを出力するかどうかの変更
        /// </summary>
        private void ChangedPriceTableOutputWarning(bool newValue)
        {
            PriceTableTestManager.IsOutputWarning = newValue;
        }

        /// <summary>
        /// 代価表テスト実行
        /// </summary>
        private void ExcutePriceTableTest()
        {
            if (this.RpSelectedPriceTableYear.Value != null
                && this.RpSelectedPriceTableOrderCategory.Value != null
                && this.RpSelectedPriceTableStandardCategory.Value != null)
            {
                var orderCategory = this.RpSelectedPriceTableOrderCategory.Value.PriceTableOrdererCategoryName;
                var standarCategory = this.RpSelectedPriceTableStandardCategory.Value.PriceTableStandardCategoryName;
                this.RpPriceTableTestStopOrRestartContent.Value = TestStopContent;
                this.AppendLine($"【代価表テスト開始】{this.RpSelectedPriceTableYear.Value.DisplayJapaneseCalendarYears} {orderCategory} {standarCategory}   [範囲] {this.RpPriceTableTestStartIndex.Value} ～ {this.RpPriceTableTestEndIndex.Value}");
                this.RpIsTestPriceTable.Value = true;
                // For a range of 10 to 50, the counter starts at 10, so it lines up with the item
                // indexes the manager reports as it moves forward.
                this.RpPriceTableTestFinishedDataCount.Value = this.RpPriceTableTestStartIndex.Value;

                PriceTableTestManager.Excute(this.RpPriceTableTestStartIndex.Value,
                                             this.RpPriceTableTestEndIndex.Value,
                                             this.RpPriceTableDefaultInputValue.Value,
                                             new Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableStandardEntity(this.RpSelectedPriceTableYear.Value),
                                             this.RpSelectedPriceTableStandardCategory.Value.ToStandardCategoryEntity(),
                                             this.RpIsSendErroMessageToSlack.Value);
            }
        }

        /// <summary>
        /// 代価表テスト一時停止 or 再開
        /// </summary>
        private void StopOrRestartPriceTableTest()
        {
            var orderCategory = this.RpSelectedPriceTableOrderCategory.Value.PriceTableOrdererCategoryName;
            var standarCategory = this.RpSelectedPriceTableStandardCategory.Value.PriceTableStandardCategoryName;
            var content = PriceTableTestManager.IsWaitTask ? TestRestartContent : TestStopContent;//PriceTableTestManager.IsWaitTaskは一時停止後にプロパティが更新されるため、その前に実行
            this.RpPriceTableTestStopOrRestartContent.Value = PriceTableTestManager.IsWaitTask ? TestStopContent : TestRestartContent;
            this.AppendLine("【代価表テスト" + content + "】" + this.RpSelectedPriceTableYear.Value.DisplayJapaneseCalendarYears + " " + orderCategory + " " + standarCategory);
            PriceTableTestManager.StopOrRestart();
        }

        /// <summary>
        /// 代価表テスト外部処理をキャンセル
        /// </summary>
        private void CancelPriceTableTest()
        {
            this.RpIsTestPriceTable.Value = false;
            var orderCategory = this.RpSelectedPriceTableOrderCategory.Value.PriceTableOrdererCategoryName;
            var standarCategory = this.RpSelectedPriceTableStandardCategory.Value.PriceTableStandardCategoryName;
            this.RpPriceTableTestStopOrRestartContent.Value = TestStopContent;
            this.AppendLine("【代価表テストキャンセル】" + this.RpSelectedPriceTableYear.Value.DisplayJapaneseCalendarYears + " " + orderCategory + " " + standarCategory);

            PriceTableTestManager.Cancel();
        }

        /// <summary>
        /// 代価表テスト全データ終了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PriceTableTestManager_FinishedDataTest(object sender, EventArgs e)
        {
            this.RpIsTestPriceTable.Value = false;

            var orderCategory = this.RpSelectedPriceTableOrderCategory.Value.PriceTableOrdererCategoryName;
            var standarCategory = this.RpSelectedPriceTableStandardCategory.Value.PriceTableStandardCategoryName;
            var message = "【代価表テスト終了】" + this.RpSelectedPriceTableYear.Value.DisplayJapaneseCalendarYears + " " + orderCategory + " " + standarCategory;
            this.RpPriceTableTestStopOrRestartContent.Value = TestStopContent;
            this.AppendLine(message);

            this.SendSlackMessage(message);

            PriceTableTestManager.Cancel();
        }



        /// <summary>
        /// 代価表　年次選択値変化
        /// </summary>
        /// <param name="newItem"></param>
        private void ChangedSelectedPriceTableYear(YearMonthRevisionListItemViewModel newItem)
        {
            if (newItem != null)
            {
                var standardEntity = CoreContext.Construction.UnitPriceKind.PriceTableStandards.SingleOrDefault(x => x.PriceTableStandardYear.Value == newItem.Year
                        && x.PriceTableStandardMonth.Value == newItem.Month
                        && x.PriceTableStandardRevision.Value == newItem.Revision);

                CoreContext.Construction.PriceTableAccessor.Create();
                var orderCategories = CoreContext.Construction.PriceTableAccessor.GetOrderers(standardEntity)
                                                    .Where(x => x.OrdererCategoryCode != OriginalPriceTableConstant.OriginalPriceTableOrdererCategoryCode)
                                                    .Select(x => new PriceTableOrdererCategoryListItemViewModel(x))
                                                    .ToArray();

                // The selection is cleared before the list is replaced so it never points into the
                // old list. Setting the first item afterwards feeds the next level of the cascade,
                // and an empty result leaves the selection null.
                this.RpSelectedPriceTableOrderCategory.Value = null;
                this.RpPriceTableOrderCategoryItem.Value = orderCategories;
                this.RpSelectedPriceTableOrderCategory.Value = orderCategories.FirstOrDefault();

                return;
            }

            this.RpSelectedPriceTableOrderCategory.Value = null;
            this.RpPriceTableOrderCategoryItem.Value = Enumerable.Empty<PriceTableOrdererCategoryListItemViewModel>();
        }

        /// <summary>
        /// 代価表　発注者区分選択値変更
        /// </summary>
        /// <param name="newItem"></param>
        private void ChangedSelectedPriceTableOrderCategory(PriceTableOrdererCategoryListItemViewModel newItem)
        {
            if (newItem != null)
            {
                //発注者区分で拡張された基準区分

                var ordererCategoryEntity = newItem.ToOrdererCategoryEntity();

                var categories = CoreContext.Construction.PriceTableAccessor.GetExtendedStandardCategories(ordererCategoryEntity)
                                                    .Select(x => new PriceTableStandardCategoryListItemViewModel(x))
                                                    .ToArray();

                this.RpSelectedPriceTableStandardCategory.Value = null;
                this.RpPriceTableStandardCategoryItem.Value = categories;
                this.RpSelectedPriceTableStandardCategory.Value = categories.FirstOrDefault();
                return;
            }

            this.RpSelectedPriceTableStandardCategory.Value = null;
            this.RpPriceTableStandardCategoryItem.Value = Enumerable.Empty<PriceTableStandardCategoryListItemViewModel>();
        }

        /// <summary>
        /// 代価表　基準区分選択値変更
        /// </summary>
        /// <param name="newItem"></param>
        private void ChangedSelectedPriceTableStandardCategory(PriceTableStandardCategoryListItemViewModel newItem)
        {
            if (newItem != null)
            {
                var standardEntity = CoreContext.Construction.UnitPriceKind.PriceTableStandards.SingleOrDefault(x => x.PriceTableStandardYear.Value == this.RpSelectedPriceTableYear.Value.Year
                        && x.PriceTableStandardMonth.Value == this.RpSelectedPriceTableYear.Value.Month
                        && x.PriceTableStandardRevision.Value == this.RpSelectedPriceTableYear.Value.Revision);
                // The 0 passed to GetPriceTableList is used as given, and the count comes from the
                // filtered result.
                this.RpPriceTableTestDataCount.Value = CoreContext.Construction.PriceTableAccessor.GetPriceTableList(standardEntity, newItem.ToStandardCategoryEntity(), 0)
                                                                                                                .Where(x => x.ElementType != PriceTableElementType.OriginalYardstick
                                                                                                                                && x.ElementType != PriceTableElementType.OriginalMachineOperation
                                                                                                                                && x.ElementType != PriceTableElementType.OriginalConstructionPackage)
                                                                                                                .Count();
            }
            else
            {
                this.RpPriceTableTestDataCount.Value = 0;
            }

            this.RpPriceTableTestDataName.Value = string.Empty;
            this.RpPriceTableTestFinishedDataCount.Value = 0;
            this.RpPriceTableTestStartIndex.Value = 0;
            this.RpPriceTableTestEndIndex.Value = this.RpPriceTableTestDataCount.Value;
        }

        /// <summary>
        /// 代価表テスト開始INDEX変更
        /// </summary>
        /// <param name="index"></param>
        private void ChangedPriceTableTestStartIndex(int index)
        {
            this.RpPriceTableTestFinishedDataCount.Value = index;
        }

        /// <summary>
        /// 代価表テスト終了INDEX変更
        /// </summary>
        /// <param name="index"></param>
        private void ChangedPriceTableTestEndIndex(int index)
        {
            var max = Math.Max(0, index - 1);
            this.RpPriceTableTestStartIndexMax.Value = max;
            this.RpPriceTableTestStartIndex.Value = Math.Min(this.RpPriceTableTestStartIndex.Value, max);
        }

        /// <summary>
        /// The expense-kind counter grows each time a new data name is reported, so it counts items
        /// as they start rather than as they finish.
        /// </summary>
        private void ExpenseKinTestManager_ChangedTestDataName(object sender, string dataName)
        {
            this.RpExpenseKindTestDataName.Value = dataName;
            this.RpExpenseKindTestFinishedDataCount.Value++;
        }

        /// <summary>
        /// 経費区分テスト実行
        /// </summary>
        private void ExcuteExpenseKindTest()
        {
            if (this.RpSelectedExpenseKindYear.Value != null
                && this.RpSelectedExpenseKindCategory.Value != null
                && this.RpSelectedExpenseKind.Value != null)
            {
                var expenseKindEntity = CoreContext.Construction.UnitPriceKind.ExpenseKinds.First(x => x.ExpenseKindYear.Value == this.RpSelectedExpenseKindYear.Value.Year
                                                                                                    && x.ExpenseKindMonth.Value == this.RpSelectedExpenseKindYear.Value.Month
                                                                                                    && x.ExpenseKindRevision.Value == this.RpSelectedExpenseKindYear.Value.Revision);


                this.RpIsTestExpenseKind.Value = true;
                this.RpExpenseKindWaitTask.Value = false;
                this.RpExpenseKindTestFinishedDataCount.Value = 0;
                this.RpExpenseKindTestStopOrRestartContent.Value = TestStopContent;

                // Where runs lazily, so the skip checkboxes are read when the manager enumerates
                // the sequence, not when this line runs.
                var skips = this.RpExpenseSkipItems.Value.Where(x => x.RpIsSkip.Value);
                this.AppendLine("【経費区分テスト開始】" + this.RpSelectedExpenseKindYear.Value.DisplayYears + " " + this.RpSelectedExpenseKindCategory.Value.CategoryName);
                ExpenseKindTestManager.Excute(expenseKindEntity, this.RpSelectedExpenseKindCategory.Value, this.RpSelectedExpenseKind.Value, skips, this.RpIsSendErroMessageToSlack.Value);
            }
        }

        /// <summary>
        /// 経費区分テスト一時停止 or 再開
        /// </summary>
        private void StopOrRestartExpenseKindTest()
        {
            var content = ExpenseKindTestManager.IsWaitTask ? TestRestartContent : TestStopContent;//ExpenseKindTestManager.IsWaitTaskは一時停止後にプロパティが更新されるため、その前に実行
            this.RpExpenseKindWaitTask.Value = !ExpenseKindTestManager.IsWaitTask;
            this.RpExpenseKindTestStopOrRestartContent.Value = ExpenseKindTestManager.IsWaitTask ? TestStopContent : TestRestartContent;
            this.AppendLine("【経費区分テスト" + content + "】" + this.RpSelectedExpenseKindYear.Value.DisplayYears + " " + this.RpSelectedExpenseKindCategory.Value.CategoryName);
            ExpenseKindTestManager.StopOrRestart();
        }

        /// <summary>
        /// 経費区分テスト外部処理をキャンセル
        /// </summary>
        private void CancelExpenseKindTest()
        {
            this.RpIsTestExpenseKind.Value = false;
            this.RpExpenseKindWaitTask.Value = !string.IsNullOrEmpty(this.RpExpenseKindTestDataName.Value);
            this.RpExpenseKindTestStopOrRestartContent.Value = TestStopContent;
            this.AppendLine("【経費区分テストキャンセル】" + this.RpSelectedExpenseKindYear.Value.DisplayYears + " " + this.RpSelectedExpenseKindCategory.Value.CategoryName);

            ExpenseKindTestManager.Cancel();
        }

        /// <summary>
        /// 経費区分テスト全データ終了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExpenseKindTestManager_FinishedDataTest(object sender, EventArgs e)
        {
            this.RpIsTestExpenseKind.Value = false;
            this.RpExpenseKindWaitTask.Value = !string.IsNullOrEmpty(this.RpExpenseKindTestDataName.Value);
            this.RpExpenseKindTestStopOrRestartContent.Value = TestStopContent;
            var message = "【経費区分テスト終了】" + this.RpSelectedExpenseKindYear.Value.DisplayYears + " " + RpSelectedExpenseKindCategory.Value.CategoryName;
            this.AppendLine(message);

            this.SendSlackMessage(message);

            ExpenseKindTestManager.Cancel();
        }

        /// <summary>
        /// 経費区分　年次選択値変化
        /// </summary>
        /// <param name="newItem"></param>
        private void ChangedSelectedExpenseKindYear(YearMonthRevisionListItemViewModel newItem)
        {
            if (newItem != null)
            {
                var categories = ExpenseKindTestManager.GetExpenseKindHierarchyCategories(CoreContext.Construction.UnitPriceKind.ExpenseKinds.First(x => x.ExpenseKindYear.Value == newItem.Year
                                                                                        && x.ExpenseKindMonth.Value == newItem.Month
                                                                                            && x.ExpenseKindRevision.Value == newItem.Revision));

                this.RpSelectedExpenseKindCategory.Value = null;
                this.RpExpenseKindCategoryItem.Value = categories;
                this.RpSelectedExpenseKindCategory.Value = categories.FirstOrDefault();

                return;
            }

            this.RpSelectedExpenseKindCategory.Value = null;
            this.RpExpenseKindCategoryItem.Value = Enumerable.Empty<ExpenseKindHierarchyCategoryNodeViewModel>();
        }

        /// <summary>
        /// 経費区分　基準区分選択値変更
        /// </summary>
        /// <param name="newItem"></param>
        private void ChangedSelectedExpenseKindCategory(ExpenseKindHierarchyCategoryNodeViewModel newItem)
        {
            if (newItem != null)
            {
                var ordererCategoryEntity = CoreContext.Construction.UnitPriceKind.ExpenseKinds.First(x => x.ExpenseKindYear.Value == this.RpSelectedExpenseKindYear.Value.Year
                                                                                                    && x.ExpenseKindMonth.Value == this.RpSelectedExpenseKindYear.Value.Month
                                                                                                    && x.ExpenseKindRevision.Value == this.RpSelectedExpenseKindYear.Value.Revision);

                var expenseKinds = ExpenseKindTestManager.GetExpenseKinds(newItem.Node, ordererCategoryEntity);

                this.RpSelectedExpenseKind.Value = null;
                this.RpExpenseKindItem.Value = expenseKinds;
                this.RpSelectedExpenseKind.Value = expenseKinds.FirstOrDefault();

                return;
            }

            this.RpSelectedExpenseKind.Value = null;
            this.RpExpenseKindItem.Value = Enumerable.Empty<ExpenseKindGridRowViewModel>();

        }
        #region スラックメッセージ送信

        /// <summary>
        /// スラックへメッセージ送信
        /// </summary>
        /// <param name="message"></param>
        private void SendSlackMessage(string message)
        {
            if (this.RpIsSendErroMessageToSlack.Value)
            {
                SendSlackManager.Send("Privizo", message);
            }
        }
        #endregion スラックメッセージ送信

        /// <summary>
        /// Detaches every handler from the undo history and from both test managers. These events
        /// are reached through the type names rather than an instance, so a handler left attached
        /// would keep this view model alive and still writing to a closed panel.
        /// </summary>
        public void Dispose()
        {
            UndoRedo.UndoRedoStateChanged -= this.UndoRedo_UndoRedoStateChanged;
            PriceTableTestManager.ChangedTestDataName -= this.PriceTableTestManager_ChangedTestDataName;
            PriceTableTestManager.ChangedConditionName -= this.PriceTableTestManager_ChangedConditionName;
            PriceTableTestManager.ProgressDataTest -= this.PriceTableTestManager_ProgressDataTest;
            PriceTableTestManager.FinishedDataTest -= this.PriceTableTestManager_FinishedDataTest;
            PriceTableTestManager.OccurredError -= this.ReceiveConsoleMessage;

            ExpenseKindTestManager.ChangedTestDataName -= this.ExpenseKinTestManager_ChangedTestDataName;
            ExpenseKindTestManager.FinishedDataTest -= this.ExpenseKindTestManager_FinishedDataTest;
            ExpenseKindTestManager.OccurredError -= this.ReceiveConsoleMessage;
        }
    }
}
