/*
 * Restructures the cost-item tree held in Construction.StackNodes, plus a separate list in
 * Construction.PDFFloatedStackNodes, by replacing, moving, cutting and pasting nodes. Each change
 * to StackNodes is recorded as an UndoRedo.AddUndo pair: the first delegate applies the step and
 * the second reverts it. After nodes change place, the old and new parent branches are
 * recalculated in a fixed order: AggregateLower, then CalculateUpper, then EvaluateUpperErrors.
 * MoveWithInheriting wraps Move and then pushes area shares and registration settings down each
 * moved subtree. CommonProcessMove wraps a caller-supplied move delegate, clearing sundry-expense
 * flags before and after it and recalculating the affected branches.
 */
using Newtonsoft.Json;
using Prism.Mvvm;
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.ClassificationSummary;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Inheritences;
using Privizo.Core.UndoRedo;
using static Privizo.Core.UndoRedo.UndoRedoHistoryAction;
using Privizo.Entities;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using Privizo.Core.Interfaces.Stack;

namespace Privizo.Core.Managers
{
    public sealed partial class StackManager : BaseManager
    {
        /// <summary>
        /// Replaces the target node with a new node for sourceStack under the same parent and at
        /// the same list position. The new node reuses the target's StackId, so nodes whose
        /// ParentStackId points at that id attach to the replacement. The whole swap is one
        /// undoable StackReplace entry.
        /// </summary>
        public StackIdElement ReplaceAsSameId(StackIdElement targetStackId, BaseStackEntity sourceStack)
        {
            StackNodeEntity targetStackNode = Construction.StackNodes.GetStackNode(targetStackId);

            // Only a StackEntity source takes over the target's area shares. Other stack kinds are
            // placed as they are.
            StackEntity sourceStackEntity = sourceStack as StackEntity;
            if (sourceStackEntity != null)
            {
                this.InheritStackArea(targetStackNode.Stack, sourceStackEntity);
            }

            BaseStackEntity parentStackEntity = Construction.StackNodes.GetStack(targetStackNode.ParentStackId);
            StackNodeEntity<BaseStackEntity> newElement
                = StackNodeEntity.Create(parentStackEntity.StackId, sourceStack);

            // The position and list length are captured before anything is removed, and both
            // delegates use them. For example, index 3 with count 4 marks the target as the last
            // node.
            int index = this.GetIndex (targetStackNode.Stack.StackId);
            int count = Construction.StackNodes.Count ();
            // The first delegate performs the swap and the second undoes it. Both keep the
            // registration unit-price usage in step with which node is currently in the list.
            UndoRedo.UndoRedo.AddUndo(
                () =>
                {
                    // Only the target node itself is removed here. Its children stay in the list
                    // with a ParentStackId equal to the reused id.
                    Construction.StackNodes.Remove(targetStackNode);
                    this.UpdateUsedRegistrationBasicUnitPrice(false, targetStackNode);
                    // Giving the source the target's id lets existing child links and the returned
                    // id stay valid.
                    sourceStack.StackId = targetStackNode.Stack.StackId;
                    // With index 3 and count 4, the removal leaves three nodes and Add appends the
                    // new one at the end. With index 1 and count 4, Insert(1) puts it back where
                    // the target was.
                    if (index == count - 1)
                    {
                        Construction.StackNodes.Add(newElement);
                    }
                    else
                    {
                        Construction.StackNodes.Insert(index, newElement);
                    }
                    this.UpdateUsedRegistrationBasicUnitPrice(true, newElement);
                },
                () =>
                {
                    // The undo removes the replacement and reinserts the original node at the
                    // captured index. It then restores the unit-price usage in the reverse order
                    // of the do step.
                    Construction.StackNodes.Remove(newElement);
                    this.UpdateUsedRegistrationBasicUnitPrice(false, newElement);
                    Construction.StackNodes.Insert(index, targetStackNode);
                    this.UpdateUsedRegistrationBasicUnitPrice(true, targetStackNode);
                },
                AddUndoStackReasonType.StackReplace);

            // This is the target's id once the replace action has assigned it to sourceStack.
            return sourceStack.StackId;
        }
    
