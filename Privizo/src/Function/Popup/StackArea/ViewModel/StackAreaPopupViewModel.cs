/*
 * Lets the user pick, for the currently selected stack, an expense target area and a two-level
 * stack area, and writes each pick straight to the stack through StackManager. InitializeItems
 * rebuilds every list and selection from the construction and records the starting values. It runs
 * when the selected stack id changes, when the construction's expense target areas change, or when
 * StackAreaNotifier is raised. Each selection handler records undo entries around its StackManager
 * update, and outside popup mode it does so inside a transaction that UpdateStartUndo opens and
 * UpdateExitUndo closes. EventStopper detaches the three selection handlers while selections are
 * set from code, so rebuilding the lists never writes back.
 */
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Reactive.Bindings;
using Privizo.Client.Hardware;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Managers;
using Privizo.Core.UndoRedo;
using Privizo.Function.Popup.Bases.ViewModel;
using Privizo.Model.Notifiers;
using Privizo.Types;
using Privizo.Common.Utility;

namespace Privizo.Function.Popup.StackArea.ViewModel
{
    /// <summary>
    /// Holds the three selection levels as bindable state: the expense target area, level 0 and
    /// level 1 stack areas, plus the enabled flags that gate each list.
    /// </summary>
    internal class StackAreaPopupViewModel : PopupViewModelBase, IDisposable
    {
        // ObservableCollection
        public ObservableCollection<ExpenseTargetAreaItem> ExpenseTargetAreas { get; } = new ObservableCollection<ExpenseTargetAreaItem>();
        /// <summary>
        /// Setting this from code outside an EventStopper runs
        /// RpSelectedExpenseTargetArea_PropertyChanged, which writes to the stack and records undo
        /// entries.
        /// </summary>
        public ReactivePropertySlim<ExpenseTargetAreaItem> RpSelectedExpenseTargetArea { get; } = new ReactivePropertySlim<ExpenseTargetAreaItem>();
        public ReactivePropertySlim<bool> RpExpenseTargetAreaListBoxIsEnabled { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// These flags are recomputed on every InitializeItems from StackManager's permission
        /// checks for the current stack, and are false whenever there is no target stack.
        /// </summary>
        public ReactivePropertySlim<bool> RpL0ListBoxIsEnabled { get; } = new ReactivePropertySlim<bool>();
        public ReactivePropertySlim<bool> RpL1ListBoxIsEnabled { get; } = new ReactivePropertySlim<bool>();

        // ObservableCollection
        public ObservableCollection<StackAreaHierarchyItem> RpL0Items { get; private set; }
        /// <summary>
        /// The level 1 list depends on this selection, so changing it from the UI clears and
        /// refills RpL1Items before anything is written.
        /// </summary>
        public ReactiveProperty<StackAreaHierarchyItem> RpL0SelectedItem { get; } = new ReactiveProperty<StackAreaHierarchyItem>();

        // ObservableCollection
        public ObservableCollection<StackAreaHierarchyItem> RpL1Items { get; private set; }
        public ReactiveProperty<StackAreaHierarchyItem> RpL1SelectedItem { get; } = new ReactiveProperty<StackAreaHierarchyItem>();

        /// <summary>
        /// Switches undo handling: when true, UpdateStartUndo and UpdateExitUndo do nothing, and
        /// the level 0 handler takes its popup-only branch.
        /// </summary>
        public bool IsPopup { get; set; } = false;

        /// <summary>
        /// True only when the target stack is a non-root StackEntity whose picks differ from the
        /// baseline set by the last InitializeItems.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                return GetIsChanged();
            }
        }

