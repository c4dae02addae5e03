/*
 * Carries what a row operation needs for a given report view type. It also decides, through one
 * shared rule, whether a row's children are generated. The creation info holds an optional path of
 * stack IDs that Pop hands out for the classification view. The addition info finds where a new
 * node sits among its siblings. The removal info picks which row becomes current after a removal.
 * All three read the construction from the report core context.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Pages.ReportStack.Common
{
    public abstract class ReportRowOperationInfo
    {
        /// <summary>
        /// 作成対象
        /// </summary>
        public ReportStackTargetViewType TargetViewType { get; }

        protected ReportRowOperationInfo(ReportStackTargetViewType targetViewType)
        {
            this.TargetViewType = targetViewType;
        }

        #region protected

        /// <summary>
        /// 子行作成するかどうか
        /// </summary>
        /// <param name="current"></param>
        /// <param name="targetViewType"></param>
        /// <returns></returns>
        protected bool IsVisibleChildrenLocal(BaseStackNodeViewModel current, ReportStackTargetViewType targetViewType)
        {
            // Children are always generated for the classification view, depend on the row for the
            // hierarchical view, and are never generated for any other view type.
            return targetViewType switch
            {
                ReportStackTargetViewType.ReportHierarchical => this.IsAffectableToLowerOfHierarchical(current),
                ReportStackTargetViewType.ReportClassification => true,
                _ => false,
            };
        }

        /// <summary>
        /// 指定行で子行生成を起こすかどうか(階層型)
        /// </summary>
        /// <param name="current"></param>
        /// <returns></returns>
        private bool IsAffectableToLowerOfHierarchical(BaseStackNodeViewModel current)
        {
            if (current is RootStackNodeViewModel)
            {
                return true;
            }
            else if (current is ClassificationStackNodeViewModel c)
            {
                // A classification row opens only while its level is below the construction's
                // fixed level count, its summary is blank, and it is not marked as a lower
                // classification; with a fixed level of 2, a level 1 row with no summary opens but
                // a level 2 row does not.
                return c.RpLevel.Value < Privizo.Core.ReportCoreContext.Construction!.StackFixLevel.Value
                    && string.IsNullOrWhiteSpace(c.RpSummary.Value)
                    && !c.RpIsLowerClassification.Value;
            }
            else
            {
                // Rows that are neither the root nor classification rows never generate children
                // in the hierarchical view.
                return false;
            }
        }

        #endregion
    }

    /// <summary>
    /// 行作成情報クラス
    /// </summary>
    public class ReportRowCreationInfo : ReportRowOperationInfo
    {
        #region フィールド

        /// <summary>
        /// Stack IDs on the path to the displayed stack, handed out from the tail by Pop; empty
        /// when the view-only constructor is used.
        /// </summary>
        private List<StackIdElement> CreateTargetList { get; } = new();

        #endregion

        #region コンストラクタ

        public ReportRowCreationInfo(ReportStackTargetViewType targetViewType) : base(targetViewType)
        {
        }

        public ReportRowCreationInfo(ReportStackTargetViewType targetViewType, StackIdElement top, StackIdElement end) : base(targetViewType)
        {
            // The path form is accepted only for the classification view, and only when top is
            // among the ancestors of end.
            if (targetViewType != ReportStackTargetViewType.ReportClassification)
            {
                throw new Exception("内訳形式用のコンストラクタです。");
            }

            if (top == null || end == null) throw new ArgumentNullException();

            // Filled with the stack IDs of the ancestors of end, in the order
            // GetAncestorStackNodes returns them.
            this.CreateTargetList.AddRange(Privizo.Core.ReportCoreContext.Construction.StackNodes.GetAncestorStackNodes(end).ToArray().Select(x => x.Stack.StackId));

            if (!this.CreateTargetList.Any(x => x.Value == top.Value))
            {
                throw new Exception("指定末端階層stackの上位に、指定最上層stackがありません。");
            }

            // Pops from the tail until top itself is removed, so top and everything after it are
            // dropped; for a list of end, X, top, Y, both Y and top are removed, and later Pop
            // calls return X and then end.
            StackIdElement? s;
            do
            {
                s = Pop();
            } while (s != null && s.Value != top.Value);
        }

        #endregion

        #region メソッド

        public StackIdElement? Pop()
        {
            // Takes the last entry and removes it, so the path is used up from the tail; returns
            // null once it is empty.
            var target = this.CreateTargetList.LastOrDefault();
            if (target != null)
            {
                this.CreateTargetList.Remove(target);
                return target;
            }
            return null;
        }

        public bool IsVisibleChildren(BaseStackNodeViewModel current)
        {
            return this.IsVisibleChildrenLocal(current, this.TargetViewType);
        }

        #endregion
    }

    /// <summary>
    /// 子行追加行作成情報クラス
    /// </summary>
    public class ReportRowAdditionInfo : ReportRowOperationInfo
    {
        #region プロパティ

        /// <summary>
        /// 操作対象
        /// </summary>
        public IStackNode OperationTarget { get; }

        #endregion

        #region コンストラクタ

        public ReportRowAdditionInfo(ReportStackTargetViewType targetViewType, IStackNode addTargetStackNode) : base(targetViewType)
        {
            this.OperationTarget = addTargetStackNode ?? throw new ArgumentNullException();
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 子要素作成するかどうか
        /// </summary>
        /// <param name="current"></param>
        /// <param name="targetViewType"></param>
        /// <returns></returns>
        public bool IsVisibleChildren(BaseStackNodeViewModel current, ReportStackTargetViewType targetViewType)
        {
            return this.IsVisibleChildrenLocal(current, targetViewType);
        }

        /// <summary>
        /// 追加対象位置を探す
        /// </summary>
        /// <returns></returns>
        public int GetAddTargetIndex()
        {
            // Index of the target among the construction's children of its parent; for siblings A,
            // B, C and target B this gives 1. Single throws if the target is missing or appears
            // more than once.
            return Privizo.Core.ReportCoreContext.Construction.StackNodes.GetChildStacks(this.OperationTarget.ParentStackId)
                .Select((c, i) => (c, i))
                .Single(x => x.c.StackId.Value == this.OperationTarget.Stack.StackId.Value)
                .i;
        }

        #endregion
    }

    /// <summary>
    /// 子行削除情報クラス
    /// </summary>
    public class ReportRowRemoveInfo : ReportRowOperationInfo
    {
        #region プロパティ

        /// <summary>
        /// 操作対象
        /// </summary>
        public IStackNode OperationTarget { get; }

        #endregion

        #region コンストラクタ

        public ReportRowRemoveInfo(ReportStackTargetViewType targetViewType, IStackNode removeTargetStackNode) : base(targetViewType)
        {
            this.OperationTarget = removeTargetStackNode ?? throw new ArgumentNullException();
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 削除した後のカレント行
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="children"></param>
        /// <returns></returns>
        public BaseStackNodeViewModel GetNextCurrentWhenRemoved(BaseStackNodeViewModel parent, IEnumerable<BaseStackNodeViewModel> children)
        {
            // The index is found by matching Stack objects, so children must still include the
            // removed row; if it is not found, the index is -1 and the parent is returned.
            var index = children.Select(x => x.Stack).ToList().IndexOf(this.OperationTarget.Stack);

            // The previous sibling wins, then the next one, then the parent: removing B from A, B,
            // C gives A, removing A gives B, and removing the only child gives the parent.
            if (index > 0)
            {
                return children.ElementAt(index - 1);
            }
            else if (index == 0 && children.Count() > 1)
            {
                return children.ElementAt(index + 1);
            }
            else
            {
                return parent;
            }
        }

        #endregion
    }
}