        /// <summary>
        /// Works like ReplaceAsSameId, but the target is taken out through this.Remove before the
        /// undo entry is recorded. Only the insertion of the replacement is part of the
        /// StackReplace entry.
        /// </summary>
        public StackIdElement ReplaceAsSameIdChildrenDelete(StackIdElement targetStackId, BaseStackEntity sourceStack)
        {
            StackNodeEntity targetStackNode = Construction.StackNodes.GetStackNode(targetStackId);

            StackEntity sourceStackEntity = sourceStack as StackEntity;
            if (sourceStackEntity != null)
            {
                this.InheritStackArea(targetStackNode.Stack, sourceStackEntity);
            }

            BaseStackEntity parentStackEntity = Construction.StackNodes.GetStack(targetStackNode.ParentStackId);
            StackNodeEntity<BaseStackEntity> newElement
                = StackNodeEntity.Create(parentStackEntity.StackId, sourceStack);

            int index = this.GetIndex(targetStackNode.Stack.StackId);
            int count = Construction.StackNodes.Count();
            // Index and count were read before this call, so they describe the list as it was with
            // the target still present.
            this.Remove(targetStackNode.Stack.StackId, null, null);
            // The id is assigned directly rather than inside an undo delegate, so undoing the
            // entry leaves sourceStack with the target's id.
            sourceStack.StackId = targetStackNode.Stack.StackId;
            // If the target was last (for example index 3 of count 4), the replacement is
            // appended. Otherwise it is inserted at the target's old index, which is still correct
            // after the removal.
            if (index == count - 1)
            {
                UndoRedo.UndoRedo.AddUndo(
                    () =>
                    {
                        Construction.StackNodes.Add(newElement);
                    },
                    () =>
                    {
                        Construction.StackNodes.Remove(newElement);
                    },
                    AddUndoStackReasonType.StackReplace);
            }
            else
            {
                UndoRedo.UndoRedo.AddUndo(
                    () =>
                    {
                        Construction.StackNodes.Insert(index, newElement);
                    },
                    () =>
                    {
                        Construction.StackNodes.Remove(newElement);
                    },
                    AddUndoStackReasonType.StackReplace);
            }

            return sourceStack.StackId;
        }