        /// <summary>
        /// Set by InitializeItems; it is null when nothing is selected or when the selected stack
        /// is not a StackEntity, and every handler returns early in that case.
        /// </summary>
        private StackEntity TargetStack { get; set; }
        /// <summary>
        /// Baseline values for GetIsChanged; each InitializeItems overwrites them, so a refresh
        /// from the notifier makes the current state the new baseline.
        /// </summary>
        private ExpenseTargetAreaItem InitialExpenseTargetArea { get; set; } = null;
        private StackAreaHierarchyItem InitialL0SelectesItem { get; set; } = null;
        private StackAreaHierarchyItem InitialL1SelectedItem { get; set; } = null;
        private string InitialName { get; set; } = null;

        private StackAreaNotifier StackAreaNotifier { get; } = null;

        /// <summary>
        /// Both are read from the app-wide construction manager on every access, so they always
        /// reflect whichever construction is current at the time of the call.
        /// </summary>
        private Privizo.Core.Entities.Construction.ConstructionEntity Construction { get { return App.RpConstructionManager.Value.Construction; } }
        private StackManager StackManager { get { return App.RpConstructionManager.Value.StackManager; } }

        public Action UpdateUndo { get; set; } = null;
        /// <summary>
        /// Filled by UpdateStartUndo and read by UpdateExitUndo: the transaction id plus the
        /// displayed and selected stack ids captured before the change.
        /// </summary>
        protected Guid? UndoRedoTransactionId { get; set; } = null;
        protected StackIdElement UndoRedoBeforeDisplayStackIdValue { get; set; } = null;
        protected StackIdElement UndoRedoBeforeSelectedStackIdValue { get; set; } = null;

        /// <summary>
        /// Writes the chosen expense target area to the stack. The write is bracketed by two undo
        /// entries with mirrored delegates, recalculating totals and notifying listeners, so
        /// recalculation is recorded on both sides of the update.
        /// </summary>
        private void RpSelectedExpenseTargetArea_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //TargetStackがRoot、nullの場合は処理しない
            var stack = TargetStack;
            if (RpSelectedExpenseTargetArea.Value == null || stack == null)
                return;

