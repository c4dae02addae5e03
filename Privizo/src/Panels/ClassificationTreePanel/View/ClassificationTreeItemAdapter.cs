/*
 * Moves items of a classification tree by drag and drop, and also accepts a single floating PDF
 * item, or a drag from the sub tree. OnDragStart raises the app-wide dragging flag and
 * OnDragComplete clears it. InitializeDataObject packs the selected items as StackIdElements under
 * the Actipro format key. On the way back, GetMoveTarget turns any payload into tree item view
 * models. OnDragOver and OnDrop share one order of checks: sub-tree drag first, then tree items
 * validated by IsDropTarget, then one movable PDF item. Each move runs inside one undo
 * transaction, with the panel's collection handler detached, and the view model refreshes the tree
 * afterwards.
 */
using ActiproSoftware.Windows.Controls.Grids;
using ActiproSoftware.Windows.Input;
using GongSolutions.Wpf.DragDrop.Utilities;
using Prism.Regions;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.ClassificationSummary;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Function.ConditionLink.Model.Manager;
using Privizo.Model.DocumentRegistration;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Panels.ClassificationTreePanel.ViewModel;
using Privizo.Types;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace Privizo.Panels.ClassificationTreePanel.View
{
    /// <summary>
    /// Its only state is the scroll animation; every other value comes from the app-wide context
    /// objects on each call, so one adapter instance can serve any number of drags.
    /// </summary>
    public class ClassificationTreeItemAdapter : TreeListBoxItemAdapter
    {
        /// <summary>
        /// Open popups are closed and the dragging flag is set before the base handling starts the
        /// drag; the flag stays true until OnDragComplete.
        /// </summary>
        public override void OnDragStart(InputPointerEventArgs e, TreeListBox sourceControl, DataObject dataObject, DragDropEffects allowedEffects)
        {
            DocumentManager.CloseAllPopups();
            App.RpIsDragging.Value = true;

            base.OnDragStart(e, sourceControl, dataObject, allowedEffects);
        }

        /// <summary>
        /// Holds the last scroll animation so that the next drag-over can see whether it is still
        /// running and leave it alone.
        /// </summary>
        private Storyboard Storyboard { get; set; }

        /// <summary>
        /// Called on every accepted or rejected drag-over, so it must stay cheap. When the helper
        /// returns no offset the list does not scroll, and callers that reject a drop pass None for
        /// the drop area.
        /// </summary>
        private void ScrollByDragging(TreeListBox targetControl, object targetItem, TreeItemDropArea dropArea)
        {
            double? newOffset = TreeListViewExtension.GetNewOffsetByItemDragging(targetControl, targetItem, dropArea);
            if (newOffset.HasValue)
            {
                double dridOffsetTo = newOffset.GetValueOrDefault();
                //すでにスクロール中の場合は、何もしないでスクロール
                if (Storyboard != null && Storyboard.GetCurrentState() == System.Windows.Media.Animation.ClockState.Active)
                    return;
                // A new storyboard replaces the old one only after the old one has stopped being
                // active, so a drag held near an edge scrolls in steps rather than restarting the
                // animation on every event.
                Storyboard = TreeListViewExtension.CreateVerticalScrollingStoryboard(targetControl, dridOffsetTo);
                Storyboard.Begin();
            }
        }

        /// <summary>
        /// Runs for whatever effect the drag ended with, so the flag raised in OnDragStart is
        /// cleared before the base handling.
        /// </summary>
        public override void OnDragComplete(InputPointerEventArgs e, TreeListBox sourceControl, DataObject dataObject, DragDropEffects effect)
        {
            App.RpIsDragging.Value = false;
            base.OnDragComplete(e, sourceControl, dataObject, effect);
        }

        /// <summary>
        /// Turns the dragged items into their StackIdElements and always offers Move only. For
        /// example, three selected view models produce a list of three ids under the Actipro key,
        /// and no text, because text is written only for exactly one item.
        /// </summary>
        public override System.Windows.DragDropEffects InitializeDataObject(TreeListBox sourceControl, IDataObject dataObject, IEnumerable<object> items)
        {
            if (sourceControl == null)
                throw new ArgumentNullException();
            if (dataObject == null)
                throw new ArgumentNullException();
            if (items == null)
                throw new ArgumentNullException();

            // Items that are not tree item view models give null from GetFullPath and are left
            // out, so the list may be shorter than the selection.
            var paths = new List<StackIdElement>();
            foreach (var item in items)
            {
                var path = GetFullPath(item);
                if (path != null)
                    paths.Add(path);
            }
            // The Actipro key is set only when at least one id was found; GetMoveTarget reads this
            // same key back on drag-over and drop.
            if (paths.Any())
                dataObject.SetData("ActiproSoftware.TreeListBox.Items", paths);
            // With a single item, its display name is also offered as plain text for targets that
            // only read text.
            if (items.Count() == 1)
              if (items.First() is ClassificationTreeItemViewModel item)
                dataObject.SetData(System.Windows.DataFormats.Text, item.RpName.Value);
            return DragDropEffects.Move;
        }
        /// <summary>
        /// Decides the effect and the drop area to show, checking in the same order as OnDrop so
        /// that what is shown matches what the drop will do. Every rejection sets the effect to
        /// None and returns None.
        /// </summary>
        public override TreeItemDropArea OnDragOver(DragEventArgs e, TreeListBox targetControl, object targetItem, TreeItemDropArea dropArea)
        {
            // Assumes the nearest UserControl ancestor has the panel view model as its
            // DataContext; the cast throws otherwise.
            var vm = (ClassificationTreePanelViewModel)targetControl.GetVisualAncestor<UserControl>().DataContext;
            if(IsClassificationTreePanelSubDraging(e, vm))
            {
                e.Effects = DragDropEffects.Move;
                 return TreeItemDropArea.On;
            }

            // A missing target or a None area skips straight to the rejection at the end.
            if(targetItem != null && dropArea != TreeItemDropArea.None)
            {
                // GetMoveTarget is lazy and recursive, so it is turned into an array once and then
                // queried several times.
                var sourceItems = GetMoveTarget(targetControl, e.Data).ToArray();
                // Tree items take priority over a floating PDF item. The PDF check below is
                // reached only when no non-floated source exists, or when the first one has no
                // navigator in this control.
                if(sourceItems.Any(x => !x.IsFloatedTreeItem))
                {
                    // A null navigator means the first non-floated source is not an item of this
                    // control, so it cannot be moved here by this branch.
                    if (targetControl.GetItemNavigator(sourceItems.First(x => !x.IsFloatedTreeItem)) != null)
                    {
                        // Move is forced only when the source allows it; otherwise the effect
                        // keeps its incoming value and the check below decides.
                        if ((e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move)
                        {
                            e.Effects = DragDropEffects.Move;
                            e.Handled = true;
                        }

                        if (e.Effects == DragDropEffects.Move)
                        {
                            // When the target has a following sibling, an After drop is reported
                            // as On, so After survives only for the last child of a level.
                            if (dropArea == TreeItemDropArea.After)
                            {
                                var navitor = targetControl.GetItemNavigator(targetItem);
                                if (navitor != null && navitor.GoToNextSibling())
                                    dropArea = TreeItemDropArea.On;
                            }

                            // ドロップ先が移動対象
                            if (!IsDropTarget(targetControl, dropArea, sourceItems, targetItem))
                            {
                                // A drop onto a source itself or into its own subtree is refused,
                                // but scrolling still runs so the user can keep dragging towards a
                                // valid place.
                                ScrollByDragging(targetControl, targetItem, TreeItemDropArea.None);
                                e.Effects = DragDropEffects.None;
                                return TreeItemDropArea.None;
                            }

                            ScrollByDragging(targetControl, targetItem, dropArea);
                            return dropArea;
                        }

                        e.Effects = DragDropEffects.None;
                        return TreeItemDropArea.None;
                    }
                }

                // The floating PDF case needs exactly one movable PDF item among the sources: zero
                // or two are rejected. Unlike tree items, it skips IsDropTarget because it is not
                // part of the tree.
                if (sourceItems.Count(x => x.IsEnableMovePDFItem) == 1)
                {
                    if ((e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move)
                    {
                        e.Effects = DragDropEffects.Move;
                        e.Handled = true;
                    }

                    if (e.Effects == DragDropEffects.Move)
                    {
                        if (dropArea == TreeItemDropArea.After)
                        {
                            var navitor = targetControl.GetItemNavigator(targetItem);
                            if (navitor != null && navitor.GoToNextSibling())
                                dropArea = TreeItemDropArea.On;
                        }

                        ScrollByDragging(targetControl, targetItem, dropArea);
                        return dropArea;
                    }
                }
            }
            e.Effects = DragDropEffects.None;
            return TreeItemDropArea.None;
        }

        /// <summary>
        /// Performs the move that OnDragOver allowed, choosing among the same three cases. The
        /// incoming effect is saved and then reset to None, so every path that returns early
        /// reports no effect, and only the saved value decides whether Move is reported.
        /// </summary>
        public override void OnDrop(DragEventArgs e, TreeListBox targetControl, object targetItem, TreeItemDropArea dropArea)
        {
            var initAllowedEffects = e.Effects;
            e.Effects = DragDropEffects.None;

            var vm = (ClassificationTreePanelViewModel)targetControl.GetVisualAncestor<UserControl>().DataContext;
            //右ツリービューからのドラッグ時
            if (IsClassificationTreePanelSubDraging(e, vm))
            {
                vm.PDFStackToNewStack();
                return;
            }

            if (targetItem is ClassificationTreeItemViewModel target && dropArea != TreeItemDropArea.None)
            {
                var sources = GetMoveTarget(targetControl, e.Data).ToArray();

                // IsDropTarget is checked again because the drop can land on an area that
                // drag-over never validated. When it fails, the else-if below may still accept a
                // single PDF item.
                if (sources.Any(x => !x.IsFloatedTreeItem) && IsDropTarget(targetControl, dropArea, sources, targetItem))
                {
                    if ((initAllowedEffects & DragDropEffects.Move) == DragDropEffects.Move)
                    {
                        e.Effects = DragDropEffects.Move;
                        e.Handled = true;
                    }
                    // Holds the StackNodeEntity of each dragged item, looked up by its StackId.
                    // Every one must be found, because its ParentStackId is read next without a
                    // null check.
                    var parentStackIds = sources.Select(x => CoreContext.Construction.StackNodes.GetStackNode(x.StackId)).ToArray();
                    // All sources must share one parent. For example, two items under A and one
                    // under B form two groups, so an exception is thrown before anything is
                    // changed.
                    if (parentStackIds.GroupBy(x => x.ParentStackId.Value).Select(x => x.Key).Count() > 1)
                        throw new Exception("itemsが同階層ではありません");
                    var movedParentId = parentStackIds.First().ParentStackId;

                    // Converts the target and the drop area into an insertion point: a destination
                    // id, which may be null, and the parent that will receive the items.
                    var dropPlace = GetDropPlace(target.StackId, dropArea);
                    var destId = dropPlace.DestId;
                    var destParentId = dropPlace.DestParentId;

                    // While this handler is detached, the many collection changes made by the move
                    // do not reach the panel one by one; the tree is rebuilt once by
                    // UpdateTreeItem before the handler is attached again.
                    CoreContext.Construction.StackNodes.CollectionChanged -= vm.StackNodes_CollectionChanged;

                    // Every change until ExitTransactionMode with this id forms a single undo
                    // step.
                    var parentId = UndoRedo.StartTransactionMode();
                    // The display and selected ids are captured before the move so that the undo
                    // step can restore the earlier view.
                    var oldItemId = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
                    var oldSelectedId = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;


                    var clsCndLkMgr = new ConditionLinkManager(CoreContext.StackManager);

                    // The same parent means a reorder within one level, so only the order changes.
                    // A different parent means moving across levels, which also rewrites summaries
                    // using the settings below.
                    if (destParentId.Value == movedParentId.Value)
                    {
                        // 置換日のダミーItemを仮登録
                        new SpecialNodeReplacer(movedParentId);

                        // 処理して、変更が生じたidを受け取る
                        var afterMovedIds = CoreContext.StackManager.CommonProcessSameDepthMove(parentStackIds.Select(x => x.Stack.StackId).ToArray(), destId);

                        // ConditionLink更新
                        clsCndLkMgr.MoveConditionLinkStack(parentStackIds, afterMovedIds);
                    }
                    else
                    {
                        // Reads two groups of summary settings from App.SettingsData, one for the
                        // classification and one for the lower classification. Each cast throws if
                        // its key holds another type.
                        var conditions = new ClassificationSummaryConditionsEntity((string)App.SettingsData["SetClassificationToSummarySetting_ForwardSentence"],
                                                                                (string)App.SettingsData["SetClassificationToSummarySetting_BackwardSentence"],
                                                                                (int)App.SettingsData["SetClassificationToSummarySetting_SelectedDigitIndex"],
                                                                                (bool)App.SettingsData["SetClassificationToSummarySetting_CheckBoxIsChecked"],
                                                                                (ReWriteSummaryType)App.SettingsData["SetClassificationToSummarySetting_ReWriteSummaryType"],
                                                                                (string)App.SettingsData["SetLowerClassificationToSummarySetting_ForwardSentence"],
                                                                                (string)App.SettingsData["SetLowerClassificationToSummarySetting_BackwardSentence"],
                                                                                (int)App.SettingsData["SetLowerClassificationToSummarySetting_SelectedDigitIndex"],
                                                                                (bool)App.SettingsData["SetLowerClassificationToSummarySetting_CheckBoxIsChecked"],
                                                                                (ReWriteSummaryType)App.SettingsData["SetLowerClassificationToSummarySetting_ReWriteSummaryType"]);

                        // 置換日のダミーItemを仮登録
                        new SpecialNodeReplacer(movedParentId);
                        // Both the old and the new parent are affected by a move across levels, so
                        // both get a replacer.
                        new SpecialNodeReplacer(destParentId);

                        // 処理して、変更が生じた子Itemを受け取る
                        var movedChildTreeItemVMs = CoreContext.StackManager.CommonProcessMove(parentStackIds, destParentId, () => CoreContext.StackManager.MoveWithInheriting(parentStackIds.Select(x => x.Stack.StackId).ToArray(), destId, destParentId, conditions), true);
                        var afterMovedIds = movedChildTreeItemVMs.Select(x => x.Stack.StackId);
                        clsCndLkMgr.MoveConditionLinkStack(parentStackIds, movedChildTreeItemVMs);

                    }

                    // Only in the classification view: if the stack on display was among the moved
                    // items, navigation is repeated to it so that the view follows the new
                    // position.
                    if (CoreContext.Construction.DocumentViewType.StackViewType.Value == StackViewType.ClassificationType)
                    {
                        var node = parentStackIds.FirstOrDefault(x => x.Stack.StackId.Value == CoreContext.Construction.RpDisplayStackId.Value.Value);
                        if (node != null)
                            DocumentManager.NavigateToStackView(node.Stack.StackId);
                    }

                    // The after-state is read only now, following the move and any navigation, so
                    // that redo restores the view as it ended.
                    UndoRedo.ExitTransactionMode(parentId, AddUndoStackReasonType.Move, new UndoRedoStackView(
                                                                                                          CoreContext.Construction.DocumentViewType.DocumentViewType.Value,
                                                                                                          DocumentViewType.Stack,
                                                                                                          oldItemId,
                                                                                                          oldSelectedId,
                                                                                                          CoreContext.Construction.RpDisplayStackId.Value,
                                                                                                          CoreContext.Construction.RpSelectedStackId.Value));
                    // The tree is refreshed before the handler is attached again, so the refresh
                    // itself does not go through StackNodes_CollectionChanged.
                    vm.UpdateTreeItem();
                    CoreContext.Construction.StackNodes.CollectionChanged += vm.StackNodes_CollectionChanged;
                }
                else if (sources.Count(x => x.IsEnableMovePDFItem) == 1)
                {
                    // The PDF item is first duplicated into the tree and the duplicate is then
                    // moved, like a tree item, so both steps belong to one undo transaction.
                    if ((initAllowedEffects & DragDropEffects.Move) == DragDropEffects.Move)
                    {
                        e.Effects = DragDropEffects.Move;
                        e.Handled = true;
                    }
                    var parentId = UndoRedo.StartTransactionMode();

                    var oldItemId = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
                    var oldSelectedId = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;

                    // The duplication goes through the view model of the control itself, not the
                    // UserControl's, and happens before the handler is detached, so its collection
                    // changes still reach the panel. Only the originalStackId of each result is
                    // kept, and the first of these is the node that gets moved.
                    var sourceIds = ((ClassificationTreePanelViewModel)targetControl.DataContext).DuplicateStackFromPDFFloatedStack(target.StackId,
                                                                                                    sources.First().StackId)
                                                                                                        .Select(stackIds => stackIds.originalStackId)
                                                                                                        .ToArray();


                    CoreContext.Construction.StackNodes.CollectionChanged -= vm.StackNodes_CollectionChanged;

                    // Wrapping the single node in an array lets the same move and condition-link
                    // calls serve as they do for tree items.
                    var parentStackIds = new StackNodeEntity[] { CoreContext.Construction.StackNodes.GetStackNode(sourceIds.First()) };
                    var movedParentId = parentStackIds.First().ParentStackId;
                    var dropPlace = GetDropPlace(target.StackId, dropArea);
                    var destId = dropPlace.DestId;
                    var destParentId = dropPlace.DestParentId;

                    var clsCndLkMgr = new ConditionLinkManager(CoreContext.StackManager);
                    // Same decision as for tree items: a matching parent reorders within the
                    // level, otherwise the node moves across levels with summary inheritance.
                    if (destParentId.Value == movedParentId.Value)
                    {
                        new SpecialNodeReplacer(movedParentId);

                        // 処理して、変更が生じたidを受け取る
                        var afterMovedIds = CoreContext.StackManager.CommonProcessSameDepthMove(parentStackIds.Select(x => x.Stack.StackId).ToArray(), destId);


                        // ConditionLink更新
                        clsCndLkMgr.MoveConditionLinkStack(parentStackIds, afterMovedIds);
                    }
                    else
                    {
                        var conditions = new ClassificationSummaryConditionsEntity((string)App.SettingsData["SetClassificationToSummarySetting_ForwardSentence"],
                                                                               (string)App.SettingsData["SetClassificationToSummarySetting_BackwardSentence"],
                                                                               (int)App.SettingsData["SetClassificationToSummarySetting_SelectedDigitIndex"],
                                                                               (bool)App.SettingsData["SetClassificationToSummarySetting_CheckBoxIsChecked"],
                                                                               (ReWriteSummaryType)App.SettingsData["SetClassificationToSummarySetting_ReWriteSummaryType"],
                                                                               (string)App.SettingsData["SetLowerClassificationToSummarySetting_ForwardSentence"],
                                                                               (string)App.SettingsData["SetLowerClassificationToSummarySetting_BackwardSentence"],
                                                                               (int)App.SettingsData["SetLowerClassificationToSummarySetting_SelectedDigitIndex"],
                                                                               (bool)App.SettingsData["SetLowerClassificationToSummarySetting_CheckBoxIsChecked"],
                                                                               (ReWriteSummaryType)App.SettingsData["SetLowerClassificationToSummarySetting_ReWriteSummaryType"]);

                        new SpecialNodeReplacer(movedParentId);
                        new SpecialNodeReplacer(destParentId);

                        // 処理して、変更が生じた子Itemを受け取る
                        var movedChildTreeItemVMs = CoreContext.StackManager.CommonProcessMove(parentStackIds, destParentId, () => CoreContext.StackManager.MoveWithInheriting(parentStackIds.Select(x => x.Stack.StackId).ToArray(), destId, destParentId, conditions), true);

                        var afterMovedIds = movedChildTreeItemVMs.Select(x => x.Stack.StackId);

                        clsCndLkMgr.MoveConditionLinkStack(parentStackIds, movedChildTreeItemVMs);

                        // Only the cross-level path refreshes the target's children here; both
                        // paths then refresh the whole tree below.
                        target.UpdateChildTreeItem();
                    }



                    // Recorded with the AddPDFFloatedStack reason instead of Move, with the same
                    // before and after view state.
                    UndoRedo.ExitTransactionMode(parentId, AddUndoStackReasonType.AddPDFFloatedStack, new UndoRedoStackView(
                                                                                                          CoreContext.Construction.DocumentViewType.DocumentViewType.Value,
                                                                                                          DocumentViewType.Stack,
                                                                                                          oldItemId,
                                                                                                          oldSelectedId,
                                                                                                          CoreContext.Construction.RpDisplayStackId.Value,
                                                                                                          CoreContext.Construction.RpSelectedStackId.Value));
                    vm.UpdateTreeItem();
                    CoreContext.Construction.StackNodes.CollectionChanged += vm.StackNodes_CollectionChanged;
                }
            }
        }

        #region Static Methods

        /// <summary>
        /// True only when the payload under the Actipro key is a list of tree item view models, not
        /// the StackIdElement list that InitializeDataObject writes, while the main root has no
        /// children and the sub root has some. Not static, although it sits in the static region.
        /// </summary>
        private bool IsClassificationTreePanelSubDraging(DragEventArgs e, ClassificationTreePanelViewModel classificationTreePanelVM)
        {
            if (((DataObject)e.Data).GetData("ActiproSoftware.TreeListBox.Items") is List<ClassificationTreeItemViewModel> &&
                classificationTreePanelVM.RootTreeItem.Value.ObChildTreeItems.Count == 0 &&
                classificationTreePanelVM.RootSubTreeItem.Value.ObChildTreeItems.Count != 0)
                return true;

            return false;
        }

        /// <summary>
        /// Returns the item's StackId, or null for anything that is not a tree item view model.
        /// </summary>
        private static StackIdElement GetFullPath(object item)
        {
            if (!(item is ClassificationTreeItemViewModel treeItem))
                return null;
            return treeItem.StackId;
        }

        /// <summary>
        /// Flattens any payload into tree items of this control, recursing through collections and
        /// data objects. Strings are excluded from the collection branch because a string is itself
        /// enumerable and would otherwise be walked one character at a time.
        /// </summary>
        private static IEnumerable<ClassificationTreeItemViewModel> GetMoveTarget(TreeListBox targetControl, object dropData)
        {
            if (!(dropData is string))
            {
                if (dropData is IEnumerable e)
                {
                    foreach (var item in e)
                        foreach (var t in GetMoveTarget(targetControl, item))
                            yield return t;
                    yield break;
                }
            }

            if (dropData is StackNodeViewModel stackNodeViewModel)
            {
                var item = GetItemByFullPath(targetControl, stackNodeViewModel.StackId);
                if (item != null)
                    yield return item;
            }
            else if (dropData is StackIdElement idElement)
            {
                var item = GetItemByFullPath(targetControl, idElement);
                if (item != null)
                    yield return item;
            }
            else if (dropData is string text)
            {
                // Each non-empty line is one id. For example, "1\r\n2" splits into "1", "", "2",
                // and the empty entry is dropped, so ids 1 and 2 are looked up.
                foreach (var line in text.Split('\r', '\n').Where(x => !string.IsNullOrEmpty(x)))
                {
                    var item = GetItemByFullPath(targetControl, line);
                    if (item != null)
                        yield return item;
                }
            }
            else if (dropData is ClassificationTreeItemViewModel floatTreeItem && floatTreeItem.IsEnableMovePDFItem)
            {
                // A floating PDF item is returned as it is, without a lookup, because it is not
                // among the control's items.
                yield return floatTreeItem;
            }
            else if (dropData is IDataObject dataObject)
            {
                // The Actipro key is read first; the GongSolutions key is tried only when the
                // Actipro key is absent.
                if (dataObject.GetDataPresent("ActiproSoftware.TreeListBox.Items"))
                {
                    foreach (var t in GetMoveTarget(targetControl, dataObject.GetData("ActiproSoftware.TreeListBox.Items")))
                        yield return t;
                }
                else if (dataObject.GetDataPresent("GongSolutions.Wpf.DragDrop"))
                {
                    foreach (var t in GetMoveTarget(targetControl, dataObject.GetData("GongSolutions.Wpf.DragDrop")))
                        yield return t;
                }
            }
        }

        /// <summary>
        /// Finds the item in targetControl.Items whose StackId value equals the given id, or whose
        /// value as text equals the given string. Returns null when none matches, and
        /// SingleOrDefault throws if two items share the same value.
        /// </summary>
        private static ClassificationTreeItemViewModel GetItemByFullPath(TreeListBox targetControl, object fullPath)
        {
            if (fullPath is StackIdElement id)
            {
                return targetControl.Items
                                          .OfType<ClassificationTreeItemViewModel>()
                                          .SingleOrDefault(
                                              x => (x.StackId.Value == id.Value)
                                              );
            }
            else if (fullPath is string path && !string.IsNullOrEmpty(path))
            {
                return targetControl.Items
                                          .OfType<ClassificationTreeItemViewModel>()
                                          .SingleOrDefault(
                                              x => (x.StackId.Value.ToString() == path)
                                              );
            }
            return null;
        }
        /// <summary>
        /// Rejects a drop onto any non-floated source, onto a source with no navigator, or into a
        /// source's own subtree. For example, source A with target A/B has A as common ancestor,
        /// which is the source, so the drop is refused. With no non-floated sources the loop never
        /// runs and the result is true.
        /// </summary>
        private static bool IsDropTarget(TreeListBox targetControl, TreeItemDropArea dropArea, IEnumerable<ClassificationTreeItemViewModel> sourceItems, object targetItem)
        {
            if (!(targetItem is ClassificationTreeItemViewModel))
                return false;

            foreach (var source in sourceItems.Where(x => !x.IsFloatedTreeItem))
            {
                if (source == targetItem)
                    return false;

                ITreeItemNavigator sourceNavigator = targetControl.GetItemNavigator(source);
                if (sourceNavigator != null)
                {
                    // Moving to the common ancestor of the target shifts the navigator, so if it
                    // still stands on the source, the source is an ancestor of the target.
                    if (!sourceNavigator.GoToCommonAncestor(targetItem) ||
                        sourceNavigator.CurrentItem != source)
                        continue;

                    return false;
                }
                else
                {
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Before gives (target, target's parent), so the items go in ahead of the target. On gives
        /// a null destination with the target as the new parent. After is resolved through the
        /// sibling list. None and any other area throw, as does a missing parent.
        /// </summary>
        private static (StackIdElement DestId, StackIdElement DestParentId) GetDropPlace(StackIdElement targetId, TreeItemDropArea dropArea)
        {
            switch (dropArea)
            {
                case TreeItemDropArea.Before: return (targetId, CoreContext.Construction.StackNodes.GetParentStackId(targetId) ?? throw new Exception());
                case TreeItemDropArea.After:
                    return GetNextStackIdElement(targetId);
                case TreeItemDropArea.On: return (null, targetId);
                default: throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Finds the target's position among its parent's children by comparing the ids as text,
        /// and returns the next sibling as the insertion point. For example, children [1, 2, 3]
        /// with target 2 give index 1, so (3, parent) is returned, while target 3 is last and gives
        /// (null, parent).
        /// </summary>
        private static (StackIdElement DestId, StackIdElement DestParentId) GetNextStackIdElement(StackIdElement targetId)
        {
            var parentStackId = CoreContext.Construction.StackNodes.GetParentStackId(targetId) ?? throw new Exception();
            var childIds = CoreContext.Construction.StackNodes.GetChildStacks(parentStackId).Select(x => x.StackId).ToList();
            var index = childIds.Select(x => x.Value.ToString()).ToList().IndexOf(targetId.ToString());
            //もし登録対象が基準の下に兄弟がなかったら基準の親を登録し返す。
            if (childIds.Count() - 1 == index)
            {
                //null to親id
                return (null, parentStackId);
            }
            else
            {
                //兄弟が存在したら兄弟の一つ下のStackIdで返す。
                return (childIds.ElementAt(index + 1), parentStackId);
            }
        } 
        #endregion
    }
}