        /// <summary>
        /// Replaces a node in the PDF-floated list with a new node for the given stack under the
        /// same parent. The destination's whole subtree is dropped first. These changes are not
        /// recorded for undo.
        /// </summary>
        public StackIdElement ReplacePDFFloatedStackNodes(StackIdElement destStackId, IBaseStack stack)
        {
            this.Construction.PDFFloatedStackNodes.GetStack(destStackId);

            // A destination without a parent id is the root, and replacing it throws.
            StackNodeEntity<IBaseStack> newElement = StackNodeEntity.Create(
            this.Construction.PDFFloatedStackNodes.GetParentStackId(destStackId) ?? throw new Exception("ルートの置換不可"),
                stack);

            // Each child subtree is removed before the destination's index is read. The new node
            // therefore takes the destination's position in the shortened list and starts with no
            // children.
            foreach (var neighbor in this.Construction.PDFFloatedStackNodes.GetChildStacks(destStackId))
            {
                FloatedStackNodesRemove(neighbor.StackId);
            }

            // The index is looked up after the children are removed and before the destination
            // itself is, so Insert places the new node exactly where the destination stood.
            var floatedIndex = GetFloatedIndex(destStackId);
            FloatedStackNodesRemove(destStackId);
            Construction.PDFFloatedStackNodes.Insert(floatedIndex, newElement);

            return newElement.Stack.StackId;

            // Removes a node depth-first: children first, then the node itself. An id that is
            // already gone is skipped, so repeated visits to the same subtree do nothing.
            void FloatedStackNodesRemove(StackIdElement g)
            {
                if (!IsFloatedExists(g))
                {
                    return;
                }

                // The child nodes are copied to an array because the recursive removals change the
                // collection being enumerated.
                foreach (StackNodeEntity child in Construction.PDFFloatedStackNodes.GetChildStackNodes(g).ToArray())
                {
                    FloatedStackNodesRemove(child.Stack.StackId);
                }
                StackNodeEntity targetStackNode = this.Construction.PDFFloatedStackNodes.GetStackNode(g);
                Construction.PDFFloatedStackNodes.Remove(targetStackNode);
            }

            bool IsFloatedExists(StackIdElement stackId)
            {
                // Ids are compared by Value. More than one node with the same id is treated as
                // corrupt data and throws InvalidDataException.
                switch (Construction.PDFFloatedStackNodes.Where(x => x.Stack.StackId.Value == stackId.Value).Count())
                {
                    case 0:
                        return false;

                    case 1:
                        return true;

                    default:
                        throw new InvalidDataException();
                }
            }

            int GetFloatedIndex(StackIdElement stackId)
            {
                // Returns the list position of the first node with a matching id value. First
                // throws if the id is not present.
                return Construction.PDFFloatedStackNodes
                    .Select((p, i) => new { Content = p, Index = i })
                    .Where(s => s.Content.Stack.StackId.Value == stackId.Value)
                    .Select(s => s.Index)
                    .First();
            }
        }

        
        /// <summary>
        /// 指定された移動元を指定された移動先にMoveする
        /// </summary>
        /// <param name="moveIds">moveIds</param>
        /// <param name="destinationId">destinationId</param>
        /// <param name="destinationParentId">destinationParentId</param>
        /// <param name="conditions">filterの確認</param>
        /// <returns>StackIdElement</returns>
        private StackIdElement[] Move(IEnumerable<StackIdElement> moveIds, StackIdElement destinationId, StackIdElement destinationParentId = null, ClassificationSummaryConditionsEntity conditions = null)
        {
            // Every id must resolve to a node. The list is copied so that filtered nodes can be
            // removed from it below.
            var moveNodes = moveIds.Select(Construction.StackNodes.GetStackNode).ToList();
            
            // ignoreされた項目リスト
            var ignoredMoveNodes = new List<StackNodeEntity>();
            // 各moveNodesに対して分類集計充足条件を満たさないときはignoredMoveNodesへ入れ、moveNodesから除外

            // No destination at all, or no nodes to move, yields an empty result and records no
            // undo entries.
            if ((destinationParentId == null && destinationId == null) || moveNodes.Count() == 0)
            {
                return new StackIdElement[0];
            }

            // invalid if the stack is a ancestor node, because it is including a destination.
            StackNodeEntity destinationNode;
            if (destinationId == null)
            {
                destinationNode = null;
            }
            else
            {
                destinationNode = Construction.StackNodes.GetStackNode(destinationId);
                // A destination that is itself being moved cannot be an anchor. It is replaced by
                // the nearest later node in list order that is not being moved. For example,
                // moving the nodes at 4 and 5 with destination 4 selects the node at 6, or null if
                // none follows.
                if (moveNodes.Contains(destinationNode))
                {
                    var destIndex = Construction.StackNodes.IndexOf(destinationNode);
                    destinationNode = Construction.StackNodes
                        .Select((stack, index) => (Stack: stack, Index:  index))
                        .Where(si => si.Index > destIndex && !moveNodes.Contains(si.Stack))
                        .OrderBy(si => si.Index)
                        .Select(si => si.Stack)
                        .FirstOrDefault();
                }
            }

            var ret = new List<StackIdElement>();
            foreach (StackNodeEntity moveNode in moveNodes)
            {
                // RecordableActionが記録時、何も記録しないものなので作業数を減らすため直接ローカル変数に代入
                // moveNodeから、各ノードへ続くパス
                // un/redo時、パスを配列ごと差し替える必要があるため、ローカル変数の直接代入はできない
                var beforeMoveNodeIndexValue = Construction.StackNodes.IndexOf(moveNode);

                // The node's position before the move is captured per node. This entry's do step
                // takes the node out, and its undo moves the node back to that index and refreshes
                // its parent link.
                UndoRedo.UndoRedo.AddUndo(
                    () => { Construction.StackNodes.Remove(moveNode); },
                    () => 
                    {
                        Construction.StackNodes.Move(moveNode, new int[] { beforeMoveNodeIndexValue });
                        this.UpdateParentStackNode(moveNode);
                    });

                // The do step reassigns Path to itself through its setter. The undo again returns
                // the node to its original index.
                UndoRedo.UndoRedo.AddUndo(
                    ()  => 
                    { 
                        moveNode.Path = moveNode.Path; 
                    }, 
                    () =>
                    {
                        Construction.StackNodes.Move(moveNode, new int[] { beforeMoveNodeIndexValue });
                        this.UpdateParentStackNode(moveNode);
                    });

                StackNodeEntity<IBaseStack> newStackNode;
                int newIndex;
                if (destinationParentId != null)
                {
                    // The new node keeps the same Stack object under the destination parent, and
                    // ConvertToIndex computes its target index relative to that parent.
                    newStackNode = StackNodeEntity.Create<IBaseStack>(destinationParentId, moveNode.Stack);
                    newIndex = this.ConvertToIndex(newStackNode, true, destinationParentId);
                }
                else
                {
                    newStackNode = StackNodeEntity.Create<IBaseStack>(moveNode.ParentStackId, moveNode.Stack);
                    newIndex = destinationNode != null ? Construction.StackNodes.IndexOf(destinationNode)
                        : this.ConvertToIndex(newStackNode, false, null);
                }

                // On undo, the node created for the destination is removed and the moved node's
                // parent link is refreshed.
                UndoRedo.UndoRedo.AddUndo(
                    () => { Construction.StackNodes.Insert(newIndex, newStackNode); newStackNode.Path = newStackNode.Path; }, 
                    () =>
                    {
                        Construction.StackNodes.Remove(newStackNode);
                        this.UpdateParentStackNode(moveNode);
                    });


                // The do step recalculates both the branch the node left and the branch it joined.
                // Lower totals are aggregated first, then upper totals, then errors, so each step
                // works on the values the previous one produced.
                UndoRedo.UndoRedo.AddUndo(
                    () =>
                    {
                        // The old parent id is read from moveNode when the delegate runs and
                        // copied into a new StackIdElement.
                        var moveParentId = new StackIdElement(moveNode.ParentStackId.Value);

                        
                        this.AggregateLower(moveParentId);
                        this.CalculateUpper(moveParentId, false);
                        this.EvaluateUpperErrors(moveParentId, false, false);

                        this.AggregateLower(destinationParentId ?? moveParentId);
                        this.CalculateUpper(destinationParentId ?? moveParentId, false);
                        this.EvaluateUpperErrors(destinationParentId ?? moveParentId, false, false);
                    },
                    () =>
                    {
                        // On undo, the two branches are recalculated only when filter conditions
                        // were given. The node is then found by its id, moved to newIndex through
                        // MoveSub, and has its path refreshed.
                        var moveParentId = new StackIdElement(moveNode.ParentStackId.Value);

                        if (conditions != null)
                        {
                            this.AggregateLower(moveParentId);
                            //com980sk4最上段が変更されないバグ
                            this.CalculateUpper(moveParentId, false);
                            this.EvaluateUpperErrors(moveParentId, false, false);

                            this.AggregateLower(destinationParentId ?? moveParentId);//com980sk4最上段が変更されないバグ
                            this.CalculateUpper(destinationParentId ?? moveParentId, false);
                            this.EvaluateUpperErrors(destinationParentId ?? moveParentId, false, false);
                        }

                        var stackNode = Construction.StackNodes.GetStackNode(newStackNode.Stack.StackId);
                        this.MoveSub(stackNode, newIndex);

                        this.PathRefresh(stackNode);

                    });

                UndoRedo.UndoRedo.AddUndo(
                    () =>
                    {
                        // When the moved node is a system unit-price calculation, the siblings it
                        // leaves behind, excluding every node in this move, stop being targets of
                        // its sundry-expense number. Each sibling's old flag is captured for its
                        // own undo.
                        var syscal = moveNode.Stack as SystemUnitPriceCalculateStackEntity;
                        if (syscal != null)
                        {
                            var moveParentId = new StackIdElement(moveNode.ParentStackId.Value);
                            // Cast throws if a remaining sibling is not a StackEntity.
                            foreach (var neighbor in Construction.StackNodes.GetChildStacks(moveParentId)
                                .Where( x => !moveNodes.Any(y => y.Stack.StackId.Value == x.StackId.Value) ).Cast<StackEntity>())
                            {
                                bool beforeValue = neighbor.IsSundryExpenseTargets[syscal.SundryExpenseNumber.Value].Value;
                                // These entries are added while the outer do step runs, which is
                                // why the outer undo is empty. Restoring the flags is left to
                                // these inner entries.
                                UndoRedo.UndoRedo.AddUndo(
                                    () =>
                                    {
                                        neighbor.IsSundryExpenseTargets[syscal.SundryExpenseNumber.Value].Value = false;
                                    },
                                    () =>
                                    {
                                        neighbor.IsSundryExpenseTargets[syscal.SundryExpenseNumber.Value].Value = beforeValue;
                                    });
                            }
                        }
                    },
                    () =>
                    {
                    });
                // The result lists the moved stacks' ids in input order. Filtered-out nodes are
                // not included.
                ret.Add(newStackNode.Stack.StackId);
            }

            return ret.ToArray();
        }
        
