/*
 * Describes one operation on the row tree for a given view type: creation, addition or removal.
 * The base class decides whether a row shows child rows in that view. The creation info also holds
 * a list of ancestor ids that is popped one at a time. The addition info computes where a new row
 * goes among its siblings, and the removal info picks the row to select once a row is gone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public abstract class RowOperationInfo
    {
        public TargetViewType TargetViewType { get; }

        protected RowOperationInfo(TargetViewType targetViewType)
        {
            TargetViewType = targetViewType;
        }

        #region 表示階層

        /// <summary>
        /// Home hides children only under construction-package stacks, and the hierarchical view
        /// applies level rules. The classification view always shows children, while None or any
        /// other type shows none.
        /// </summary>
        protected bool IsVisibleChildrenLocal(BaseStackNodeViewModel current, TargetViewType targetViewType)
        {
            return targetViewType switch
            {
                TargetViewType.Home => IsAffectableToLowerOfHome(current),
                TargetViewType.Hierarchical => IsAffectableToLowerOfHierarchical(current),
                TargetViewType.Classification => true,// 内訳表一個しかない。
                _ => false
            };
        }

        /// <summary>
        /// ホーム画面においてcurrentの表示階層に直属した子があるか
        /// </summary>
        private bool IsAffectableToLowerOfHome(BaseStackNodeViewModel current)
        {
            return !(current.Stack is IConstructionPackageStackCore);
        }

        /// <summary>
        /// 階層図において現在子を受け持つ表示を受け持っているかどうかを判定する。
        /// </summary>
        private bool IsAffectableToLowerOfHierarchical(BaseStackNodeViewModel current)
        {
            // In this view the root always shows children, and any row other than a classification
            // row never does.
            if (current is RootStackNodeViewModel)
            {
                return true;
            }

            if (!(current is ClassificationStackNodeViewModel classification))
            {
                return false;
            }

            // Children show only while the level is below the fix level, the summary is blank and
            // the row is not a lower classification. With fix level 3, a level-2 row with a blank
            // summary shows children; the same row at level 3 does not.
            return classification.RpLevel.Value < CoreContext.Construction.StackFixLevel.Value &&
                   string.IsNullOrWhiteSpace(classification.RpSummary.Value) &&
                   !classification.RpIsLowerClassification.Value;
        }

        #endregion
    }

    public class RowCreationInfo : RowOperationInfo
    {
        /// <summary>
        /// Ancestor ids of the end stack; Pop takes them from the tail.
        /// </summary>
        private List<StackIdElement> CreateTargetList { get; } = new List<StackIdElement>();

        public RowCreationInfo(TargetViewType targetViewType) : base(targetViewType)
        {
        }

        /// <summary>
        /// Valid only for the classification view. Both ids are required, and top must be among the
        /// ancestors of end.
        /// </summary>
        public RowCreationInfo(TargetViewType targetViewType, StackIdElement top, StackIdElement end) : base(targetViewType)
        {
            if (targetViewType != TargetViewType.Classification)
            {
                throw new Exception("内訳形式用のコンストラクタです。");
            }

            if (top == null || end == null)
            {
                throw new ArgumentNullException();
            }

            // 作成ターゲットbaseStackNodeを積む。
            CreateTargetList.AddRange(
                CoreContext.Construction.StackNodes.GetAncestorStackNodes(end).ToArray()
                    .Select(x => x.Stack.StackId));

            if (!CreateTargetList.Any(x => x.Value == top.Value))
            {
                throw new Exception("指定末端階層stackの上位に、指定最上層stackがありません。");
            }

            // Pops from the tail up to and including top. For the list [a, b, top, c], c and top
            // are popped and [a, b] remain, so the next Pop returns b.
            StackIdElement temporary;
            do
            {
                // 開始地点は格納しない。
                temporary = Pop();
            }
            while (temporary != null && temporary.Value != top.Value);

        }

        /// <summary>
        /// 作成ターゲットstackNodeを順次ポップする。
        /// </summary>
        public StackIdElement Pop()
        {
            // Returns null once the list is empty.
            var stackNode = CreateTargetList.LastOrDefault();
            if (stackNode != null)
            {
                CreateTargetList.Remove(stackNode);
                return stackNode;
            }

            return null;
        }

        public bool IsVisibleChildren(BaseStackNodeViewModel current)
        {
            return IsVisibleChildrenLocal(current, TargetViewType);
        }
    }

    public class RowAdditionInfo : RowOperationInfo
    {
        public IStackNode OperationTarget { get; }

        public RowAdditionInfo(TargetViewType targetViewType, IStackNode addTargetStackNode) : base(targetViewType)
        {
            OperationTarget = addTargetStackNode ?? throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Takes the view type as an argument, so a caller can test a row against a view other than
        /// the one stored in the info.
        /// </summary>
        public bool IsVisibleChildren(BaseStackNodeViewModel current, TargetViewType targetViewType)
        {
            return IsVisibleChildrenLocal(current, targetViewType);
        }

        /// <summary>
        /// Gives the added stack's index among its parent's child stacks in the model; for children
        /// [X, Y, Z] and target Y it is 1. Single throws if the stack is not among them or appears
        /// twice.
        /// </summary>
        public int GetAddTargetIndex()
        {
            return CoreContext.Construction.StackNodes.GetChildStacks(OperationTarget.ParentStackId)
                .Select((c, i) => (c, i)).Single(x => x.c.StackId.Value == OperationTarget.Stack.StackId.Value).i;
        }
    }

    public class RowRemoveInfo : RowOperationInfo
    {
        public IStackNode OperationTarget { get; }

        public RowRemoveInfo(TargetViewType targetViewType, IStackNode removeTargetStackNode) : base(targetViewType)
        {
            OperationTarget = removeTargetStackNode ?? throw new System.ArgumentNullException();
        }

        /// <summary>
        /// Picks the sibling before the removed row, else the one after it, else the parent. With
        /// children [A, B, C], removing B gives A and removing A gives B. Removing an only child,
        /// or a stack that is not found (index -1), gives the parent.
        /// </summary>
        public BaseStackNodeViewModel GetNextCurrentWhenRemoved(BaseStackNodeViewModel parent, IEnumerable<BaseStackNodeViewModel> children)
        {
            // この時点ではCollectionChangedイベントの途中。
            var index = children.Select(x => x.Stack).ToList().IndexOf(OperationTarget.Stack);
            return index > 0
                ? children.ElementAt(index - 1) :
             index == 0 && children.Count() > 1
                ? children.ElementAt(index + 1)
                : parent;
        }
    }
}
