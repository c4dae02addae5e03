/*
 * Moves stack nodes within the hierarchical tree by drag and drop, through both the Actipro
 * TreeListBox adapter overrides and the GongSolutions drag source. StartDrag and OnDragStart raise
 * the shared App drag flag and close popups. OnDragOver resolves the dragged data to tree items
 * with GetMoveTarget, checks the position with IsDropTarget and scrolls the list. OnDrop repeats
 * that check, works out the destination with GetDropPlace, moves the nodes through the stack
 * manager, remaps condition links and records the whole move as one undo step. The completion
 * callbacks clear the drag flag again.
 */
using ActiproSoftware.Windows.Controls.Grids;
using ActiproSoftware.Windows.Input;
using GongSolutions.Wpf.DragDrop;
using GongSolutions.Wpf.DragDrop.Utilities;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using System.Collections;
using Privizo.Function.ConditionLink.Model.Manager;
using Reactive.Bindings;
using System.Windows;
using Privizo.Core.UndoRedo;
using Privizo.Core.Entities.ClassificationSummary;
using System.Windows.Input;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Core.Entities.Stack;
using System.ComponentModel;
using Privizo.Model.DocumentRegistration;
using Privizo.Types;
using System.Windows.Media.Animation;

namespace Privizo.Pages.Stack.HierarchicalType.View
{
    /// <summary>
    /// 階層構造のアイテムアダプタ
    /// </summary>
    public class HierarchicalTypeItemAdapter : TreeListBoxItemAdapter, IDropTarget,IDragSource
    {
        /// <summary>
        /// Exposes the application-wide drag flag, so every adapter instance and anything bound to
        /// App.RpIsDragging see the same state. It is set true when either drag path starts and
        /// false when it completes or finishes.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsDragging
        {
            get
            {
                return App.RpIsDragging;
            }
        }

        #region dragdrop

        /// <summary>
        /// Holds the most recent auto-scroll animation, so a new scroll is not started while it is
        /// still running.
        /// </summary>
        private Storyboard Storyboard { get; set; }

        /// <summary>
        /// Asks the tree helper for a new vertical offset for the hovered item and drop area and,
        /// when one is returned, animates the list to it. While the previous storyboard is still
        /// active the request is dropped, so repeated DragOver events do not stack animations.
        /// </summary>
        private void ScrollByDragging(TreeListBox targetControl, object targetItem, TreeItemDropArea dropArea)
        {
            var offset = TreeListViewExtension.GetNewOffsetByItemDragging(targetControl, targetItem, dropArea);
            if (offset.HasValue)
            {
                var newOffset = offset.GetValueOrDefault();
                if ((Storyboard != null) && (Storyboard.GetCurrentState() == ClockState.Active)) { return; }
                Storyboard = TreeListViewExtension.CreateVerticalScrollingStoryboard(targetControl, newOffset);
                Storyboard.Begin();
            }
        }

        /// <summary>
        /// ドラッグ中ソース要素を取得する。
        /// </summary>
        private static StackIdElement GetFullPath(object item)
        {
            // Yields the node's stack id, or null for any item that is not a StackNodeViewModel.
            if (!(item is StackNodeViewModel node))
                return null;

            return node.StackId;
        }

        /// <summary>
        /// Lazily and recursively flattens whatever the drag carries into the matching items of
        /// targetControl. Non-string enumerables are walked element by element, and view models and
        /// stack ids are looked up by id. Text is split into lines that are each matched as an id,
        /// and data objects are unwrapped through the Actipro format first, then the Gong format.
        /// Anything without a match is skipped, so the result can be empty.
        /// </summary>
        private static IEnumerable<object> GetMoveTarget(TreeListBox targetControl, object dropData)
        {
            // The string test comes first because a string is itself an IEnumerable of characters
            // and would otherwise be walked char by char.
            if (!(dropData is string) && (dropData is IEnumerable items))
            {
                foreach (var item in items)
                {
                    foreach (var subitem in GetMoveTarget(targetControl, item))
                    {
                        yield return subitem;
                    }
                }
                yield break;
            }

            if (dropData is StackNodeViewModel viewModel)
            {
                if (GetItemByFullPath(targetControl, viewModel.StackId) is object data) yield return data;
                yield break;
            }

            if (dropData is StackIdElement stackIdElement)
            {
                if (GetItemByFullPath(targetControl, stackIdElement) is object data) yield return data;
                yield break;
            }

            if (dropData is string text)
            {
                // Splitting on both CR and LF leaves an empty entry between them; for example
                // "12\r\n34" gives "12", "", "34". The filter drops the empty one, so only 12 and
                // 34 are looked up.
                foreach (var row in text.Split(new[] { '\r', '\n' }).Where(x => !string.IsNullOrEmpty(x)))
                {
                    if (GetItemByFullPath(targetControl, row) is object data) yield return data;
                }
                yield break;
            }

            if (dropData is IDataObject sourceObject)
            {
                // The Actipro key is checked first. StartDrag stores a single dragged node's
                // StackId under this key, and that id then resolves through the StackIdElement
                // case.
                if (sourceObject.GetDataPresent("ActiproSoftware.TreeListBox.Items"))
                {
                    foreach (var item in GetMoveTarget(targetControl, sourceObject.GetData("ActiproSoftware.TreeListBox.Items")))
                    {
                        yield return item;
                    }
                    yield break;
                }
                else if (sourceObject.GetDataPresent("GongSolutions.Wpf.DragDrop"))
                {
                    foreach (var item in GetMoveTarget(targetControl, sourceObject.GetData("GongSolutions.Wpf.DragDrop")))
                    {
                        yield return item;
                    }
                    yield break;
                }
            }
        }