        /// <summary>
        /// 指定された移動元を指定された移動先にMoveする
        /// スタックの継承処理も行う
        /// </summary>
        /// <param name="moveIds">moveIds</param>
        /// <param name="destinationId">destinationId</param>
        /// <param name="destinationParentId">destinationParentId</param>
        /// <param name="conditions">filterの確認</param>
        /// <returns>StackIdElement</returns>
        public StackIdElement[] MoveWithInheriting(IEnumerable<StackIdElement> moveIds, StackIdElement destinationId, StackIdElement destinationParentId, ClassificationSummaryConditionsEntity conditions = null)
        {
            // Moves the nodes and then applies the destination parent's inherited settings to
            // every moved subtree.
            BaseStackEntity destinationParentStack = this.Construction.StackNodes.GetStack(destinationParentId);

            // The inheritance source is built from the destination parent before the move. The
            // same instance is then applied to every node at every depth of the moved subtrees.
            var inheritItem = new RegistrationInheritence(RegistrationInheritationReason.Stack, destinationParentStack, this, false);

            StackIdElement[] ret = this.Move(moveIds, destinationId, destinationParentId, conditions);

            foreach (StackIdElement s in ret)
            {
                BaseStackEntity operationStack = Construction.StackNodes.GetStack(s);
                // Area shares are passed down first, then registration settings, for each moved
                // root and all of its descendants.
                RecursiveInheritStackArea(destinationParentStack, operationStack);
                RecursiveInherit(operationStack);
            }

            return ret;

            // 再帰的に割合の継承処理をする
            void RecursiveInheritStackArea(IBaseStack parent, BaseStackEntity current)
            {
                // Recursion stops at a node that is not a StackEntity, so its descendants do not
                // receive area shares. Each child inherits from its own parent, not from the
                // destination.
                var currentStack = current as StackEntity;
                if (currentStack == null)
                {
                    return;
                }

                this.InheritStackArea(parent, currentStack);

                foreach (BaseStackEntity child in Construction.StackNodes.GetChildStacks(current.StackId))
                {
                    RecursiveInheritStackArea(current, child);
                }
            }
            
            // Unlike the area pass, this pass visits every descendant regardless of stack type.
            void RecursiveInherit(IBaseStack current)
            {
                inheritItem.Inherit(current);

                foreach (BaseStackEntity child in this.Construction.StackNodes.GetChildStacks(current.StackId))
                {
                    RecursiveInherit(child);
                }
            }
        }

