/*
 * Builds one node of a tree listing the stack entries that could share conditions with a chosen
 * source price-table entry, and recursively builds the nodes below it. The constructor copies
 * display values from the stack, sets the source, linked and different-condition flags, picks an
 * icon, then calls CreateChildTreeItem. That method asks the construction stack tree for child
 * stacks, filters them with IsCheckChildTree and builds one node per survivor by recursing into
 * this constructor. A child is kept only when HasTarget finds a target in it or below it, so the
 * tree is pruned from the leaves up. HasTarget reads RpStackIconType, so each node sets its icon
 * before it builds its own children.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Core;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.StackData;
using Privizo.Function.Common.Model;
using Privizo.Function.ConditionLink.Model.Manager;
using Privizo.Types;
using static Privizo.Types.StatusType;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Privizo.Common.Utility;

namespace Privizo.Function.ConditionLink.ViewModel
{
    /// <summary>
    /// Each node holds a reference to its parent and owns its list of kept children, so a tree is
    /// built by constructing a single top node.
    /// </summary>
    public class ConditionLinkTreeItemViewModel : BindableBase
    {
        #region 親TreeItem

        /// <summary>
        /// 親
        /// </summary>
        public ConditionLinkTreeItemViewModel Parent { get; }
        #endregion

        #region 子TreeItem
        /// <summary>
        /// 子TreeItem
        /// </summary>
        public ObservableCollection<ConditionLinkTreeItemViewModel> ObChildTreeItems { get; } = new ObservableCollection<ConditionLinkTreeItemViewModel>();

        #endregion

        #region 展開状態
        /// <summary>
        /// 展開状態
        /// </summary>
        public ReactiveProperty<bool> RpIsExpanded { get; } = new ReactiveProperty<bool>(false);

        #endregion 

        #region 連動分調べのソースかどうかを保持
        /// <summary>
        /// 連動分調べのソースかどうかを保持
        /// </summary>
        public ReactiveProperty<bool> RpIsConditionLinkSource { get; } = new ReactiveProperty<bool>(false);
        #endregion

        #region 連動先かどうかと、既に含まれているか
        /// <summary>
        /// 連動先かどうかと、既に含まれているか
        /// </summary>
        public ReactiveProperty<bool> RpHasLinkSource { get; } = new ReactiveProperty<bool>(false);
        #endregion

        #region 既に連動されているかどうか
        /// <summary>
        /// 既に連動されているかどうか
        /// </summary>
        public ReactiveProperty<bool> RpIsConditioLinked { get; } = new ReactiveProperty<bool>(false);
        #endregion

        #region もとと条件が違う項目
        /// <summary>
        /// もとと条件が違う項目
        /// </summary>
        public ReactiveProperty<bool> RpIsDifferentCondition { get; } = new ReactiveProperty<bool>(false);
        #endregion

        /// <summary>
        /// エラー種別
        /// </summary>
        public ReactiveProperty<EnumStatusType> RpErrorType { get; } = new ReactiveProperty<EnumStatusType>();

        #region 階層アイコン
        /// <summary>
        /// 階層アイコン
        /// </summary>
        public ReactiveProperty<StackIconType> RpStackIconType { get; } = new ReactiveProperty<StackIconType>();
        #endregion

        #region 工区表示名
        /// <summary>
        /// 工区表示名
        /// </summary>
        public ReactiveProperty<string> RpPriceTableDisplayName { get; } = new ReactiveProperty<string>();
        #endregion

        #region 名称
        /// <summary>
        /// 名称
        /// </summary>
        public ReactiveProperty<string> RpName { get; } = new ReactiveProperty<string>();

        #endregion

        #region 規格
        /// <summary>
        /// 規格
        /// </summary>
        public ReactiveProperty<string> RpStandardName { get; } = new ReactiveProperty<string>();

        #endregion

        #region ToolTipで表示する文字列
        /// <summary>
        /// ToolTipで表示する文字列
        /// </summary>
        public ReactiveProperty<string> RpToolTipText { get; } = new ReactiveProperty<string>();

        #endregion
        #region StackIdElement
        /// <summary>
        /// Identifies the stack this node shows, and is the key CreateChildTreeItem passes to
        /// GetChildStacks.
        /// </summary>
        public StackIdElement StackId { get; }

        #endregion

        #region StackIdElement
        /// <summary>
        /// Copied from the source stack only when this node is a non-original price-table entry;
        /// for every other node it stays null.
        /// </summary>
        public StackIdElement ConditionLinkStackId { get; private set; }

        #endregion
        #region 表示用コード項目
        /// <summary>
        /// Holds the display, sub and notation codes, and its string form is the code part of the
        /// target tooltip.
        /// </summary>
        public DisplayCodeDataModelEx DisplayCodeDataEx { get; private set; }
        #endregion

        #region ctor
        /// <summary>
        /// ctor
        /// </summary>
        public ConditionLinkTreeItemViewModel(StackEntity stack, PriceTableStackEntity sourceStack, ConditionLinkTreeItemViewModel parent = null)
        {
            Parent = parent;
            StackId = stack.StackId;
            PriceTableStackEntity target = null;
            // A node is the source when its stack id value equals the source's. The flag then
            // keeps the source from counting as "has link source" or "different condition".
            RpIsConditionLinkSource.Value = StackId.Value == sourceStack.StackId.Value;

            // Only price-table entries that are not original price tables become targets.
            // Classifications and original entries leave target null and all link flags false.
            if(stack is PriceTableStackEntity priceTableStack)
            {
                if (!priceTableStack.StackType.Value.IsOriginalPriceTable())
                {
                    target = priceTableStack;
                    ConditionLinkStackId = sourceStack.ConditionLinkStackId;
                    // Example: a non-source entry for which IsConditionLink returns true gets both
                    // HasLinkSource and IsConditioLinked; the source itself gets only
                    // IsConditioLinked.
                    RpHasLinkSource.Value = !RpIsConditionLinkSource.Value && target.IsConditionLink();
                    RpIsConditioLinked.Value = RpIsConditionLinkSource.Value || target.IsConditionLink();
                }
            }


            // Sets the error, warning or normal status icon from the stack's status list before
            // any display values are copied.
            UpdateStatus(stack);

            // Only yardstick and machine-operation stacks carry a price table type. Every other
            // stack falls back to PriceTableType.Default.
            var priceTableType = stack is IYardstickStackCore yardstickStack
                ? yardstickStack.PriceTableType.Value
                : stack is IMachineOperationStackCore machineOperationStack
                ? machineOperationStack.PriceTableType.Value
                : PriceTableType.Default;
            // When the type equals the enum's default value, the display name is empty rather than
            // a display string.
            RpPriceTableDisplayName.Value = priceTableType == default(PriceTableType) ? string.Empty : priceTableType.GetDisplayName();
            DisplayCodeDataEx = new DisplayCodeDataModelEx() { DisplayCode = stack.DisplayCode.Value, DisplaySubCode = stack.DisplaySubCode.Value, NotationCode = stack.NotationCode.Value };
            RpName.Value = stack.Name.Value;
            RpStandardName.Value = stack.StandardName.Value;

            // Targets get a tooltip showing the code and the spec, with "-" when the spec is null
            // or empty. All other nodes just repeat the name.
            if (target != null)
            {
                var impossibleStandardName = string.IsNullOrEmpty(RpStandardName.Value);
                RpToolTipText.Value = $"[コード]:{DisplayCodeDataEx}　[規格]:{(impossibleStandardName ? "-" : RpStandardName.Value)}";
                // The condition comparison runs only for targets that are not the source, so the
                // source is never marked as different.
                RpIsDifferentCondition.Value = !RpIsConditionLinkSource.Value && ConditionDifferentChecker.IsDifferentConditions(sourceStack.Condition, target.Condition);
            }
            else
            {
                RpToolTipText.Value = RpName.Value;
            }

            // A classification with no parent gets Classification0. A nested classification gets
            // Classification2 when IsLowerClassification is set, otherwise Classification1. The
            // other stack types map one to one, and any unlisted type gets None.
            RpStackIconType.Value =
                    parent == null && stack.StackType.Value == StackType.Classification
                    ? StackIconType.Classification0
                    : stack.StackType.Value == StackType.Classification
                    ? (stack as ClassificationStackEntity).IsLowerClassification.Value
                    ? StackIconType.Classification2
                    : StackIconType.Classification1
                    : stack.StackType.Value == StackType.Yardstick
                    ? StackIconType.Yardstick
                    : stack.StackType.Value == StackType.MachineOperation
                    ? StackIconType.MachineOperation
                    : stack.StackType.Value == StackType.ConstructionPackage
                    ? StackIconType.ConstructionPackage
                    : stack.StackType.Value == StackType.SpecialYardstick
                    ? StackIconType.SpecialYardstick
                    : stack.StackType.Value == StackType.SpecialMachineOperation
                    ? StackIconType.SpecialMachineOperation
                    : stack.StackType.Value == StackType.OriginalYardstick
                    ? StackIconType.OriginalYardstick
                    : stack.StackType.Value == StackType.OriginalMachineOperation
                    ? StackIconType.OriginalMachineOperation
                    : StackIconType.None;

            // Runs after every display value is set, and recurses once per tree level until no
            // child stack passes IsCheckChildTree.
            CreateChildTreeItem(sourceStack);

            // Nodes open expanded whenever at least one child survived pruning, so a whole tree
            // with targets opens fully.
            RpIsExpanded.Value = ObChildTreeItems.Any();

        }
        #endregion

        #region ステータスアイコン更新

        /// <summary>
        /// Error takes priority over Warning. Non-target stacks, and targets with neither, end up
        /// Normal.
        /// </summary>
        private void UpdateStatus(StackEntity stack)
        {
            if (stack is PriceTableStackEntity &&                       // 工区の場合
                !stack.StackType.Value.IsOriginalPriceTable())          // かつ 原工区ではない場合
            {
                if (stack.Status.Any(x => x.StatusType.Value == EnumStatusType.Error))
                {
                    RpErrorType.Value = EnumStatusType.Error;
                    return;
                }
                else if (stack.Status.Any(x => x.StatusType.Value == EnumStatusType.Warning))
                {
                    RpErrorType.Value = EnumStatusType.Warning;
                    return;
                }
            }
            RpErrorType.Value = EnumStatusType.Normal;
        }

        #endregion


        /// <summary>
        /// 子階層を調べ、対象を持つ子TreeItemを生成して登録する。
        /// </summary>
        private void CreateChildTreeItem(PriceTableStackEntity sourceStack)
        {
            // The query is deferred. Child view models, each with its own subtree, are created
            // only when the next line enumerates it.
            var tree = CoreContext.StackManager.Construction.StackNodes.GetChildStacks(StackId)

                // 並び順順に一つづつ確認
                .Where(x => IsCheckChildTree(x, sourceStack))
                .OfType<StackEntity>()
                .Select(x => new ConditionLinkTreeItemViewModel(x, sourceStack, this));
            // Each child is built and then tested, so a child subtree with no target is built in
            // full and then dropped.
            ObChildTreeItems.AddRange(tree.Where(x => x.HasTarget()));
        }

        /// <summary>
        /// Decides whether a top-level node is kept. Special and original yardstick or
        /// machine-operation nodes need a target below them. Special or original construction
        /// packages and None are always rejected. Classifications and plain yardstick,
        /// machine-operation or construction-package nodes are accepted without a check.
        /// </summary>
        public bool CheckLevel0Item()
        {
            switch (RpStackIconType.Value)
            {
                case StackIconType.SpecialYardstick: return HasTarget();
                case StackIconType.SpecialMachineOperation: return HasTarget();
                case StackIconType.SpecialConstructionPackage: return false;
                case StackIconType.OriginalYardstick: return HasTarget();
                case StackIconType.OriginalMachineOperation: return HasTarget();
                case StackIconType.OriginalConstructionPackage: return false;
                case StackIconType.None: return false;
            }
            return true;
        }

        /// <summary>
        /// Plain yardstick, machine-operation and construction-package nodes are targets in
        /// themselves. Every other icon, None included, falls through to the child search.
        /// </summary>
        private bool HasTarget()
        {
            switch (RpStackIconType.Value)
            {
                case StackIconType.Classification0:
                case StackIconType.Classification1:
                case StackIconType.Classification2:
                case StackIconType.SpecialYardstick:
                case StackIconType.SpecialMachineOperation:
                case StackIconType.OriginalYardstick:
                case StackIconType.OriginalMachineOperation:
                    break;
                case StackIconType.Yardstick:
                case StackIconType.MachineOperation:
                case StackIconType.ConstructionPackage:
                    return true;
            }
            // Children were only added after passing HasTarget, so this returns true as soon as
            // any child exists. For example, a classification holding one yardstick node returns
            // true.
            foreach (var item in ObChildTreeItems)
            {
                if (item.HasTarget()) return true;
            }

            return false;
        }

        #region 子階層を持つかどうかの判別
        /// <summary>
        /// Decides which child stacks are visited at all. Non-branch stacks are never visited.
        /// Branch stacks that are not price tables are visited only when they are classifications,
        /// special yardsticks or special machine operations.
        /// </summary>
        public static bool IsCheckChildTree(BaseStackEntity stack, PriceTableStackEntity sourceStack)
        {
            if (!(stack is BranchStackEntity branch)) return false;
            if (!(branch is PriceTableStackEntity priceTable))
            {
                switch (branch.StackType.Value)
                {
                    case StackType.Classification:
                    case StackType.SpecialYardstick:
                    case StackType.SpecialMachineOperation:
                        return true;
                }
                return false;
            }

            switch (priceTable.StackType.Value)
            {
                // A price-table child of the same kind as the source must carry the same code and
                // pass IsCheckEnableLink. If the source is of a different kind, it falls through
                // to false.
                case StackType.Yardstick:
                    if (sourceStack is IYardstickStack sourceYardstickStack
                        && priceTable is IYardstickStack itemYardstickStack)
                    {
                        // Example: a yardstick child with the source's yardstick code that is a
                        // root price table and not linked is visited. The same child linked under
                        // a different link id is skipped.
                        return itemYardstickStack.YardstickCode.Value == sourceYardstickStack.YardstickCode.Value && IsCheckEnableLink(priceTable);
                    }
                    break;
                case StackType.MachineOperation:
                    if (sourceStack is IMachineOperationStack sourceMachineOperationStack
                        && priceTable is IMachineOperationStack itemMachineOperationStack)
                    {
                        return itemMachineOperationStack.MachineOperationCode.Value == sourceMachineOperationStack.MachineOperationCode.Value && IsCheckEnableLink(priceTable);
                    }
                    break;
                case StackType.ConstructionPackage:
                    if (sourceStack is IConstructionPackageStack sourceConstructionPackageStack
                        && priceTable is IConstructionPackageStack itemConstructionPackageStack)
                    {
                        return itemConstructionPackageStack.ConstructionPackageCode.Value == sourceConstructionPackageStack.ConstructionPackageCode.Value && IsCheckEnableLink(priceTable);
                    }
                    break;
                // Original yardstick and machine-operation entries are always visited, with no
                // code or link check.
                case StackType.OriginalYardstick:
                    return true;
                case StackType.OriginalMachineOperation:
                    return true;
                case StackType.OriginalConstructionPackage:
                default:
                    return false;
            }
            return false;

            bool IsCheckEnableLink(PriceTableStackEntity check)
            {
                // Requires a root price table that is either not linked, or linked with the same
                // link id as the source.
                return check.IsRootPriceTable.Value && (!check.IsConditionLink() || sourceStack.ConditionLinkStackId.Value == check.ConditionLinkStackId.Value);
            }
        }

        #endregion
    }
}