        /// <summary>
        /// Finds the listed node whose StackId value equals the given id, or whose value as a
        /// string equals the given text. It returns null for other inputs or when nothing matches.
        /// SingleOrDefault throws if two listed nodes share the same id value.
        /// </summary>
        private static object GetItemByFullPath(TreeListBox targetControl, object fullPath)
        {
            if (fullPath is StackIdElement id)
            {
                return targetControl.Items.OfType<StackNodeViewModel>().SingleOrDefault(x => x.StackId.Value == id.Value);
            }

            if ((fullPath is string path) && !string.IsNullOrEmpty(path))
            {
                return targetControl.Items.OfType<StackNodeViewModel>().SingleOrDefault(x => x.StackId.Value.ToString() == path);
            }

            return null;
        }

        /// <summary>
        /// Accepts a drop only when the target is a stack node and an On drop is accepted by the
        /// target itself. Every dragged item must also be a different node, must not be of
        /// AdjustmentPrice stack type, must be known to the tree, must not be an ancestor of the
        /// target and must pass IsDroppableRelevance. A single failing item rejects the whole drop.
        /// </summary>
        private static bool IsDropTarget(TreeListBox targetControl, TreeItemDropArea dropArea, IEnumerable<object> sourceItems, object targetItem)
        {
            if (!(targetItem is StackNodeViewModel target)) return false;

            //オンの場合にはドロップターゲットで受け入れ可能な項目かを確かめる
            if (dropArea == TreeItemDropArea.On &&
                target.IsDropTarget(sourceItems.OfType<StackNodeViewModel>()) == false)
            {
                return false;
            }

            foreach (var item in sourceItems)
            {
                //ドラッグ元とドロップ先の対象アイテムが同じ場合にはドロップできない
                if (item == targetItem)
                {
                    return false;
                }
                if ((item is StackNodeViewModel node3) && (node3.Stack.StackType.Value == StackType.AdjustmentPrice))
                {
                    return false;
                }

                //下記はドロップ可能かを確認する処理
                ITreeItemNavigator navigator = targetControl.GetItemNavigator(item);
                // A dragged item with no navigator is not part of this tree. Below, if the common
                // ancestor of the dragged item and the target is the dragged item itself, the
                // target lies inside it, and the drop would put a node under its own descendant.
                if (navigator == null) return false;
                //子要素にドロップしようとした場合にはドロップできない
                if (navigator.GoToCommonAncestor(targetItem) && (navigator.CurrentItem == item))
                {
                    return false;
                }

                //ドロップ関連性を確認
                if (!IsDroppableRelevance(dropArea, target, item as StackNodeViewModel)) return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps AdjustmentPriceStackEntity sources under their current parent. For example, such
        /// an entity under P may go On P or Before or After another child of P, but not On some
        /// other node Q. Other entities pass, a source that is not a node fails, and a missing
        /// parent throws.
        /// </summary>
        private static bool IsDroppableRelevance(TreeItemDropArea dropArea, StackNodeViewModel target, StackNodeViewModel source)
        {
            if (source == null) return false;

            if (source.Stack is AdjustmentPriceStackEntity s)
            {
                var parentStack = CoreContext.Construction.StackNodes.GetParentStack(s.StackId) ?? throw new Exception();

                if (dropArea == TreeItemDropArea.On)
                {
                    if (parentStack.StackId.Value != target.Stack.StackId.Value)
                    {
                        return false;
                    }
                }
                else if (dropArea == TreeItemDropArea.After || dropArea == TreeItemDropArea.Before)
                {
                    var targetStack = CoreContext.Construction.StackNodes.GetParentStack(target.StackId) ?? throw new Exception();
                    if (parentStack.StackId.Value != targetStack.StackId.Value)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Turns a drop position into (destId, destParentId): destParentId is the new parent and
        /// destId is the sibling the moved nodes will precede, or null when none follows. With
        /// children A, B, C under P: On B gives (null, B), Before B gives (B, P), After B gives (C,
        /// P) and After C gives (null, P).
        /// </summary>
        private static (StackIdElement destId, StackIdElement destParentId) GetDropPlace(StackIdElement targetId, TreeItemDropArea dropArea)
        {
            switch (dropArea)
            {
                case TreeItemDropArea.On:
                    return (null, targetId); 
                case TreeItemDropArea.After:
                    var parentDestId1 = CoreContext.Construction.StackNodes.GetParentStackId(targetId) ?? throw new Exception();
                    var stacks = CoreContext.Construction.StackNodes.GetChildStacks(parentDestId1).Select(x => x.StackId).ToList();
                    var index = stacks.IndexOf(targetId);
                    if (stacks.Count() - 1 == index)
                    {
                        return (null, parentDestId1);
                    }
                    else
                    {
                        return (stacks.ElementAt(index + 1), parentDestId1);
                    }
                case TreeItemDropArea.Before:
                    var parentDestId2 = CoreContext.Construction.StackNodes.GetParentStackId(targetId) ?? throw new Exception();
                    return (targetId, parentDestId2);
                // OnDrop filters out None before calling this; any other unexpected area throws.
                default: throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Closes document popups and raises the shared drag flag before handing the drag to the
        /// base adapter.
        /// </summary>
        public override void OnDragStart(InputPointerEventArgs e, TreeListBox sourceControl, System.Windows.DataObject dataObject, System.Windows.DragDropEffects allowedEffects)
        {
            DocumentManager.CloseAllPopups();

            RpIsDragging.Value = true;
            base.OnDragStart(e, sourceControl, dataObject, allowedEffects);
        }

        /// <summary>
        /// Clears the shared drag flag whatever the outcome, then lets the base adapter finish.
        /// </summary>
        public override void OnDragComplete(InputPointerEventArgs e, TreeListBox sourceControl, System.Windows.DataObject dataObject, System.Windows.DragDropEffects effect)
        {
            RpIsDragging.Value = false;
            base.OnDragComplete(e, sourceControl, dataObject, effect);
        }

        /// <summary>
        /// Returns the drop area to show, or None with no effect. A position is considered only
        /// when the drag resolves to at least one item of this tree and Move is allowed. The area
        /// is then checked with IsDropTarget, and the list scrolls toward the hovered item either
        /// way.
        /// </summary>
        public override TreeItemDropArea OnDragOver(System.Windows.DragEventArgs e, TreeListBox targetControl, object targetItem, TreeItemDropArea dropArea)
        {
            if ((targetItem != null) && (dropArea != TreeItemDropArea.None))
            {
                var moveTargets = GetMoveTarget(targetControl, e.Data).ToArray();
                if (moveTargets.Any() && (targetControl.GetItemNavigator(moveTargets.First()) != null))
                {
                    if ((e.AllowedEffects & System.Windows.DragDropEffects.Move) == System.Windows.DragDropEffects.Move)
                    {
                        e.Effects = System.Windows.DragDropEffects.Move;
                        e.Handled = true;
                    }

                    if (e.Effects == System.Windows.DragDropEffects.Move)
                    {
                        //AfterはNextにするけどOnにする
                        if (dropArea == TreeItemDropArea.After)
                        {
                            // Example: hovering After B when C follows B turns the area into On B,
                            // so only the last child of a sibling list keeps an After drop.
                            ITreeItemNavigator navigator = targetControl.GetItemNavigator(targetItem);
                            if ((navigator != null) && navigator.GoToNextSibling())
                            {
                                dropArea = TreeItemDropArea.On;
                            }
                        }

                        // An invalid position still scrolls, but with a None area, and then falls
                        // through to reporting no drop.
                        if (!IsDropTarget(targetControl, dropArea, moveTargets, targetItem))
                        {
                            ScrollByDragging(targetControl, targetItem, TreeItemDropArea.None);
                        }
                        else
                        {
                            ScrollByDragging(targetControl, targetItem, dropArea);
                            return dropArea;
                        }
                    }
                }
            }

            e.Effects = System.Windows.DragDropEffects.None;
            return TreeItemDropArea.None;
        }

        /// <summary>
        /// Rechecks the drop with the same rules as OnDragOver, then performs the move inside one
        /// undo transaction so undo reverts it as a single step.
        /// </summary>
        public override void OnDrop(System.Windows.DragEventArgs e, TreeListBox targetControl, object targetItem, TreeItemDropArea dropArea)
        {
            //OnDragOverでも同じ計算をするため、不可能なドラッグ操作が開始されることはない段階までeは一旦破棄
            var effect = e.Effects;
            e.Effects = System.Windows.DragDropEffects.None;

            if (targetItem is StackNodeViewModel targetNode)
            {
                if (dropArea != TreeItemDropArea.None)
                {
                    var moveTargets = GetMoveTarget(targetControl, e.Data).ToArray();
                    if (moveTargets.Any() && IsDropTarget(targetControl, dropArea, moveTargets, targetItem))
                    {
                        #region undoredo

                        //ここまでくればAllowedEffectsの通り、ドロップが完了する見込み
                        if ((effect & System.Windows.DragDropEffects.Move) == System.Windows.DragDropEffects.Move)
                        {
                            e.Effects = System.Windows.DragDropEffects.Move;
                            e.Handled = true;
                        }

                        // Maps each view model back to its stack node in the construction model;
                        // those nodes carry the parent ids and stacks the move works on.
                        var nodes = moveTargets.OfType<StackNodeViewModel>().Select(x => CoreContext.Construction.StackNodes.GetStackNode(x.StackId)).ToArray();

                        // All dragged nodes must share one parent, because the branch test and the
                        // moves below rely on the first node's parent; otherwise this throws.
                        if (nodes.GroupBy(x => x.ParentStackId.Value).Select(x => x.Key).Count() > 1) throw new Exception("itemsが同階層ではありません");

                        var destId = GetDropPlace(targetNode.StackId, dropArea);

                        var parentSourceId = nodes.First().ParentStackId;

                        //単価・数量表転記・集計のイベントだけ２回呼び出されるので、その対策
                        var backupUndoRedoTransactionMode = UndoRedo.StartTransactionMode();

                        // The display and selected stack ids are copied before the move so the
                        // undo entry can restore the view as it was. The new ids are read after
                        // the move, when the entry is recorded.
                        var displayStackIdOld = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
                        var selectedStackIdOld = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;

                        // One condition link manager serves both branches and remaps links from
                        // the old nodes to what the move produces.
                        var manager = new ConditionLinkManager(CoreContext.StackManager);

                        // Example: moving A to After B, both under P, keeps parent P and only
                        // reorders. A drop under a different parent takes the inheriting move
                        // instead.
                        if (destId.destParentId.Value == parentSourceId.Value) //同一親内で挿入位置だけを変える場合
                        {
                            var replacer = new SpecialNodeReplacer(parentSourceId, false);

                            // Returns the stack ids the nodes have after the reorder; the
                            // condition links are moved onto these.
                            var newStackIds =
                                CoreContext.StackManager.CommonProcessSameDepthMove(nodes.Select(x => x.Stack.StackId).ToArray(), destId.destId);

                            manager.MoveConditionLinkStack(nodes, newStackIds);
                        }
                        else //親を変える場合
                        {
                            // Classification summary rules applied when nodes change parent are
                            // read from application settings. The int, bool and enum casts throw
                            // if a stored value is null or of another type.
                            var conditions = new ClassificationSummaryConditionsEntity(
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

                            //undo redo
                            var sourceCostQuantityChangeReplacer = new SpecialNodeReplacer(parentSourceId, false);
                            var destCostQuantityChangeReplacer = new SpecialNodeReplacer(destId.destParentId, false);

                            // The move itself runs as the MoveWithInheriting callback inside
                            // CommonProcessMove, which returns the resulting nodes. Condition
                            // links are then remapped from the old nodes to those.
                            var newNodes = CoreContext.StackManager.CommonProcessMove(nodes, destId.destParentId,
                                () => CoreContext.StackManager.MoveWithInheriting(nodes.Select(x => x.Stack.StackId).ToArray(), destId.destId, destId.destParentId, conditions), 
                                true);
                            var newStackIds = newNodes.Select(x => x.Stack.StackId);

                            manager.MoveConditionLinkStack(nodes, newNodes);

                        }

                        // Ends the transaction begun above and records one Move undo entry
                        // carrying the stack document view and the display and selected ids from
                        // before and after the move.
                        UndoRedo.ExitTransactionMode(backupUndoRedoTransactionMode, AddUndoStackReasonType.Move,
                            new UndoRedoStackView(
                                CoreContext.Construction.DocumentViewType.DocumentViewType.Value,
                                DocumentViewType.Stack,
                                displayStackIdOld, selectedStackIdOld,
                                CoreContext.Construction.RpDisplayStackId.Value, CoreContext.Construction.RpSelectedStackId.Value));

                        #endregion
                    }
                }
            }
        }

        #endregion

        #region DragDrop ライブラリ for IDropTarget メソッド

        public void DragOver(IDropInfo dropInfo)
        {
        }

        public void Drop(IDropInfo dropInfo)
        {
        }

        /// <summary>
        /// Starts a Gong drag from the tree's shared selection. Nothing starts when the selection
        /// is empty or the pointer lies above the dragged item.
        /// </summary>
        public void StartDrag(IDragInfo dragInfo)
        {
            if (TreeListViewExtension.TreeListViewSelectedItems == null || TreeListViewExtension.TreeListViewSelectedItems.Count < 1)
                return;

            if (dragInfo.PositionInDraggedItem.Y < 0)
                return;

            var items = TreeListViewExtension.TreeListViewSelectedItems;

            var firstStack = ((StackNodeViewModel)items.First()).Stack;
            // Select is lazy, so the border kinds are assigned when dragInfo.Data is first
            // enumerated, by the OfType count below. Kind 1 goes to every item whose stack is the
            // first selected stack, and kind 2 to the rest.
            var selectedItems = items.Select(item =>
            {
                ((StackNodeViewModel)item).SetBorderThicknessType = (BorderThicknessKind)(((StackNodeViewModel)item).Stack == firstStack ? 1 : 2);
                return item;
            });
            if (items != null && items.TryGetList().Count > 0)
            {
                dragInfo.Data = selectedItems;
            }
            else
            {
                dragInfo.Data = dragInfo.SourceItems;
            }
            // Only Move is offered, matching the Move-only handling in OnDragOver and OnDrop.
            dragInfo.Effects = System.Windows.DragDropEffects.Move;

            RpIsDragging.Value = true;

            DocumentManager.CloseAllPopups();

            // For a single dragged node, the data object also carries its StackId under the
            // Actipro key and its name as text, so OnDragOver and OnDrop can resolve it through
            // GetMoveTarget. An existing data object is filled rather than replaced.
            if (dragInfo.Data is IEnumerable enumerable)
            {
                var treeNodes = enumerable.OfType<StackNodeViewModel>();
                if (treeNodes.Count() == 1)
                {
                    var node = treeNodes.First();
                    if (node != null)
                    {
                        if (dragInfo.DataObject == null)
                        {
                            System.Windows.DataObject dataObject = new System.Windows.DataObject();
                            dataObject.SetData("ActiproSoftware.TreeListBox.Items", node.StackId);
                            dataObject.SetData(DataFormats.Text, node.RpName.Value);
                            dragInfo.DataObject = dataObject;
                        }
                        else if (dragInfo.DataObject is IDataObject data)
                        {
                            data.SetData("ActiproSoftware.TreeListBox.Items", node.StackId);
                            data.SetData(DataFormats.Text, node.RpName.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every drag may begin; StartDrag itself returns early when nothing is selected.
        /// </summary>
        public bool CanStartDrag(IDragInfo dragInfo)
        {
            return true;
        }

        public void Dropped(IDropInfo dropInfo)
        {
        }

        /// <summary>
        /// Clears the shared drag flag when a Gong drag ends, mirroring OnDragComplete on the
        /// Actipro path.
        /// </summary>
        public void DragDropOperationFinished(System.Windows.DragDropEffects operationResult, IDragInfo dragInfo)
        {
            RpIsDragging.Value = false;
        }

        public void DragCancelled()
        {
        }

        public bool TryCatchOccurredException(Exception exception)
        {
            return false;
        }

        #endregion

        //その他 DragEnterEffect
        public void DragEnter(IDropInfo dropInfo)
        {
        }

        //その他 DragLeaveEffect
        public void DragLeave(IDropInfo dropInfo)
        {
        }
    }
}