        /// <summary>
        /// 貼り付け、切り取りした時にの工事項目の集計と分類集計の再計算を行う
        /// </summary>
        /// <param name="moveStackNodes">moveStackNodes</param>
        /// <param name="pasteTargetId">pasteTargetId</param>
        /// <param name="move">move</param>
        /// <param name="isCut">isCut</param>
        /// <returns>Changedstack</returns>
        public IEnumerable<StackNodeEntity> CommonProcessMove(IEnumerable<StackNodeEntity> moveStackNodes, StackIdElement pasteTargetId, Func<IEnumerable<StackIdElement>> move, bool isCut)
        {
            // An empty source set returns at once and records no undo entries.
            if (!moveStackNodes.Any())
            {
                return Enumerable.Empty<StackNodeEntity>();
            }

            // All sources must share one parent, compared by id value. Otherwise the call throws,
            // because only one source parent is recalculated.
            if (moveStackNodes.GroupBy(x => x.ParentStackId.Value).Select(x => x.Key).Count() > 1)
            {
                throw new Exception("sourcesが同階層ではありません");
            }

            // NOTE: 切り取り元の親スタックから始まる親スタック群の集計を行う
            var moveStackNodeParentId = new StackIdElement(moveStackNodes.First().ParentStackId.Value);

            // This entry is recorded before the move and has an empty do step. Its undo
            // recalculates the source parent branch and the paste target branch.
            UndoRedo.UndoRedo.AddUndo(
                () =>
                {
                },
                () =>
                {
                    this.AggregateLower(moveStackNodeParentId);
                    this.CalculateUpper(moveStackNodeParentId, false);
                    this.EvaluateUpperErrors(moveStackNodeParentId, false, false);

                    this.AggregateLower(pasteTargetId);
                    this.CalculateUpper(pasteTargetId, false);
                    this.EvaluateUpperErrors(pasteTargetId, false, false);
                });

            // On a cut, a calculation node that leaves stops the remaining siblings from being
            // targets of its sundry-expense number. Their old flags are recorded so undo restores
            // them. Cast throws if a sibling is not a StackEntity.
            if (isCut)
            {
                foreach (var moveStackNode in moveStackNodes)
                {
                    var syscal = moveStackNode.Stack as SystemUnitPriceCalculateStackEntity;
                    if (syscal != null)
                    {
                        foreach (var neighbor in Construction.StackNodes.GetChildStacks(moveStackNodeParentId)
                            .Where( x => !moveStackNodes.Any(y => y.Stack.StackId.Value == x.StackId.Value) ).Cast<StackEntity>())
                        {
                            bool beforeValue = neighbor.IsSundryExpenseTargets[syscal.SundryExpenseNumber.Value].Value;
                            UndoRedo.UndoRedo.AddUndo (
                                () =>
                                {
                                    neighbor.IsSundryExpenseTargets[syscal.SundryExpenseNumber.Value].Value = false;
                                },
                                () =>
                                {
                                    neighbor.IsSundryExpenseTargets[syscal.SundryExpenseNumber.Value].Value = beforeValue;
                                });
                        }
                    }
                }
            }

            // 切り取り、貼り付けの処理
            StackNodeEntity[] changedStackNodes = move().Select(x => Construction.StackNodes.Single(y => y.Stack.StackId.Value == x.Value)).ToArray();

            // The ids returned by move are resolved to nodes, and Single throws if any id matches
            // no node or more than one. After the move, the source parent branch is recalculated
            // on the do step only.
            UndoRedo.UndoRedo.AddUndo(
                () =>
                {
                    this.AggregateLower(moveStackNodeParentId);
                    this.CalculateUpper(moveStackNodeParentId, false);
                    this.EvaluateUpperErrors(moveStackNodeParentId, false, false);
                },
                () => 
                {

                });

            // First throws if move returned no ids. The parent is taken from the first pasted node
            // and used to pick free sundry-expense numbers for all of them.
            StackIdElement targetParentId = changedStackNodes.First().ParentStackId;

            foreach (StackNodeEntity target in changedStackNodes)
            {
                // NOTE: 貼り付け, カットした工事のアンカーフラグを外す
                var stackToParentByIsSundryExpenseTargetIndex = target.Stack as StackEntity;
                if (stackToParentByIsSundryExpenseTargetIndex != null)
                {
                    // Every sundry-expense target flag on a pasted StackEntity is cleared, and
                    // each entry's previous value is kept for undo.
                    foreach (var isSundryExpenseTarget in stackToParentByIsSundryExpenseTargetIndex.IsSundryExpenseTargets)
                    {
                        var beforeValue = isSundryExpenseTarget.Value.Value;
                        UndoRedo.UndoRedo.AddUndo(
                            () => 
                            {
                                isSundryExpenseTarget.Value.Value = false;
                            },
                            () =>
                            {
                                isSundryExpenseTarget.Value.Value = beforeValue;
                            });
                    }
                }

                // A pasted calculation node receives a sundry-expense number that is usable under
                // the new parent. Its previous number is copied first so undo can restore it.
                var syscal = target.Stack as SystemUnitPriceCalculateStackEntity;
                if (syscal != null)
                {
                    int beforeValue = syscal.SundryExpenseNumber.Clone().Value;
                    UndoRedo.UndoRedo.AddUndo (
                        () => 
                        {
                            syscal.SundryExpenseNumber.Value = this.GetUsableSundryExpenseNumber(targetParentId, syscal.StackId);
                        },
                        () =>
                        {
                            syscal.SundryExpenseNumber.Value = beforeValue;
                        });
                }

                // TurnOffFreeLoanMachine is called with (true, false) for every pasted stack
                // except a BranchStackEntity.
                if (!(target.Stack is BranchStackEntity))
                {
                    // NOTE: Anchorフラグを外す
                    this.TurnOffFreeLoanMachine(target.Stack.StackId, true, false);
                }

                // Each pasted node's branch is recalculated bottom-up before the upper levels:
                // CalculateLower, then AggregateLower, then CalculateUpper. It is then evaluated
                // with the second argument true, where the calls above pass false.
                UndoRedo.UndoRedo.AddUndo (
                    () =>
                    {
                        this.CalculateLower(target.Stack.StackId, false);
                        this.AggregateLower(target.Stack.StackId);
                        this.CalculateUpper(target.Stack.StackId, false);
                        this.EvaluateUpperErrors(target.Stack.StackId, true, false);
                    },
                    () =>
                    {
                    });
            }

            // Returns the nodes the move produced, in the order the move delegate returned their
            // ids.
            return changedStackNodes;
        }
    
