/*
 * Drives a panel with two trees: the estimate's classification tree, built from the construction's
 * StackNodes, and a tree of PDF-imported items, built from PDFFloatedStackNodes. Selection
 * handlers and commands use the selected items to navigate, add or remove classifications, or copy
 * imported items into the estimate. Each change is wrapped in an UndoRedo transaction that records
 * the displayed and selected stack ids from before and after. While a change runs,
 * StackNodes.CollectionChanged (and sometimes the refresh event) is detached so each added or
 * removed node does not rebuild the tree. After the change the tree is refreshed once and the
 * handler is attached again. UpdateTreeItem keeps the selection across a rebuild by finding the
 * previously selected id again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.ClassificationSummary;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Core.UndoRedo;
using Privizo.Function.ConditionLink.Model.Manager;
using Privizo.Model.DocumentRegistration;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Types;

namespace Privizo.Panels.ClassificationTreePanel.ViewModel
{
    /// <summary>
    /// Shared state is the two root items and their selections, which InitializeTreeItem replaces
    /// and UpdateTreeItem refills; Dispose releases both roots and the event subscriptions.
    /// </summary>
    public sealed class ClassificationTreePanelViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// Compared against DocumentManager.GetCurrentDocumentViewName() so that removing the
        /// displayed stack is refused only while that view is open.
        /// </summary>
        private const string ClassificationViewName = "ClassificationTypeView";  //積上分類書画面

        #region Property

        /// <summary>
        /// Root of the main tree; InitializeTreeItem builds it from the construction root with the
        /// third constructor argument false.
        /// </summary>
        public ReactivePropertySlim<ClassificationTreeItemViewModel> RootTreeItem { get; }
        public ReactivePropertySlim<ClassificationTreeItemViewModel> RpSelectedTreeItem { get; }
        /// <summary>
        /// Root of the imported-item tree, built with the third argument true from the first PDF
        /// floated node whose type is Root.
        /// </summary>
        public ReactivePropertySlim<ClassificationTreeItemViewModel> RootSubTreeItem { get; }
        public ReactivePropertySlim<ClassificationTreeItemViewModel> RpSelectedSubTreeItem { get; }
        public ReactivePropertySlim<ClassificationTreeItemViewModel> RpDummyTreeItem { get; }
        /// <summary>
        /// True only when the imported-item root exists and has at least one child;
        /// RpIsSubTreeExpand starts with the same value on each initialize.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsSubTreeVisible { get; }
        public ReactivePropertySlim<bool> RpIsSubTreeExpand { get; }
        public ReactivePropertySlim<bool> RpIsItemSelecting { get; set; } = new ReactivePropertySlim<bool>();
        public ReactivePropertySlim<bool> RpIsItemSelectingPDF { get; set; } = new ReactivePropertySlim<bool>();

        public ReactiveCommand RcMoveToSelect { get; }
        public ReactiveCommand RcAddNewStackToSameLevel { get; }
        public ReactiveCommand RcAddNewStackToChildLevel { get; }
        public ReactiveCommand RcRemoveStack { get; }

        public ReactiveCommand RcDuplicatePDFStackToSameLevel { get; }
        public ReactiveCommand RcDuplicatePDFStackToChildLevel { get; }
        public ReactiveCommand RcExpandSubTree { get; }

        /// <summary>
        /// Held true only while a removal rebuilds the tree, so a bound view can keep its scroll
        /// position.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsScurollStoped { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// Resolved on every access from the current construction manager, so it follows whichever
        /// construction is loaded.
        /// </summary>
        private static StackManager StackManager => App.RpConstructionManager.Value.StackManager;

        #endregion

        /// <summary>
        /// Made by the view's XAML once an estimate is open: builds both trees, selects the
        /// construction's selected classification and attaches the handlers that Dispose detaches.
        /// A menu command that needs an item runs only while the view's flag says an item was hit.
        /// </summary>
        public ClassificationTreePanelViewModel()
        {
            RootTreeItem = new ReactivePropertySlim<ClassificationTreeItemViewModel>();
            RpSelectedTreeItem = new ReactivePropertySlim<ClassificationTreeItemViewModel>();
            RootSubTreeItem = new ReactivePropertySlim<ClassificationTreeItemViewModel>();
            RpSelectedSubTreeItem = new ReactivePropertySlim<ClassificationTreeItemViewModel>();
            RpDummyTreeItem = new ReactivePropertySlim<ClassificationTreeItemViewModel>();
            RpIsSubTreeVisible = new ReactivePropertySlim<bool>(false);
            RpIsSubTreeExpand = new ReactivePropertySlim<bool>(false);

            RcMoveToSelect = new ReactiveCommand().WithSubscribe(MoveToSelectCommand);
            RcAddNewStackToSameLevel = new ReactiveCommand().WithSubscribe(() => AddNewStack(true));
            RcAddNewStackToChildLevel = RpIsItemSelecting.ToReactiveCommand().WithSubscribe(() => AddNewStack(false));
            RcRemoveStack = RpIsItemSelecting.ToReactiveCommand().WithSubscribe(RemoveStackCommand);
            RcDuplicatePDFStackToSameLevel = RpIsItemSelectingPDF.ToReactiveCommand().WithSubscribe(() => DuplicatePDFStack(true));
            RcDuplicatePDFStackToChildLevel = RpIsItemSelectingPDF.ToReactiveCommand().WithSubscribe(() => DuplicatePDFStack(false));
            RcExpandSubTree = new ReactiveCommand().WithSubscribe(() => RpIsSubTreeExpand.Value = !RpIsSubTreeExpand.Value);

            InitializeTreeItem();
            UpdateTreeItem();

            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised += UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised += UndoRedo_RefreshRaised;
            CoreContext.Construction.StackNodes.CollectionChanged += StackNodes_CollectionChanged;
            CoreContext.StackManager.RefreshStackNodeViewModelsEvent += RefreshStackNodeViewModels;
        }

        #region RefreshTree

        /// <summary>
        /// Handler for the stack manager's refresh event; it rebuilds both trees from scratch,
        /// which also clears both selections.
        /// </summary>
        private void RefreshStackNodeViewModels(object sender, EventArgs e)
        {
            InitializeTreeItem();
        }

        #endregion

        #region Initialize TreeItem

        /// <summary>
        /// Builds fresh root view models rather than updating the existing ones, and resets both
        /// selections to null.
        /// </summary>
        private void InitializeTreeItem()
        {
            var stackManager = CoreContext.StackManager;
            var oldRootTreeItem = RootTreeItem.Value;
            var oldRootSubTreeItem = RootSubTreeItem.Value;
            RootTreeItem.Value = new ClassificationTreeItemViewModel(stackManager.Construction.StackNodes.RootNode.Stack as BaseStackEntity, null, false);
            oldRootTreeItem?.Dispose();
            RpSelectedTreeItem.Value = null;

            // Only the first Root-typed node is used; if several exist, the rest are not shown in
            // the sub tree.
            var firstSubRootTreeNode = stackManager.Construction.PDFFloatedStackNodes.FirstOrDefault(_ => _.Stack.StackType.Value == StackType.Root);
            if (firstSubRootTreeNode != null)
            {
                RootSubTreeItem.Value = firstSubRootTreeNode.Stack is BaseStackEntity stackEntity ? new ClassificationTreeItemViewModel(stackEntity, null, true) : null;
            }
            else
            {
                RootSubTreeItem.Value = null;
            }
            oldRootSubTreeItem?.Dispose();
            RpSelectedSubTreeItem.Value = null;

            // When RootSubTreeItem is null the lifted comparison null > 0 yields false, so the
            // tree is hidden rather than throwing.
            RpIsSubTreeVisible.Value = RootSubTreeItem.Value?.ObChildTreeItems.Count > 0;
            RpIsSubTreeExpand.Value = RpIsSubTreeVisible.Value;
        }

        #region Update TreeItem

        /// <summary>
        /// Rebuilds the children of the main root while keeping the selection: it remembers the
        /// selected stack id and clears the selection. After the rebuild it selects the first item
        /// with that id in a depth-first search.
        /// </summary>
        public void UpdateTreeItem()
        {
            // Backup
            var beforeSelectedId = RpSelectedTreeItem.Value?.StackId;

            // Local function to find selected tree
            ClassificationTreeItemViewModel FindSelectedTree(ClassificationTreeItemViewModel treeItem)
            {
                // Searches depth-first in child order and returns the first match, so an item is
                // checked before its own descendants; the root itself is never a candidate.
                foreach (ClassificationTreeItemViewModel naviTreeItem in treeItem.ObChildTreeItems)
                {
                    if (naviTreeItem.StackId == beforeSelectedId)
                    {
                        return naviTreeItem;
                    }

                    var s = FindSelectedTree(naviTreeItem);
                    if (s != null)
                    {
                        return s;
                    }
                }
                return null;
            }

            // With nothing selected in the panel, the construction's selected stack is used
            // instead, but only when it is a Classification; this makes the tree follow a
            // selection made elsewhere, for example after InitializeTreeItem cleared it.
            if (beforeSelectedId == null && CheckConstructionSelectedStackIsClassification())
            {
                beforeSelectedId = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value;
            }

            // The selection is cleared after the rebuild, so it never points at an item from the
            // old child list even when no match is found.
            RootTreeItem.Value.UpdateChildTreeItem();
            RpSelectedTreeItem.Value = null;
            if (beforeSelectedId != null)
            {
                RpSelectedTreeItem.Value = FindSelectedTree(RootTreeItem.Value);
            }
        }

        /// <summary>
        /// Collects the ids of all Classification nodes and tests whether the construction's
        /// selected stack id is among them, comparing the underlying values.
        /// </summary>
        private bool CheckConstructionSelectedStackIsClassification()
        {
            var stackIds = App.RpConstructionManager.Value.Construction.StackNodes.Where(node => node.Stack.StackType.Value == StackType.Classification).Select(node => node.Stack.StackId.Value);
            return stackIds.Contains(App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value.Value);
        }

        #endregion

        #endregion

        #region Duplicate stack on the same level

        /// <summary>
        /// Recursively copies a PDF floated stack and its children into the construction under the given parent.
        /// </summary>
        /// <param name="parentStackId">Parent stack that receives the copies.</param>
        /// <param name="pdfStackId">PDF floated stack to copy.</param>
        /// <returns>Pairs of original and cloned stack ids.</returns>
        internal List<(StackIdElement originalStackId, StackIdElement clonedStackId)> DuplicateStackFromPDFFloatedStack(StackIdElement parentStackId, StackIdElement pdfStackId)
        {
            // Filled by the local function in pre-order, so each pair for a parent comes before
            // the pairs for its children; empty when the PDF id is not found.
            var stackIdsList = new List<(StackIdElement originalStackId, StackIdElement clonedStackId)>();
            var pdfStackNode = CoreContext.Construction.PDFFloatedStackNodes.FirstOrDefault(x => x.Stack.StackId.Value == pdfStackId.Value);
            if (pdfStackNode != null)
            {
                // Detached so that each Add of a copied node does not trigger its own tree
                // refresh; one UpdateTreeItem follows the whole copy.
                CoreContext.Construction.StackNodes.CollectionChanged -= StackNodes_CollectionChanged;
                DuplicateStackNode(parentStackId, pdfStackNode);
                UpdateTreeItem();
                CoreContext.Construction.StackNodes.CollectionChanged += StackNodes_CollectionChanged;
            }

            // Each copy is made by the type-specific Clone, except that an
            // AdjustmentPriceStackEntity is replaced by a new empty instance; any other stack type
            // throws NotSupportedException before anything is added for that node.
            return stackIdsList;

            // Local Function
            void DuplicateStackNode(StackIdElement parentStackId, StackNodeEntity pdfStackNode)
            {
                //Clone the stack node and set the parent node 
                IBaseStack cloneStack = pdfStackNode.Stack switch
                {
                    ClassificationStackEntity x => (IBaseStack)x.Clone(),
                    YardstickStackEntity x => x.Clone(),
                    SpecialYardstickStackEntity x => x.Clone(),
                    MachineOperationStackEntity x => x.Clone(),
                    SpecialMachineOperationStackEntity x => x.Clone(),
                    ConstructionPackageStackEntity x => x.Clone(),
                    SpecialConstructionPackageStackEntity x => x.Clone(),
                    ConstructionPackageDetailStandardUnitPriceStackEntity x => x.Clone(),
                    ConstructionPackageDetailRateStackEntity x => x.Clone(),
                    ConstructionPackageDetailEstimateAreaUnitPriceStackEntity x => x.Clone(),
                    SpecialConstructionPackageDetailEstimateAreaUnitPriceStackEntity x => x.Clone(),
                    BasicUnitPriceStackEntity x => x.Clone(),
                    SpecialBasicUnitPriceStackEntity x => x.Clone(),
                    SundryExpenseStackEntity x => x.Clone(),
                    RateDetailStackEntity x => x.Clone(),
                    MemoStackEntity x => x.Clone(),
                    UnknownStackEntity x => x.Clone(),
                    AdjustmentPriceStackEntity x => new AdjustmentPriceStackEntity(),
                    _ => throw new NotSupportedException()
                };

                //UndoRedo Aggregation of the parent
                UndoRedo.AddUndo(() => { }, () =>
                {
                    // Registered before the clone is added, as the second of an empty and a
                    // non-empty pair of actions, to recalculate, aggregate and re-evaluate errors
                    // on the receiving parent.
                    CoreContext.StackManager.CalculateLowerAndUpper(parentStackId);
                    CoreContext.StackManager.AggregateLower(parentStackId);
                    CoreContext.StackManager.EvaluateUpperErrors(parentStackId);
                });

                // Get the summary conditions
                var classificationNameToSummarySetting = new ClassificationSummaryConditionsEntity(
                    (string)App.SettingsData["SetClassificationToSummarySetting_ForwardSentence"],
                    (string)App.SettingsData["SetClassificationToSummarySetting_BackwardSentence"],
                    (int)App.SettingsData["SetClassificationToSummarySetting_SelectedDigitIndex"],
                    (bool)App.SettingsData["SetClassificationToSummarySetting_CheckBoxIsChecked"],
                    (ReWriteSummaryType)App.SettingsData["SetClassificationToSummarySetting_ReWriteSummaryType"],
                    (string)App.SettingsData["SetLowerClassificationToSummarySetting_ForwardSentence"],
                    (string)App.SettingsData["SetLowerClassificationToSummarySetting_BackwardSentence"],
                    (int)App.SettingsData["SetLowerClassificationToSummarySetting_SelectedDigitIndex"],
                    (bool)App.SettingsData["SetLowerClassificationToSummarySetting_CheckBoxIsChecked"],
                    (ReWriteSummaryType)App.SettingsData["SetLowerClassificationToSummarySetting_ReWriteSummaryType"]
                );

                // Set summary to classification stack
                if (CoreContext.Construction.PDFFloatedStackNodes.RootStackId.Value == pdfStackNode.ParentStackId.Value && cloneStack is ClassificationStackEntity clonedStack && !clonedStack.IsLowerClassification.Value && !CoreContext.StackManager.GetIsParentClassificationLower(parentStackId))
                {
                    // Set the summary
                    ((ClassificationStackEntity)cloneStack).Summary.Value = classificationNameToSummarySetting.ClassificationForwardSentence + CoreContext.StackManager.GetMinClassificationSummaryNumber(classificationNameToSummarySetting.ClassificationPaddingDigit) + classificationNameToSummarySetting.ClassificationBackwardSentence;
                }

                // Stack Addition
                stackIdsList.Add((pdfStackNode.Stack.StackId, cloneStack.StackId));
                // A cloned non-lower classification that sat directly under the PDF root gets a
                // generated summary, unless the receiving parent is a lower classification:
                // forward sentence, then the smallest free summary number padded to the configured
                // digits, then backward sentence. For example, with forward "A-", a number "03"
                // and backward "" the summary is "A-03".
                CoreContext.StackManager.Add(parentStackId, cloneStack, classificationNameToSummarySetting);
                // The child list is copied to an array before recursion, and each child is
                // attached under the clone's id, not the original's, so the copied subtree keeps
                // its shape.
                foreach (var grandChildStackNode in CoreContext.Construction.PDFFloatedStackNodes.GetChildStackNodes(pdfStackNode.Stack.StackId).ToArray())
                {
                    DuplicateStackNode(cloneStack.StackId, grandChildStackNode);
                }

                //UndoRedo Aggregation
                UndoRedo.AddUndo(() =>
                {
                    // Registered only after every descendant has been copied, so the clone's
                    // recalculation step comes after the steps of its whole subtree.
                    CoreContext.StackManager.CalculateLowerAndUpper(cloneStack.StackId);
                    CoreContext.StackManager.AggregateLower(cloneStack.StackId);
                    CoreContext.StackManager.EvaluateUpperErrors(cloneStack.StackId);
                }, () => { });
            }
        }

        /// <summary>
        /// Copies the selected imported item, with its subtree, under the construction root as one
        /// undoable step; nothing happens when no imported item is selected.
        /// </summary>
        public void PDFStackToNewStack()
        {
            var selectedVM = RpSelectedSubTreeItem.Value;
            if (selectedVM != null)
            {
                //手順挿入
                var guid = UndoRedo.StartTransactionMode();

                // 開始時のグループ
                var viewBeforeStackId = StackManager.Construction.RpDisplayStackId.Clone().Value;
                // Both ids are snapshots taken through Clone before the copy, so the undo record
                // keeps the pre-change view even though the live properties may change.
                var selectedBeforeStackId = StackManager.Construction.RpSelectedStackId.Clone().Value;

                //親はルート
                _ = DuplicateStackFromPDFFloatedStack(CoreContext.StackManager.Construction.StackNodes.RootNode.Stack.StackId, selectedVM.StackId).Select(stackIds => stackIds.clonedStackId).ToArray();

                //手順終了の記録
                UndoRedo.ExitTransactionMode(guid, AddUndoStackReasonType.AddPDFFloatedStack, new UndoRedoStackView(StackManager.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, viewBeforeStackId, selectedBeforeStackId, StackManager.Construction.RpDisplayStackId.Value, StackManager.Construction.RpSelectedStackId.Value));
            }
        }

        #endregion

        #region Move Specified Stack

        /// <summary>
        /// Opens the stack view for the selected classification.
        /// </summary>
        private void MoveToSelectCommand()
        {
            var selectedVM = RpSelectedTreeItem.Value;

            if (selectedVM != null)
            {
                // The parent's stack is displayed with the selected item highlighted; when Parent
                // is null the item's own id is used for both.
                DocumentManager.NavigateToStackView(selectedVM.Parent?.StackId ?? selectedVM.StackId, selectedVM.StackId);
            }
        }

        #endregion

        #region AddStack

        /// <summary>
        /// Adds an empty classification either beside the selected item or as its child, by
        /// pointing RpDisplayStackId at the intended parent before EmptyStackCreator.Create runs.
        /// </summary>
        private void AddNewStack(bool isSameLevel)
        {
            // Both the collection handler and the refresh handler are detached so that creation
            // does not rebuild the tree midway; they are attached again at the end.
            CoreContext.Construction.StackNodes.CollectionChanged -= StackNodes_CollectionChanged;
            CoreContext.StackManager.RefreshStackNodeViewModelsEvent -= RefreshStackNodeViewModels;

            // With an empty tree there is nothing to select, so a same-level add goes directly
            // under the construction root.
            if (isSameLevel && RootTreeItem.Value.ObChildTreeItems.Count == 0)
            {
                CoreContext.Construction.RpDisplayStackId.Value = CoreContext.StackManager.Construction.StackNodes.RootNode.Stack.StackId;
                
                // Create a new classification stack
                EmptyStackCreator.Create(CreateStackType.Classification);
            }
            else
            {
                var selectedVM = RpSelectedTreeItem.Value;

                if (selectedVM != null)
                {
                    // Same level uses the selected item's parent as the target; child level uses
                    // the selected item itself.
                    CoreContext.Construction.RpDisplayStackId.Value = isSameLevel ? selectedVM.Parent.StackId : selectedVM.StackId;
                    
                    // Create a new classification stack
                    EmptyStackCreator.Create(CreateStackType.Classification);
                }
            }
            // Initializing clears the selection, so the following UpdateTreeItem selects the
            // construction's selected stack when it is a classification.
            InitializeTreeItem();
            UpdateTreeItem();

            CoreContext.Construction.StackNodes.CollectionChanged += StackNodes_CollectionChanged;
            CoreContext.StackManager.RefreshStackNodeViewModelsEvent += RefreshStackNodeViewModels;
        }

        #endregion

        #region Remove Stack

        /// <summary>
        /// Deletes the selected classification and all its descendants as one undoable step, after
        /// three checks that can each cancel the step with BreakTransactionMode.
        /// </summary>
        private void RemoveStackCommand()
        {
            var selectedVM = RpSelectedTreeItem.Value;

            if (selectedVM != null)
            {
                //削除の連鎖通知を止める
                CoreContext.Construction.StackNodes.CollectionChanged -= StackNodes_CollectionChanged;

                // 手順挿入
                var guid = UndoRedo.StartTransactionMode();
                var viewBeforeStackId = StackManager.Construction.RpDisplayStackId.Clone().Value;
                var selectedBeforeStackId = StackManager.Construction.RpSelectedStackId.Clone().Value;

                var selectedStackId = selectedVM.StackId;
                // The node is captured before removal so that its ParentStackId is still available
                // for the recalculation registered after the delete.
                var stackNode = CoreContext.Construction.StackNodes.First(x => x.Stack.StackId.Value == selectedStackId.Value);

                // First check: the selected stack is itself the displayed stack while the
                // classification view is open.
                if (stackNode.Stack.StackId.Value == CoreContext.Construction.RpDisplayStackId.Value.Value && DocumentManager.GetCurrentDocumentViewName() == ClassificationViewName)
                {
                    _ = System.Windows.MessageBox.Show(App.PrivizoMainWindow, $"「{selectedVM.RpName.Value}」が積上編集画面に表示されている為、削除できません。", "削除できません", MessageBoxButton.OK, MessageBoxImage.Warning);
                    UndoRedo.BreakTransactionMode();
                    CoreContext.Construction.StackNodes.CollectionChanged += StackNodes_CollectionChanged;
                    return;
                }

                // Second check: the selected stack is an ancestor of the displayed stack; unlike
                // the first check, this one applies whatever view is open.
                if (IsNotDeleteClassification(selectedVM))
                {
                    _ = System.Windows.MessageBox.Show(App.PrivizoMainWindow, $"「{selectedVM.RpName.Value}」に含まれてる子要素が積上編集画面に表示されている為、削除できません。", "削除できません", MessageBoxButton.OK, MessageBoxImage.Warning);
                    UndoRedo.BreakTransactionMode();
                    CoreContext.Construction.StackNodes.CollectionChanged += StackNodes_CollectionChanged;
                    return;
                }

                // Third check: asks for confirmation only when the node has children; a leaf is
                // deleted without a prompt.
                if (CoreContext.Construction.StackNodes.GetChildStackNodes(selectedStackId).ToArray().Any())
                {
                    if (MessageBox.Show(App.PrivizoMainWindow, $@"「{selectedVM.RpName.Value}」には子要素が含まれてます" + Environment.NewLine + "子要素ごと削除してもよろしいですか？", "削除確認", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                    {
                        UndoRedo.BreakTransactionMode();
                        CoreContext.Construction.StackNodes.CollectionChanged += StackNodes_CollectionChanged;
                        return;
                    }
                }

                // 削除前の集計削除情報
                UndoRedo.AddUndo(() => { }, () =>
                {
                    // Registered before removal so the step includes recalculation of the deleted
                    // node's own totals.
                    CoreContext.StackManager.CalculateLowerAndUpper(stackNode.Stack.StackId);
                    CoreContext.StackManager.AggregateLower(stackNode.Stack.StackId);
                    CoreContext.StackManager.EvaluateUpperErrors(stackNode.Stack.StackId);
                });

                // 条件リンクをすべて削除する
                var manager = new ConditionLinkManager(StackManager);

                // 子要素も全部削除
                StackManager.Remove(stackNode.Stack.StackId, childStackNode => manager.RemoveLink(childStackNode.Stack), (constructionEntity, baseStackEntity) =>
                {
                    DocumentRegistrationUtility.RemoveSundryExpenseKindSelection(constructionEntity, baseStackEntity);
                });

                // 削除後の集計計算情報
                UndoRedo.AddUndo(() =>
                {
                    // After removal only the parent's upper totals and errors are recalculated,
                    // since the deleted subtree no longer exists.
                    StackManager.CalculateUpper(stackNode.ParentStackId);
                    StackManager.EvaluateUpperErrors(stackNode.ParentStackId);
                }, () => { });

                // 手順終了の記録
                UndoRedo.ExitTransactionMode(guid, AddUndoStackReasonType.Delete, new UndoRedoStackView(StackManager.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, viewBeforeStackId, selectedBeforeStackId, StackManager.Construction.RpDisplayStackId.Value, StackManager.Construction.RpSelectedStackId.Value));

                // Refreshed after the transaction is closed, so the tree reflects the final state
                // recorded for undo.
                UpdateTreeItem();

                CoreContext.Construction.StackNodes.CollectionChanged += StackNodes_CollectionChanged;
            }
        }

        /// <summary>
        /// 削除対象の要素が積上編集画面に表示中の要素を含んでいないか判定する
        /// </summary>
        /// <param name="selectedVm">削除対象の要素</param>
        /// <returns>表示中の要素の親に削除対象が含まれる場合 true</returns>
        private bool IsNotDeleteClassification(ClassificationTreeItemViewModel selectedVm)
        {
            // Finds the displayed stack node by comparing the ids as strings; First throws if no
            // node has that id.
            var stackNode = CoreContext.Construction.StackNodes.First(node => node.Stack.StackId.ToString() == CoreContext.Construction.RpDisplayStackId.Value.ToString());

            // The check walks only the displayed node's ancestors, from the top down; the
            // displayed node itself is covered by the first check in RemoveStackCommand.
            return GetParentsIdElements(stackNode.ParentStackId).Select(parent => parent.Value).Contains(selectedVm.StackId.Value);
        }

        /// <summary>
        /// Returns the chain of ancestor ids ordered from the top down. For example, if the
        /// displayed node's parent is P1 and P1's parent is P2, whose parent id is Guid.Empty, the
        /// result is [P2, P1].
        /// </summary>
        private List<StackIdElement> GetParentsIdElements(StackIdElement parentIdElement)
        {
            var idElements = new List<StackIdElement>();
            // Guid.Empty marks the end of the chain; each other id must exist in StackNodes or
            // First throws.
            if (parentIdElement.Value != Guid.Empty)
            {
                idElements = GetParentsIdElements(CoreContext.Construction.StackNodes.First(x => x.Stack.StackId.Value == parentIdElement.Value).ParentStackId);
                idElements.Add(parentIdElement);
            }
            else
            {
                idElements = new List<StackIdElement>();
            }
            return idElements;
        }

        #endregion

        #region Duplicate Stack

        /// <summary>
        /// Copies the selected imported item into the main tree, beside or under the selected
        /// classification, as one undoable step; both trees need a selection.
        /// </summary>
        private void DuplicatePDFStack(bool isSameLevel)
        {
            var selectedVM = RpSelectedTreeItem.Value;

            if (selectedVM != null)
            {
                var selectedSubVM = RpSelectedSubTreeItem.Value;

                if (selectedSubVM != null)
                {
                    //手順挿入
                    CoreContext.Construction.StackNodes.CollectionChanged -= StackNodes_CollectionChanged;//追加時の連鎖通知一時停止 

                    var guid = UndoRedo.StartTransactionMode();

                    // 開始時のグループ
                    var viewBeforeStackId = StackManager.Construction.RpDisplayStackId.Clone().Value;
                    var selectedBeforeStackId = StackManager.Construction.RpSelectedStackId.Clone().Value;

                    // For a same-level copy the parent is taken with a null-conditional, so a
                    // selected item without a parent passes null as the receiving id.
                    var parentIdElement = isSameLevel ? selectedVM.Parent?.StackId : selectedVM.StackId;

                    //親は選択中の分類
                    _ = DuplicateStackFromPDFFloatedStack(parentIdElement, selectedSubVM.StackId).Select(stackIds => stackIds.clonedStackId).ToArray();

                    //手順終了の記録
                    UndoRedo.ExitTransactionMode(guid, AddUndoStackReasonType.AddPDFFloatedStack, new UndoRedoStackView(StackManager.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, viewBeforeStackId, selectedBeforeStackId, StackManager.Construction.RpDisplayStackId.Value, StackManager.Construction.RpSelectedStackId.Value));

                    UpdateTreeItem();

                    CoreContext.Construction.StackNodes.CollectionChanged += StackNodes_CollectionChanged;
                }
            }
        }

        #endregion

        #region NotifyEvent

        /// <summary>
        /// Paired with UndoRedo_RefreshRaised: the collection handler is detached while undo or
        /// redo rewrites the nodes and attached again after a single refresh.
        /// </summary>
        private void UndoRedo_RemoveReferenceRaised(object sender, EventArgs e)
        {
            CoreContext.Construction.StackNodes.CollectionChanged -= StackNodes_CollectionChanged;
        }

        /// <summary>
        /// Refreshes the tree once after undo or redo, then restores the collection handler that
        /// UndoRedo_RemoveReferenceRaised removed.
        /// </summary>
        private void UndoRedo_RefreshRaised(object sender, AddUndoStackEventArgs e)
        {
            UpdateTreeItem();
            CoreContext.Construction.StackNodes.CollectionChanged += StackNodes_CollectionChanged;
        }

        /// <summary>
        /// Refreshes the tree only when an added or removed node is a Classification; other stack
        /// types leave the tree alone.
        /// </summary>
        public void StackNodes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems.Cast<StackNodeEntity>().Any(x => x.Stack.StackType.Value == StackType.Classification))
                    {
                        UpdateTreeItem();
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems.Cast<StackNodeEntity>().Any(x => x.Stack.StackType.Value == StackType.Classification))
                    {
                        // The scroll flag brackets the rebuild so a bound view can keep its
                        // position while removed items disappear.
                        RpIsScurollStoped.Value = true;
                        UpdateTreeItem();
                        RpIsScurollStoped.Value = false;
                    }
                    break;
                // Reset, Replace and Move notifications throw NotSupportedException, so only Add
                // and Remove are expected from StackNodes.
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Detaches the three handlers before disposing the roots, so no notification can rebuild a
        /// tree that is being disposed.
        /// </summary>
        public void Dispose()
        {
            UndoRedoNotifierSingleton.Instance.RefreshRaised -= UndoRedo_RefreshRaised;
            CoreContext.Construction.StackNodes.CollectionChanged -= StackNodes_CollectionChanged;
            CoreContext.StackManager.RefreshStackNodeViewModelsEvent -= RefreshStackNodeViewModels;

            // Each disposable item
            RootTreeItem.Value?.Dispose();
            // Disposing each root is expected to release its child items too; the selected items
            // are not disposed separately.
            RootSubTreeItem.Value?.Dispose();
        }

        #endregion
    }
}