            // Detaches the selection handlers so that notifications raised during the update
            // cannot re-enter this method.
            using (new EventStopper(this))
            {
                UpdateStartUndo();
                // The first delegate is empty and the second recalculates; the entry added after
                // the update reverses this.
                UndoRedo.AddUndo(() => { }, () =>
                {
                    StackManager.CalculateLowerAndUpper(stack.StackId, false);
                    StackAreaNotifier?.Notify();
                }, AddUndoStackReasonType.None, null);

                StackManager.UpdateExpenseTargetArea(stack, RpSelectedExpenseTargetArea.Value.Entity);

                UndoRedo.AddUndo(() =>
                {
                    StackManager.CalculateLowerAndUpper(stack.StackId, false);
                    StackAreaNotifier?.Notify();
                }, () => { }, AddUndoStackReasonType.None, null);
                UpdateExitUndo();
            }
        }

        /// <summary>
        /// Runs the UpdateUndo callback, if one is set, before rebuilding, so that it sees the
        /// state from before the selection changed.
        /// </summary>
        private void RpSelectedStackId_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateUndo?.Invoke();
            InitializeItems();
        }

        /// <summary>
        /// Rebuilds the level 1 list for the chosen level 0 item, then picks one of three branches
        /// based on IsPopup and on whether that list is empty.
        /// </summary>
        private void RpL0SelectedItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //TargetStackがRoot、最大階層の場合は処理しない
            var stack = TargetStack;
            if (RpL0SelectedItem.Value == null || stack == null)
                return;

            using (new EventStopper(this))
            {
                // The old level 1 selection belongs to another parent, so it is cleared while
                // handlers are detached; this way no write happens.
                RpL1SelectedItem.Value = null;
                RpL1Items.Clear();
                // An empty result means the level 0 item has no children. For example, an item
                // whose HasChild is false yields zero items, which selects the first branch below.
                RpL1Items.AddRange(GetLevel1Items(RpL0SelectedItem.Value, true));

                //詳細ポップアップではなく、L2の項目が無い場合はそのままL1を設定する
                if (!IsPopup && (RpL1Items == null || RpL1Items.Count() == 0))
                {
                    // Outside popup mode with no children: the stack gets the level 0 area and
                    // StackAreaEntity.Empty as its second level, then totals and upper errors are
                    // recalculated.
                    UpdateStartUndo();
                    UndoRedo.AddUndo(() => { }, () =>
                    {
                        StackManager.CalculateLowerAndUpper(stack.StackId, false);
                        StackManager.EvaluateUpperErrors(stack.StackId, false, false);
                        StackAreaNotifier?.Notify();
                    }, AddUndoStackReasonType.None, null);

                    StackManager.UpdateStackArea(stack, RpL0SelectedItem.Value.Entity, StackAreaEntity.Empty);

                    UndoRedo.AddUndo(() =>
                    {
                        StackManager.CalculateLowerAndUpper(stack.StackId, false);
                        StackManager.EvaluateUpperErrors(stack.StackId, false, false);
                        StackAreaNotifier?.Notify();
                    }, () => { }, AddUndoStackReasonType.None, null);
                    UpdateExitUndo();
                }

                //詳細ポップアップではなく、L2の項目がある場合はL1で次の場所に遷移する
                else if (!IsPopup && RpL1Items != null && RpL1Items.Count() > 0)
                {
                    // Outside popup mode with children: the first level 1 item is the placeholder
                    // entry that GetLevel1Items always puts at index 0, and it is stored before
                    // navigating to the stack view.
                    UpdateStartUndo();
                    UndoRedo.AddUndo(() => { }, () =>
                    {
                        StackAreaNotifier?.Notify();
                    }, AddUndoStackReasonType.None, null);

                    StackManager.UpdateStackArea(stack, RpL0SelectedItem.Value.Entity, RpL1Items.First().Entity);
                    DocumentManager.NavigateToStackViewFromOtherView(null);

                    UndoRedo.AddUndo(() =>
                    {
                        StackAreaNotifier?.Notify();
                    }, () => { }, AddUndoStackReasonType.None, null);
                    UpdateExitUndo();
                }

                //詳細ポップアップで、L2の項目が無い場合はそのままL1を設定する
                else if (IsPopup && (RpL1Items == null || RpL1Items.Count() == 0))
                {
                    // Popup mode with no children: this matches the first branch, but no
                    // transaction is opened here because UpdateStartUndo ignores popup mode
                    // anyway.
                    UndoRedo.AddUndo(() => { }, () =>
                    {
                        StackManager.CalculateLowerAndUpper(stack.StackId, false);
                        StackManager.EvaluateUpperErrors(stack.StackId, false, false);
                        StackAreaNotifier?.Notify();
                    }, AddUndoStackReasonType.None, null);

                    StackManager.UpdateStackArea(stack, RpL0SelectedItem.Value.Entity, StackAreaEntity.Empty);

                    UndoRedo.AddUndo(() =>
                    {
                        StackManager.CalculateLowerAndUpper(stack.StackId, false);
                        StackManager.EvaluateUpperErrors(stack.StackId, false, false);
                        StackAreaNotifier?.Notify();
                    }, () => { }, AddUndoStackReasonType.None, null);
                }
            }
        }

        /// <summary>
        /// Requires both levels to be selected. It writes the pair to the stack and records undo
        /// entries that recalculate totals and upper errors.
        /// </summary>
        private void RpL1SelectedItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //TargetStackがRoot、最大階層の場合は処理しない
            var stack = TargetStack;
            if (RpL0SelectedItem.Value == null || RpL1SelectedItem.Value == null || stack == null)
                return;

            using (new EventStopper(this))
            {
                UpdateStartUndo();
                UndoRedo.AddUndo(() => { }, () =>
                {
                    StackManager.CalculateLowerAndUpper(stack.StackId, false);
                    StackManager.EvaluateUpperErrors(stack.StackId, false, false);
                    StackAreaNotifier?.Notify();
                }, AddUndoStackReasonType.None, null);

                StackManager.UpdateStackArea(stack, RpL0SelectedItem.Value.Entity, RpL1SelectedItem.Value.Entity);

                UndoRedo.AddUndo(() =>
                {
                    StackManager.CalculateLowerAndUpper(stack.StackId, false);
                    StackManager.EvaluateUpperErrors(stack.StackId, false, false);
                    StackAreaNotifier?.Notify();
                }, () => { }, AddUndoStackReasonType.None, null);
                UpdateExitUndo();
            }
        }

        /// <summary>
        /// Refreshes every list when another part of the application raises the stack area
        /// notifier, including the undo delegates recorded above.
        /// </summary>
        private void StackAreaNotifier_Raised(object sender, EventArgs e)
        {
            InitializeItems();
        }

        private void ExpenseTargetAreas_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InitializeItems();
        }

        /// <summary>
        /// Returns null when no stack id is selected; otherwise it looks the id up in the
        /// construction's stack nodes.
        /// </summary>
        public override BaseStackEntity GetTargetStack()
        {
            var stackId = CoreContext.Construction.RpSelectedStackId.Value;
            return stackId == null ? null : CoreContext.Construction.StackNodes.GetStack(stackId);
        }

        /// <summary>
        /// Rebuilds everything in a fixed order: target stack, expense areas, enabled flags,
        /// baselines, level 0 list, then the restored selections. The later steps read TargetStack
        /// and RpL0Items, which the earlier steps set.
        /// </summary>
        private void InitializeItems()
        {
            using (new EventStopper(this))
            {
                TargetStack = GetTargetStack() as StackEntity;

                //合算工事項目を更新する
                DisposeExpenseTargetAreas();
                // Wrappers are recreated on every rebuild; the old ones were disposed by
                // DisposeExpenseTargetAreas just before.
                ExpenseTargetAreas.AddRange(Construction.Expense.ExpenseTargetAreas.Select(x => new ExpenseTargetAreaItem(x)));
                //合算工事の選択を設定する
                RpSelectedExpenseTargetArea.Value = ExpenseTargetAreas.FirstOrDefault(x => x.Id == TargetStack?.ExpenseTargetArea.ExpenseTargetAreaId.Value);
                //初期値を設定する
                InitialExpenseTargetArea = RpSelectedExpenseTargetArea.Value;

                //コンボボックススタイルの有効/無効を設定する
                RpExpenseTargetAreaListBoxIsEnabled.Value = TargetStack != null && StackManager.IsCanChangeExpenseTargetArea(TargetStack.StackId);
                // The two levels have separate permission checks, so level 0 can be editable while
                // level 1 is not.
                RpL0ListBoxIsEnabled.Value = TargetStack != null && StackManager.IsCanChangeStackArea1(TargetStack.StackId);
                RpL1ListBoxIsEnabled.Value = TargetStack != null && StackManager.IsCanChangeStackArea2(TargetStack.StackId);

                //初期値を設定する
                InitialL0SelectesItem = null;
                InitialL1SelectedItem = null;
                // Only ClassificationStackEntity has a Name, so for other stack types the name
                // baseline stays null.
                InitialName = (TargetStack as ClassificationStackEntity)?.Name.Value;

                //コンボボックスの項目を設定する
                RpL0Items.Clear();
                RpL0Items.AddRange(GetLevel0Items());

                // The stack's current first and second level nodes, with 0 standing in for each
                // level that is not set.
                var (stackArea1Node, stackArea2Node) = GetSelectedStackAreaNode();

                //選択アイテムを復元する
                RestoreSelections(stackArea1Node, stackArea2Node);
            }
        }

        /// <summary>
        /// Marks each level 0 item as having children when any stack area in the construction's
        /// expenses lists its node as ParentNode. GetLevel1Items depends on this flag.
        /// </summary>
        private IEnumerable<StackAreaHierarchyItem> GetLevel0Items()
        {
            return StackManager
                .GetStackAreaLevel0Items()
                .Select(x => new StackAreaHierarchyItem(x, Construction.Expense.StackAreas.Any(y => y.ParentNode.Value == x.Node.Value)))
                .ToArray();
        }

        /// <summary>
        /// Returns an empty list when the parent is null or has no children. Otherwise it returns a
        /// placeholder entry first, followed by the level 1 areas under the parent.
        /// </summary>
        private IEnumerable<StackAreaHierarchyItem> GetLevel1Items(StackAreaHierarchyItem level0Item, bool isSelectListTop)
        {
            if (level0Item == null || !level0Item.HasChild)
                return Enumerable.Empty<StackAreaHierarchyItem>();

            var items = new List<StackAreaHierarchyItem>();
            // The boolean argument is passed through unchanged: true when called from the level 0
            // handler, false when selections are being restored.
            items.Add(new StackAreaHierarchyItem(new StackAreaEntity(0L, 0L, "", "指定なし", StackAreaType.None), false, isSelectListTop));                                             // 指定なし
            var tempItems = StackManager.GetStackAreaLevel1Items(level0Item.Node).Select(x => new StackAreaHierarchyItem(x, false)).ToList();
            if (tempItems != null)
                items.AddRange(tempItems);
            return items.ToArray();
        }

        /// <summary>
        /// For example, a stack with StackArea1 node 40 and no StackArea2 returns (40, 0).
        /// </summary>
        private (long stackArea1Node, long stackArea2Node) GetSelectedStackAreaNode()
        {
            var stackArea1Node = 0L;
            var stackArea2Node = 0L;
            var stack = TargetStack;
            if (stack != null)
            {
                if (stack.StackArea1 != null)
                    stackArea1Node = stack.StackArea1.Node.Value;
                if (stack.StackArea2 != null)
                    stackArea2Node = stack.StackArea2.Node.Value;
            }
            return (stackArea1Node, stackArea2Node);
        }

        /// <summary>
        /// Selects the level 0 item and records it as the baseline, then fills and selects level 1
        /// only when a level 0 item matched. If nothing matches, RpL1Items is left empty with no
        /// selection.
        /// </summary>
        private void RestoreSelections(long stackArea1Node, long stackArea2Node)
        {
            var level0Item = RestoreSelection(RpL0Items, stackArea1Node);
            RpL0SelectedItem.Value = level0Item;
            InitialL0SelectesItem = level0Item;

            RpL1SelectedItem.Value = null;
            RpL1Items.Clear();
            if (level0Item != null)
            {
                RpL1Items.AddRange(GetLevel1Items(level0Item, false));
                var level1Item = RestoreSelection(RpL1Items, stackArea2Node);
                RpL1SelectedItem.Value = level1Item;
                InitialL1SelectedItem = level1Item;
            }
        }

        /// <summary>
        /// Matches by node and marks the match as IsSelected. It returns null when the list is null
        /// or no item has that node.
        /// </summary>
        private StackAreaHierarchyItem RestoreSelection(IEnumerable<StackAreaHierarchyItem> targetLevelItems, long stackAreaNode)
        {
            if (targetLevelItems == null)
                return null;

            var item = targetLevelItems.FirstOrDefault(x => x.Node == stackAreaNode);
            if (item == null)
                return null;

            item.IsSelected = true;

            return item;
        }

        /// <summary>
        /// Opens a transaction only outside popup mode and only when none is already running, so a
        /// nested call leaves the outer transaction in charge.
        /// </summary>
        public void UpdateStartUndo()
        {
            if (!IsPopup && !UndoRedo.PrivizoUndoRedoHistory.IsTransacting.Value)
            {
                UndoRedoTransactionId = UndoRedo.StartTransactionMode();
                // The display and selected stack ids are captured through Clone() before any
                // change, so that UpdateExitUndo can record the view from before as well as after.
                UndoRedoBeforeDisplayStackIdValue = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
                UndoRedoBeforeSelectedStackIdValue = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;
            }
        }

        /// <summary>
        /// Closes the transaction as an Area change, storing the current document view type and the
        /// before and after display and selected stack ids, so undo can restore the view.
        /// </summary>
        public void UpdateExitUndo()
        {
            if (!IsPopup && UndoRedo.PrivizoUndoRedoHistory.IsTransacting.Value)
            {
                UndoRedo.ExitTransactionMode(
                  UndoRedoTransactionId,
                  AddUndoStackReasonType.Area,
                  new UndoRedoStackView(
                      App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value,
                      DocumentViewType.Stack,
                      UndoRedoBeforeDisplayStackIdValue,
                      UndoRedoBeforeSelectedStackIdValue,
                      App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value,
                      App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
            }
        }

        /// <summary>
        /// Checks the conditions in order. With no stack, or a root stack, it returns false. If
        /// either expense area id is missing, it also returns false. Otherwise any differing pick
        /// or a changed name makes it true.
        /// </summary>
        private bool GetIsChanged()
        {
            if (TargetStack == null || TargetStack.StackType.Value == StackType.Root)
                return false;

            if (RpSelectedExpenseTargetArea.Value?.Id == null || InitialExpenseTargetArea?.Id == null)
                return false;
            // For example, an initial id of 3 and a current id of 5 returns true here without
            // checking the stack area levels.
            if (RpSelectedExpenseTargetArea.Value?.Id != InitialExpenseTargetArea?.Id)
                return true;
            // The items are compared with != against the objects saved by the last rebuild, and
            // each rebuild creates new item objects.
            if (RpL0SelectedItem?.Value != InitialL0SelectesItem)
                return true;
            if (RpL1SelectedItem?.Value != InitialL1SelectedItem)
                return true;
            if (TargetStack is ClassificationStackEntity stackEntity && stackEntity.Name.Value != InitialName)
                return true;

            return false;
        }

        /// <summary>
        /// Fills every list with fixed sample entries without reading the construction or
        /// StackManager, and marks the SA00020 and SA00046 items as selected.
        /// </summary>
        private void SetDesignDummyData()
        {
            // 合算工事
            ExpenseTargetAreas.AddRange(new List<ExpenseTargetAreaItem>()
            {
                new ExpenseTargetAreaItem(0, "合算工事1"),
                new ExpenseTargetAreaItem(0, "合算工事2"),
                new ExpenseTargetAreaItem(0, "合算工事3"),
            });
            RpSelectedExpenseTargetArea.Value = ExpenseTargetAreas.First();

            // L0関連
            var dummyL0s = new List<StackAreaHierarchyItem>()
            {
                new StackAreaHierarchyItem(new StackAreaEntity(0L, 0L, "SA00010", "機器費", StackAreaType.None), false),
                new StackAreaHierarchyItem(new StackAreaEntity(0L, 0L, "SA00020", "工場製作直接工事費", StackAreaType.None), true),
                new StackAreaHierarchyItem(new StackAreaEntity(0L, 0L, "SA00030", "直接工事費", StackAreaType.None), false),
                new StackAreaHierarchyItem(new StackAreaEntity(0L, 0L, "SA00040", "共通仮設費積上", StackAreaType.None), true),
                new StackAreaHierarchyItem(new StackAreaEntity(0L, 0L, "SA00060", "現場環境改善費積上", StackAreaType.None), false),
                new StackAreaHierarchyItem(new StackAreaEntity(0L, 0L, "SA00070", "現場維持費積上", StackAreaType.None), false),
            };
            dummyL0s.Where(x => x.StackAreaCode.Equals("SA00020")).FirstOrDefault().IsSelected = true;
            RpL0Items.AddRange(dummyL0s);
            RpL0ListBoxIsEnabled.Value = true;

            // L1関連
            var dummyL1s = new List<StackAreaHierarchyItem>()
            {
                new StackAreaHierarchyItem(new StackAreaEntity(0L, 0L, "SA00041", "運搬費", StackAreaType.None), false),
                new StackAreaHierarchyItem(new StackAreaEntity(0L, 0L, "SA00042", "準備費", StackAreaType.None), false),
                new StackAreaHierarchyItem(new StackAreaEntity(0L, 0L, "SA00043", "事業損失防止施設費", StackAreaType.None), false),
                new StackAreaHierarchyItem(new StackAreaEntity(0L, 0L, "SA00044", "安全費", StackAreaType.None), false),
                new StackAreaHierarchyItem(new StackAreaEntity(0L, 0L, "SA00045", "役務費", StackAreaType.None), false),
                new StackAreaHierarchyItem(new StackAreaEntity(0L, 0L, "SA00046", "技術管理費", StackAreaType.None), false),
                new StackAreaHierarchyItem(new StackAreaEntity(0L, 0L, "SA00047", "営繕費", StackAreaType.None), false),
            };
            dummyL1s.Where(x => x.StackAreaCode.Equals("SA00046")).FirstOrDefault().IsSelected = true;
            RpL1Items.AddRange(dummyL1s);
            RpL1ListBoxIsEnabled.Value = true;
        }

        /// <summary>
        /// Detaches from the construction's collection and selected stack id first, because those
        /// outlive this view model and would otherwise keep calling InitializeItems after it is
        /// closed.
        /// </summary>
        public void Dispose()
        {
            Construction.Expense.ExpenseTargetAreas.CollectionChanged -= ExpenseTargetAreas_CollectionChanged;
            Construction.RpSelectedStackId.PropertyChanged -= RpSelectedStackId_PropertyChanged;
            RpSelectedExpenseTargetArea.PropertyChanged -= RpSelectedExpenseTargetArea_PropertyChanged;
            RpL0SelectedItem.PropertyChanged -= RpL0SelectedItem_PropertyChanged;
            RpL1SelectedItem.PropertyChanged -= RpL1SelectedItem_PropertyChanged;

            DisposeExpenseTargetAreas();

            if (StackAreaNotifier != null)
            {
                StackAreaNotifier.Received -= StackAreaNotifier_Raised;
                StackAreaNotifier.Dispose();
            }

            // Clearing the popup instance is the last step, after all handlers are detached and
            // the notifier is disposed.
            DocumentManager.ClearPopupInstance();
        }

        /// <summary>
        /// Disposes each wrapper before clearing the collection; InitializeItems and Dispose both
        /// rely on this.
        /// </summary>
        private void DisposeExpenseTargetAreas()
        {
            foreach (var item in ExpenseTargetAreas)
            {
                item.Dispose();
            }
            ExpenseTargetAreas.Clear();
        }

        /// <summary>
        /// Detaches the three selection handlers when created and reattaches each of them once on
        /// Dispose. Removing a handler that is not attached does nothing.
        /// </summary>
        private class EventStopper : IDisposable
        {
            readonly StackAreaPopupViewModel vm;
            public EventStopper(StackAreaPopupViewModel vm)
            {
                this.vm = vm;
                vm.RpSelectedExpenseTargetArea.PropertyChanged -= vm.RpSelectedExpenseTargetArea_PropertyChanged;
                vm.RpL0SelectedItem.PropertyChanged -= vm.RpL0SelectedItem_PropertyChanged;
                vm.RpL1SelectedItem.PropertyChanged -= vm.RpL1SelectedItem_PropertyChanged;
            }

            public void Dispose()
            {
                vm.RpSelectedExpenseTargetArea.PropertyChanged += vm.RpSelectedExpenseTargetArea_PropertyChanged;
                vm.RpL0SelectedItem.PropertyChanged += vm.RpL0SelectedItem_PropertyChanged;
                vm.RpL1SelectedItem.PropertyChanged += vm.RpL1SelectedItem_PropertyChanged;
            }
        }
    }
}