        /// <summary>
        /// The flat index at which a node goes: under a parent, right after the parent's last
        /// descendant; otherwise at the end.
        /// </summary>
        private int ConvertToIndex(StackNodeEntity node, bool underParent, StackIdElement parentId)
        {
            if (!underParent || parentId == null)
            {
                return Construction.StackNodes.Count;
            }
            var parentNode = Construction.StackNodes.GetStackNode(parentId);
            var last = Construction.StackNodes.GetDescendantStackNodes(parentId).Where(x => !ReferenceEquals(x, node))
                .Select(x => Construction.StackNodes.IndexOf(x)).DefaultIfEmpty(Construction.StackNodes.IndexOf(parentNode)).Max();
            return last + 1;
        }

        /// <summary>Makes views of a node and of its parent re-read them.</summary>
        private void UpdateParentStackNode(StackNodeEntity node)
        {
            var parentNode = Construction.StackNodes.GetStackNode(node.ParentStackId);
            if (parentNode != null)
            {
                parentNode.Path = parentNode.Path;
            }
            node.Path = node.Path;
        }

        /// <summary>Puts a node at a flat index.</summary>
        private void MoveSub(StackNodeEntity node, int index)
        {
            Construction.StackNodes.Move(node, new[] { index });
        }

        /// <summary>Makes views of a node and of its descendants re-read them.</summary>
        private void PathRefresh(StackNodeEntity node)
        {
            node.Path = node.Path;
            foreach (var descendant in Construction.StackNodes.GetDescendantStackNodes(node.Stack.StackId))
            {
                descendant.Path = descendant.Path;
            }
        }
}
}
