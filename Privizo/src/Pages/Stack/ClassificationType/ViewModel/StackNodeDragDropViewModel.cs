/*
 * Drag-and-drop handler for the stack node tree. As a drag source it packages the dragged node
 * view models. As a drop target it decides whether a drop is allowed, then performs the move.
 * StartDrag raises the shared dragging flag and, for a single node, stores its stack id under the
 * tree list key that GetMoveStackId later reads back. DragOver turns the drag data into stack ids
 * and validates them against the target collection, caching the ids, the target list and the
 * resulting effect so repeated calls over the same collection skip the checks. Drop reuses the
 * cached ids, picks the destination and runs a same-level reorder or a reparenting move inside one
 * undo transaction, then moves linked conditions; OnIsDraggingChanged clears the cached state when
 * dragging ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GongSolutions.Wpf.DragDrop;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.ClassificationSummary;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Function.ConditionLink.Model.Manager;
using Privizo.Model.DocumentRegistration;
using Privizo.Pages.Stack.ClassificationType.Utility;
using Privizo.Pages.Stack.ClassificationType.View;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;

namespace Privizo.Pages.Stack.ClassificationType.ViewModel
{
    /// <summary>
    /// Implements the GongSolutions drop target and drag source interfaces, so the library calls
    /// StartDrag once per drag and DragOver repeatedly before Drop.
    /// </summary>
    public class StackNodeDragDropViewModel : BindableBase, IDropTarget, IDragSource
    {
        /// <summary>
        /// Exposes the application-wide dragging flag; StartDrag sets it and
        /// DragDropOperationFinished clears it, so every binding to App.RpIsDragging sees the same
        /// state.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsDragging => App.RpIsDragging;
        /// <summary>
        /// Verdict of the last full validation in DragOver; it is reused while the target
        /// collection stays the same and copied into dropInfo.Effects on each call.
        /// </summary>
        private DragDropEffects CurrentEffect { get; set; }

        /// <summary>
        /// StackId
        /// </summary>
        private IEnumerable<StackIdElement> MoveIdList { get; set; }

        /// <summary>
        /// Target collection that CurrentEffect was computed for; DragOver compares it by stack id
        /// through Comparer to decide whether it must validate again.
        /// </summary>
        private IEnumerable<StackNodeViewModel> TargetList { get; set; }

        /// <summary>
        /// Two paths: a single node keeps the raw source items as Data and only fills the data
        /// object, while several nodes each get a border style and Data becomes a materialized
        /// list.
        /// </summary>
        public void StartDrag(IDragInfo dragInfo)
        {
            // Data starts as the raw source items; the single-node path returns with it unchanged.
            dragInfo.Data = dragInfo.SourceItems;
            dragInfo.Effects = DragDropEffects.Move;
            this.RpIsDragging.Value = true;

            DocumentManager.CloseAllPopups();

            if (dragInfo.Data is IEnumerable items)
            {
                IEnumerable<StackNodeViewModel> objects = items.OfType<StackNodeViewModel>();

                // Count() == 1 means exactly one StackNodeViewModel, since OfType drops items of
                // other types.
                if (objects.Count() == 1)
                {
                    StackNodeViewModel item = objects.First();
                    if (item != null)
                    {
                        // A data object the library already created is filled in place; otherwise
                        // a new one is attached. Either way it carries the stack id under the tree
                        // list key and the node name as text.
                        if (dragInfo.DataObject == null)
                        {
                            DataObject dataObj = new();
                            // GetMoveStackId checks for this key on an IDataObject and reads the
                            // stack id back from it.
                            dataObj.SetData("ActiproSoftware.TreeListBox.Items", item.StackId);
                            dataObj.SetData(DataFormats.Text, item.RpName.Value);
                            dragInfo.DataObject = dataObj;
                        }
                        else
                        {
                            if (dragInfo.DataObject is IDataObject dataObj)
                            {
                                dataObj.SetData("ActiproSoftware.TreeListBox.Items", item.StackId);
                                dataObj.SetData(DataFormats.Text, item.RpName.Value);
                            }
                        }

                        // Returning here skips the border marking below, which applies only to
                        // multi-node drags.
                        return;
                    }
                }

                //親スタックを判定して枠線の種類を変える
                var firstStack = objects.FirstOrDefault().Stack;
                // Select is lazy, so the border assignment runs only when ToList enumerates it;
                // without ToList no item would be marked. Items whose Stack equals the first
                // item's get Item1, all others Item2.
                var moveObjects = objects.Select(item =>
                                                 {
                                                     item.SetBorderThicknessType = item.Stack == firstStack
                                                                                       ? BorderThicknessKind.Item1
                                                                                       : BorderThicknessKind.Item2;
                                                     return item;
                                                 });
                // Data becomes this list, which GetMoveStackId later flattens into stack ids.
                dragInfo.Data = moveObjects.ToList();
            }
        }

        public bool CanStartDrag(IDragInfo dragInfo)
        {
            // Every drag may start; filtering happens in DragOver and Drop.
            return true;
        }

        /// <summary>
        /// Drop does all the work, so this notification is unused.
        /// </summary>
        public void Dropped(IDropInfo dropInfo)
        {
            // NOP
        }

        /// <summary>
        /// ドラッグ終了
        /// </summary>
        /// <param name="operationResult"></param>
        /// <param name="dragInfo"></param>
        public void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
        {
            // Clearing the shared flag is the only end-of-drag step done here.
            this.RpIsDragging.Value = false;
        }

        public void DragCancelled()
        {
            // NOP
        }

        public bool TryCatchOccurredException(Exception exception)
        {
            return false;
        }

        /// <summary>
        /// Validates the hover position. The checks run only when the target collection differs
        /// from TargetList; otherwise the cached CurrentEffect is reused. A rejection returns
        /// before TargetList is stored, so the next call validates again.
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            //Ctrlキーのダウン入力を防止する（行コピーできてしまう）
            if ((dropInfo.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey ||
                (dropInfo.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey)
            {
                // Holding Ctrl or Shift always refuses the drop; this return leaves
                // dropInfo.Effects untouched and drops the cached target, so the next call
                // validates again.
                this.CurrentEffect = DragDropEffects.None;
                this.TargetList = null;
                return;
            }

            // Ids are built from the drag data only while MoveIdList is empty. They are then
            // stored at the end of this method and reused.
            IEnumerable<StackIdElement> moveIdList = MoveIdList.Any() ? MoveIdList : GetMoveStackId(dropInfo.Data).ToArray();

            // When no ids are recognized, nothing is validated and dropInfo.Effects is left as it
            // is.
            if (moveIdList.Any())
            {
                //タイプチェック
                StackNodeViewModel[] targetList = dropInfo.TargetCollection.OfType<StackNodeViewModel>().ToArray();

                // SequenceEqual with Comparer compares stack ids in order, so a rebuilt collection
                // holding the same nodes counts as unchanged.
                if (TargetList == null || !TargetList.SequenceEqual(targetList, Comparer))
                {
                    // An empty target collection skips every check and is accepted as Move.
                    if (targetList.Any())
                    {
                        // This query is deferred, so each enumeration of from looks every node up
                        // again.
                        var from = moveIdList.Select(x => CoreContext.Construction.StackNodes.GetStackNode(x));
                        // Dragged nodes must share one parent; nodes from two levels throw instead
                        // of refusing the drop.
                        bool hasOtherParentMove = from.GroupBy(x => x.ParentStackId.Value).Count() > 1;

                        if (hasOtherParentMove)
                        {
                            throw new Exception("itemsが同階層ではありません");
                        }

                        var sourceNode = from.First();

                        //一つでも補正価格あるなら真っ赤っか
                        bool isChildAdjustmentPrice = from.Any(x => x.Stack.StackType.Value == StackType.AdjustmentPrice);
                        // One adjustment price node among the dragged nodes is enough to refuse
                        // the whole drop.
                        if (isChildAdjustmentPrice)
                        {
                            //ドロップ不可
                            CurrentEffect = DragDropEffects.None;
                            return;
                        }

                        // The type check below tests the currently displayed stack, not the
                        // collection under the cursor.
                        var currentDisplayNode = DocumentManager.RowHolder.RpDisplayStack.Value;
                        if (currentDisplayNode is null)
                        {
                            CurrentEffect = DragDropEffects.None;
                            return;
                        }

                        // 全部入れることができるかどうか線チェック
                        StackType[] fromStackTypes = from.Select(x => x.Stack.StackType.Value)?.ToArray();
                        // IsAddable receives the types of all dragged nodes at once, so one
                        // disallowed type refuses the whole group.
                        bool addable = CoreContext.StackManager.IsAddable(currentDisplayNode.StackId, fromStackTypes);
                        if (!addable)
                        {
                            CurrentEffect = DragDropEffects.None;
                            return;
                        }

                        // 下位階層に移動できるかどうか線チェック
                        //A>B>Cって時にAを自分配下のCに移動とかできない線チェック、サマリー系オペがあるときに循環参照になる
                        StackNodeViewModel firstTargetNode = targetList.First();
                        // The descendant search runs only when the target collection's parent is
                        // not the first dragged node itself. Example: in A>B>C, dragging A over a
                        // list whose first item is C (parent B) searches A's subtree, finds C
                        // under B and refuses.
                        if (firstTargetNode.ParentStackId.Value != sourceNode.Stack.StackId.Value)
                        {
                            if (IsCheckLowerHierarchyStack(sourceNode.Stack.StackId, firstTargetNode.StackId))
                            {
                                //発見したら移動できない
                                CurrentEffect = DragDropEffects.None;
                                return;
                            }
                        }
                    }

                    // Only an accepted validation is cached, so later calls over the same
                    // collection go straight to the effect assignment.
                    this.TargetList = targetList;
                    this.CurrentEffect = DragDropEffects.Move;
                }

                dropInfo.Effects = this.CurrentEffect;

                if (this.CurrentEffect == DragDropEffects.Move)
                {
                    // The custom adorner is drawn only for an accepted move.
                    dropInfo.DropTargetAdorner = typeof(StackDropTargetAdorner);
                }
            }

            // Stored so that later DragOver and Drop calls reuse the ids; the early returns above
            // skip this store.
            MoveIdList = moveIdList;
        }

        /// <summary>
        /// Depth-first search of the subtree below parentId for findTargetId, comparing id values.
        /// It descends only into IBranchStack children; other children are only compared as direct
        /// children. The first match at any depth ends the search with true.
        /// </summary>
        private bool IsCheckLowerHierarchyStack(StackIdElement parentId, StackIdElement findTargetId)
        {
            IEnumerable<IBaseStack> children = CoreContext.Construction.StackNodes.GetChildStackNodes(parentId).Select(x => x.Stack);//自分の下に見つけたら「循環参照」で移動できない

            //子に存在したらアウト
            if (children.Any(x => x.StackId.Value == findTargetId.Value))
            {
                return true;
            }

            //孫をチェック
            foreach (IBranchStack child in children.OfType<IBranchStack>())
            {
                bool result = IsCheckLowerHierarchyStack(child.StackId, findTargetId);
                if (result)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when InsertPosition carries none of the before, after or center flags, which Drop
        /// treats as a drop past the last item.
        /// </summary>
        private bool IsInsertPositionNone(IDropInfo dropInfo)
        {
            return !dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.BeforeTargetItem) &&
                   !dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.AfterTargetItem) &&
                   !dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter);
        }

        /// <summary>
        /// Performs the move when DragOver left a non-None effect. It maps the library's insert
        /// index to an existing target item and ignores drops that leave a single node in place. It
        /// then chooses the destination parent and runs a same-level reorder or a reparenting move
        /// inside one undo transaction.
        /// </summary>
        public void Drop(IDropInfo dropInfo)
        {
            if (dropInfo.Effects != DragDropEffects.None)
            {
                // Same id source as DragOver, normally the ids cached there.
                IEnumerable<StackIdElement> moveIdList = MoveIdList.Any() ? MoveIdList : GetMoveStackId(dropInfo.Data).ToArray();

                if (moveIdList.Any())
                {
                    StackNodeViewModel[] targetList = dropInfo.TargetCollection.OfType<StackNodeViewModel>().ToArray();
                    int targetsCount = targetList.Count();

                    //Window移動のドロップを受け入れる
                    bool dropsRight = dropInfo.InsertIndex != targetsCount && dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.BeforeTargetItem) ||
                                      dropInfo.InsertIndex == targetsCount && IsInsertPositionNone(dropInfo);
                    // dropsRight holds for a before-flag drop inside the list or a flagless drop
                    // past its end; every other case moves the index back one, to the item under
                    // the cursor. Example: five targets, InsertIndex 3 with the after flag gives
                    // 2; InsertIndex 5 with no flag stays 5, which ElementAtOrDefault maps to
                    // null.
                    int insertIndex = dropsRight ? dropInfo.InsertIndex : dropInfo.InsertIndex - 1;

                    //同じ階層で移動なし・下に移動して・相対移動できる
                    var dragInfo = dropInfo.DragInfo;
                    if (dragInfo is not null)
                    {
                        int itemSourceIndex = dragInfo.SourceIndex;
                        // The in-place test applies only to single-node drags and only when
                        // DragInfo is present.
                        if (moveIdList.Count() == 1)
                        {
                            // A node dropped at its own index, or just before the item after it,
                            // would stay where it is, so the drop is ignored. Example: source
                            // index 2 dropped before item 3 gives insertIndex 3 and returns.
                            if (itemSourceIndex == insertIndex ||
                                (insertIndex != targetsCount &&
                                 itemSourceIndex + 1 == insertIndex &&
                                 dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.BeforeTargetItem) &&
                                 !dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter)))
                            {
                                return;
                            }
                        }
                    }

                    // Deferred again; after the move below, each enumeration returns the nodes as
                    // the collection then holds them.
                    var from = moveIdList.Select(x => CoreContext.Construction.StackNodes.GetStackNode(x));

                    //補正価格が混ざってたら動かせない
                    if (from.Any(x => x.Stack.StackType.Value == StackType.AdjustmentPrice))
                    {
                        //ドロップ不可
                        return;
                    }

                    //移動先のアイテムに挿入する
                    //移動元と移動先が違うならDestParentIdを使い、移動先と同じなら既に親は変更しているので移動元のParentを使う
                    StackIdElement destId = targetList.ElementAtOrDefault(insertIndex)?.StackId;
                    // destId is the existing item at insertIndex, or null when the index is out of
                    // range. When IsDrawTriangle reports the adjustment price marker position, the
                    // target collection's own parent always receives the nodes.
                    StackIdElement destParentId;

                    //AP挿入
                    if (ClassificationTypeDragAndDropUtility.IsDrawTriangle(dropInfo, targetsCount, targetList.Any(x => x.Stack.StackType.Value == StackType.AdjustmentPrice)))
                    {
                        //補正価格の仮想ターゲットである。何もできないのでContiue
                        //「補正価格の上」はうまく判定できない
                        destParentId = targetList.FirstOrDefault()?.ParentStackId;
                    }
                    else
                    {
                        //相対移動する時のクリックした場所のアイテムの取得
                        bool isRelativeMove = (dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter) | dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.AfterTargetItem)) && destId != null;
                        // Center and after drops onto an existing item make that item the new
                        // parent; any other drop keeps the collection's parent, which is null for
                        // an empty collection.
                        destParentId = isRelativeMove ? targetList[insertIndex].StackId : targetList.FirstOrDefault()?.ParentStackId;
                        if (isRelativeMove && destId is not null)
                        {
                            //判定正直怪しいからこれで判定するようにする。多分よくない判定だったなと思う
                            StackType[] fromStackTypes = from.Select(x => x.Stack.StackType.Value)?.ToArray();
                            // Same all-types test as DragOver, but against the drop item rather
                            // than the displayed stack.
                            bool addable = CoreContext.StackManager.IsAddable(destId, fromStackTypes);
                            if (!addable)
                            {
                                return;
                            }
                        }
                    }

                    // Refuses dropping the nodes into one of the dragged nodes itself.
                    if (moveIdList.Contains(destParentId))
                    {
                        //受け入れ拒否
                        return;
                    }

                    // Mixed-level selections throw here just as in DragOver.
                    int hierarchCount = from.GroupBy(x => x.ParentStackId.Value).Count();
                    if (hierarchCount > 1)
                    {
                        throw new Exception("itemsが同階層ではありません");
                    }

                    // Since all nodes share one parent, the first node's parent serves as the
                    // source parent for the whole group.
                    var sourceNode = from.First();
                    var sourceParent = sourceNode.ParentStackId;

                    //undoを始める
                    Guid? transactionKey = UndoRedo.StartTransactionMode();

                    //undoに必要な情報の保持
                    StackIdElement beginDisplayStackId = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
                    // Display and selected ids from before the move are copied for the undo entry;
                    // the after values are read once the move is done.
                    StackIdElement beginSelectedStackId = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;

                    //処理の開始

                    //並列でいじるものを見つける
                    ConditionLinkManager clim = new(CoreContext.StackManager);

                    // A null destination parent counts as a same-level move.
                    if (destParentId is null || destParentId.Value == sourceParent.Value)
                    {
                        //同じ階層なので要約設定は使わずスタートする
                        SpecialNodeReplacer _ = new(sourceParent, false);

                        StackIdElement[] beginStackIdList = from.Select(x => x.Stack.StackId).ToArray();
                        // The same-level reorder ignores the summary settings and returns the ids
                        // after moving, and the condition links are moved with them.
                        IEnumerable<StackIdElement> moveIdList2 = CoreContext.StackManager.CommonProcessSameDepthMove(beginStackIdList, destId);

                        //条件リンクのMove
                        clim.MoveConditionLinkStack(from, moveIdList2);
                    }
                    else
                    {
                        // Summary conditions for the moved level and its lower levels come from
                        // the user settings. Each value is cast to its expected type, so a setting
                        // stored as another type throws here.
                        ClassificationSummaryConditionsEntity conditions = new((string)App.SettingsData["SetClassificationToSummarySetting_ForwardSentence"],
                                                                               (string)App.SettingsData["SetClassificationToSummarySetting_BackwardSentence"],
                                                                               (int)App.SettingsData["SetClassificationToSummarySetting_SelectedDigitIndex"],
                                                                               (bool)App.SettingsData["SetClassificationToSummarySetting_CheckBoxIsChecked"],
                                                                               (ReWriteSummaryType)App.SettingsData["SetClassificationToSummarySetting_ReWriteSummaryType"],
                                                                               (string)App.SettingsData["SetLowerClassificationToSummarySetting_ForwardSentence"],
                                                                               (string)App.SettingsData["SetLowerClassificationToSummarySetting_BackwardSentence"],
                                                                               (int)App.SettingsData["SetLowerClassificationToSummarySetting_SelectedDigitIndex"],
                                                                               (bool)App.SettingsData["SetLowerClassificationToSummarySetting_CheckBoxIsChecked"],
                                                                               (ReWriteSummaryType)App.SettingsData["SetLowerClassificationToSummarySetting_ReWriteSummaryType"]);

                        //処理の開始(別関数でやる)
                        SpecialNodeReplacer _1 = new(sourceParent, false);
                        // Both the old and the new parent get a replacer, since both levels
                        // change.
                        SpecialNodeReplacer _2 = new(destParentId, false);
                        // CommonProcessMove receives the actual move as a delegate:
                        // MoveWithInheriting places the ids at destId under destParentId with the
                        // summary conditions. The returned nodes then drive the condition link
                        // move.
                        IEnumerable<StackNodeEntity> result = CoreContext.StackManager.CommonProcessMove(from,
                                                                                                         destParentId,
                                                                                                         ()
                                                                                                             => CoreContext.StackManager.MoveWithInheriting(from.Select(x => x.Stack.StackId).ToArray(),
                                                                                                                                                            destId,
                                                                                                                                                            destParentId,
                                                                                                                                                            conditions),
                                                                                                         true);

                        //条件リンクのMove
                        clim.MoveConditionLinkStack(from, result);
                    }

                    //遷移前がスタック＆移動後に内部のアイテムを表示していたら移動したアイテムをクリックに見立てて遷移する
                    if (CoreContext.Construction.DocumentViewType.StackViewType.Value == StackViewType.ClassificationType)
                    {
                        // When the displayed stack is one of the moved nodes, the view navigates
                        // to it again at its new position.
                        StackNodeEntity findedItem = from.FirstOrDefault(x => x.Stack.StackId.Value == CoreContext.Construction.RpDisplayStackId.Value.Value);
                        if (findedItem is not null)
                        {
                            //Window表示(遷移)
                            DocumentManager.NavigateToStackView(findedItem.Stack.StackId, null);
                        }
                    }

                    //undoの終り
                    {
                        // Records the view state before and after the move, so the transaction
                        // closes with Move as the undo reason.
                        var redoInfo = new UndoRedoStackView(CoreContext.Construction.DocumentViewType.DocumentViewType.Value,
                                                             DocumentViewType.Stack,
                                                             beginDisplayStackId,
                                                             beginSelectedStackId,
                                                             CoreContext.Construction.RpDisplayStackId.Value,
                                                             CoreContext.Construction.RpSelectedStackId.Value);
                        UndoRedo.ExitTransactionMode(transactionKey, AddUndoStackReasonType.Move, redoInfo);
                    }
                }

                // ドロップ終了時にリセット
                dropInfo.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Flattens any drag payload into stack ids, recursively and lazily; callers materialize it
        /// with ToArray. Strings are kept out of the collection case because a string is itself an
        /// IEnumerable of characters.
        /// </summary>
        private IEnumerable<StackIdElement> GetMoveStackId(object dropData)
        {
            if (dropData is not string)
            {
                if (dropData is IEnumerable objects)
                {
                    foreach (object o in objects)
                    {
                        foreach (StackIdElement fullPath in GetMoveStackId(o))
                        {
                            yield return fullPath;
                        }
                    }

                    // Keeps a collection from also being tested against the single-item cases
                    // below.
                    yield break;
                }
            }

            if (dropData is StackNodeViewModel item)
            {
                yield return item.StackId;
            }
            else if (dropData is StackIdElement stackId)
            {
                yield return stackId;
            }
            else if (dropData is string data)
            {
                //コンテキストメニュー。引数として受け取る
                foreach (string fullPath in data.Split('\r', '\n').Where(x => !string.IsNullOrEmpty(x)))
                {
                    // Each non-empty line of a text payload is matched against the string form of
                    // every node's stack id, and unmatched lines are skipped. Example: two ids
                    // separated by CR LF give two lookups, since the empty piece between CR and LF
                    // is filtered out.
                    StackNodeEntity find = CoreContext.Construction.StackNodes.FirstOrDefault(x => x.Stack.StackId.ToString() == fullPath);
                    if (find is not null)
                    {
                        yield return find.Stack.StackId;
                    }
                }
            }
            else if (dropData is IDataObject dataObject)
            {
                //Tree内アイテム
                if (dataObject.GetDataPresent("ActiproSoftware.TreeListBox.Items"))
                {
                    // Reads back the stack id that StartDrag stored under this key and resolves it
                    // through the StackIdElement case.
                    foreach (StackIdElement item1 in GetMoveStackId(dataObject.GetData("ActiproSoftware.TreeListBox.Items")))
                    {
                        yield return item1;
                    }
                }
            }
        }

        public void DragEnter(IDropInfo dropInfo)
        {
        }

        public void DragLeave(IDropInfo dropInfo)
        {
        }

        /// <summary>
        /// Shared comparer for the TargetList check in DragOver.
        /// </summary>
        private static readonly DropTargetComparer Comparer = new();

        private class DropTargetComparer : IEqualityComparer<StackNodeViewModel>
        {
            public bool Equals(StackNodeViewModel left, StackNodeViewModel right)
            {
                // Two nodes are equal when their stack id values match, whatever the instances.
                return left.StackId.Value == right.StackId.Value;
            }

            public int GetHashCode(StackNodeViewModel obj)
            {
                // The hash uses the same value as Equals, so the two stay consistent.
                return obj.StackId.Value.GetHashCode();
            }
        }

        #region メッセージ関連処理

        /// <summary>
        /// ドラッグ状態の変更時に、ドラッグ終了なら状態をリセットする
        /// </summary>
        /// <param name="newValue"></param>
        private void OnIsDraggingChanged(bool newValue)
        {
            // Only the false transition resets state. Empty sequences rather than null keep the
            // Any() calls in DragOver and Drop usable. An empty TargetList also never equals a
            // non-empty collection, so the next drag validates afresh.
            if (!newValue)
            {
                //グローバル変数の初期化
                CurrentEffect = DragDropEffects.None;
                MoveIdList = Enumerable.Empty<StackIdElement>();
                TargetList = Enumerable.Empty<StackNodeViewModel>();
            }
        }

        #endregion
    }
}
