/*
 * Replaces an edited stack node, and the ancestors its edit affects, with specialised copies; all
 * of this work happens inside the constructor. The constructor finds the node in either the report
 * construction or the normal one. When the quantity changed, it registers the clearing of quantity
 * corrections with UndoRedo. It then walks from the node toward the root, collecting (stack ID,
 * reason) pairs; only the first pair keeps the caller's reason, and every ancestor is treated as
 * Effect. CreateSpecialStack rebuilds each pair as a clone of the special type with reset
 * corrections, inheritance, expense aggregates, sundry flags and source values. The stack manager
 * then swaps the clone in under the same ID.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Privizo.Common;
using Privizo.Common.Utility;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Master.ExpenseKindAggregates;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Inheritences;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Core.UndoRedo;
using Privizo.Function.ConditionLink.Model.Manager;
using Privizo.Model.Corrections.Utilities;
using Privizo.Types;

namespace Privizo.Model.DocumentRegistration
{
    /// <summary>
    /// Does all of its work once, in the constructor, so an instance is only a record of what was
    /// replaced. Callers read ReplaceRootStackId and ReplacedStackIds afterwards; nothing is
    /// re-run.
    /// </summary>
    public class SpecialNodeReplacer
    {
        /// <summary>
        /// 表示モードを取る。 trueの場合、表示工事を使う。
        /// </summary>
        private bool IsReport;

        /// <summary>
        /// A fresh StackIdElement built from the caller's ID value, so later changes to the
        /// caller's element do not affect it.
        /// </summary>
        public StackIdElement TargetStackId { get; private set; }

        /// <summary>
        /// Null when the ID is not found or the stack type is not one GetTargetStackNode accepts;
        /// every later step then returns early and nothing is replaced.
        /// </summary>
        public StackNodeEntity TargetStackNode { get; private set; }

        /// <summary>
        /// The construction's displayed stack ID, captured when the constructor runs. It is
        /// captured even when TargetStackNode is null.
        /// </summary>
        public StackIdElement TargetDisplayStackId { get; private set; }

        /// <summary>
        /// 特化理由
        /// </summary>
        public SpecialStackReplaceReasonType Reason { get; private set; }

        /// <summary>
        /// 再登録の起点になる代価情報のスタックID。
        /// </summary>
        public StackIdElement ReplaceRootStackId { get; private set; }

        /// <summary>
        /// The value shown before the edit, never null because a null argument becomes an empty
        /// string. The undo actions in RestoreOriginalValue write it back into the edited field.
        /// </summary>
        public string BeforeValue { get; private set; }

        /// <summary>
        /// Stack IDs returned by the stack manager for each replacement, ordered from the edited
        /// node upward. Empty when nothing qualified.
        /// </summary>
        public IEnumerable<StackIdElement> ReplacedStackIds { get; private set; }

        /// <summary>
        /// 表示工事か否かで、工事を切り替える。
        /// </summary>
        private ConstructionEntity Construction
        {
            // The same choice between report and normal construction is made by StackManager
            // below. Most lookups in this class go through these two properties.
            get
            {
                if (IsReport)
                {
                    return App.RpReportConstructionManager.Value.Construction;
                }
                else
                {
                    return CoreContext.Construction;
                }
            }
        }

        private StackManager StackManager
        {
            get => IsReport ? App.RpReportConstructionManager.Value.StackManager : CoreContext.StackManager;
        }

        /// <summary>
        /// 特化処理（YS化、MO化、必要なら補正削除も含む)
        /// </summary>
        /// <param name="targetStackId">特化する対象のスタックID</param>
        public SpecialNodeReplacer(StackIdElement targetStackId, bool isReport = false)
            : this(targetStackId, SpecialStackReplaceReasonType.Effect, null, isReport)
        {
        }

        /// <summary>
        /// 特化理由付き特化処理。
        /// 特化理由によって解釈が変わるので、特に指定の理由がなければこのコンストラクタを使用すること。
        /// </summary>
        /// <param name="targetStackId">特化する対象のスタックID</param>
        /// <param name="replaceReason">この特化処理が発生した際の理由</param>
        public SpecialNodeReplacer(StackIdElement targetStackId, SpecialStackReplaceReasonType replaceReason, string beforeValue, bool isReport)
        {
            // Rejects a null ID before any state is set.
            if (targetStackId == null) throw new ArgumentNullException();

            // IsReport and Reason must be assigned before GetTargetStackNode runs, because node
            // lookup goes through Construction and a SpecialConstructionPackage node is accepted
            // only when Reason is UnitPriceChanged.
            this.IsReport = isReport;

            this.Reason = replaceReason;

            this.TargetStackId = new StackIdElement(targetStackId.Value);
            // Resolves and filters the node once; TurnOffCorrection, GetEndTargetStackNode and
            // ReplaceToSpecialStack all rely on this cached value.
            this.TargetStackNode = GetTargetStackNode(this.TargetStackId);

            this.TargetDisplayStackId = new StackIdElement(this.Construction.RpDisplayStackId.Value.Value);

            this.BeforeValue = beforeValue ?? string.Empty;

            // 補正設定を変更しないと、特化する名前がおかしくなる。
            this.TurnOffCorrection();

            // Runs after TurnOffCorrection, so the correction changes are registered before
            // CreateSpecialStack clones the stack.
            this.ReplacedStackIds = this.ReplaceToSpecialStack();
        }

        private IEnumerable<StackIdElement> ReplaceToSpecialStack()
        {
            // An unsupported or missing node ends here with an empty result, leaving
            // ReplaceRootStackId null.
            if (this.TargetStackNode == null)
            {
                return Enumerable.Empty<StackIdElement>();
            }

            // Pairs are ordered from the deepest node upward, and each entry carries its own
            // reason.
            var replacementTargetList = GetReplaceTargetList();

            if (replacementTargetList.Count() == 0)
            {
                return Enumerable.Empty<StackIdElement>();
            }

            // The first pair is the lowest replaced node, not the topmost ancestor.
            this.ReplaceRootStackId = replacementTargetList.First().Item1;

            var replacedStackIds = new List<StackIdElement>();
            // Replacement runs bottom-up, so each ancestor is cloned only after its children have
            // already been swapped for their special copies.
            foreach (var replacementTargetPair in replacementTargetList)
            {
                var replacedStackId = ReplaceNode(replacementTargetPair.Item1, replacementTargetPair.Item2);
                replacedStackIds.Add(replacedStackId);
            }

            return replacedStackIds;
        }

        /// <summary>
        /// Acts only for QuantityChanged on a StackEntity node; every other reason or stack kind
        /// leaves corrections untouched.
        /// </summary>
        private void TurnOffCorrection()
        {
            if (this.TargetStackNode == null) return;
            if (!(this.TargetStackNode.Stack is StackEntity stack)) return;

            if (Reason == SpecialStackReplaceReasonType.QuantityChanged)
            {
                // Takes a cloned snapshot of the quantity-target corrections before anything
                // changes, so the restoring action can copy back their original IsFixedByContext
                // and IsSelected values.
                var beforeTargetCorrections = (stack.Corrections != null)
                    ?
                    stack.Corrections
                         .Where(x => x.CorrectionTarget.Value == CorrectionTargetType.Quantity)
                         .Clone()
                    :
                    Enumerable.Empty<CorrectionEntity>();


                // 数量補正を掛けない
                UndoRedo.AddUndo(
                    redo: () =>
                    {
                        // Re-reads the corrections when the action runs, instead of using the
                        // snapshot, so it changes whatever correction objects the stack holds at
                        // that moment.
                        var targetCorrections = (stack.Corrections != null)
                            ?
                            stack.Corrections
                                 .Where(x => x.CorrectionTarget.Value == CorrectionTargetType.Quantity)
                                .ToArray()
                            :
                            Enumerable.Empty<CorrectionEntity>();       

                        foreach (var targetCorrection in targetCorrections)
                        {
                            // 通常の補正チェックも外す
                            targetCorrection.IsFixedByContext.Value = false;
                            targetCorrection.IsSelected.Value = false;
                        }
                    },
                    undo: () =>
                    {
                        // Matches each snapshot entry to the current correction by CorrectionCode,
                        // then copies back both flags.
                        foreach (var beforeTargetCorrection in beforeTargetCorrections)
                        {
                            var nextTargetCorrections = stack.Corrections.First(x => x.CorrectionCode.Value == beforeTargetCorrection.CorrectionCode.Value);
                            // 通常の補正チェックに戻す
                            nextTargetCorrections.IsFixedByContext.Value = beforeTargetCorrection.IsFixedByContext.Value;
                            nextTargetCorrections.IsSelected.Value = beforeTargetCorrection.IsSelected.Value;
                        }
                    },
                    reason: AddUndoStackReasonType.Correction);
            }
        }

        /// <summary>
        /// 大元のスタックノードを取得する。
        /// </summary>
        /// <param name="stackId">大元のスタックID</param>
        /// <returns>大元のスタックノード</returns>
        private StackNodeEntity GetTargetStackNode(StackIdElement stackId)
        {
            // Looks the node up in whichever construction Construction selects, then admits only
            // stack types that can be specialised.
            var retval = Construction.StackNodes.GetStackNode(stackId);

            if (retval == null) return null;

            switch (retval.Stack.StackType.Value)
            {
                // These types, including Unknown (free-form input) and SundryExpense, are accepted
                // as they are.
                case StackType.BasicUnitPrice:
                case StackType.OriginalBasicUnitPrice:
                case StackType.RegistrationBasicUnitPrice:
                case StackType.Yardstick:
                case StackType.OriginalYardstick:
                case StackType.MachineOperation:
                case StackType.OriginalMachineOperation:
                case StackType.ConstructionPackage:
                case StackType.OriginalConstructionPackage:
                case StackType.SundryExpense:
                case StackType.Unknown:
                    return retval;

                // Only the estimate-area unit price variant of a package detail can be
                // re-specialised; other detail stacks yield null.
                case StackType.ConstructionPackageDetails:
                    if (retval.Stack is ConstructionPackageDetailEstimateAreaUnitPriceStackEntity)
                    {
                        return retval;
                    }
                    else
                    {
                        return null;
                    }

                case StackType.SpecialConstructionPackage:
                    // 単価ボタン押下時のみ再特化可能
                    if (Reason == SpecialStackReplaceReasonType.UnitPriceChanged)
                    {
                        return retval;
                    }
                    else
                    {
                        return null;
                    }

                default:
                    return null;
            }

        }

        /// <summary>
        /// 特化対象となるスタックID一覧と、その特化理由を取得する。
        /// </summary>
        /// <returns>特化対象一覧</returns>
        private IEnumerable<(StackIdElement, SpecialStackReplaceReasonType)> GetReplaceTargetList()
        {
            // Walks upward from the end target node. The reason starts as the caller's reason and
            // becomes Effect after the first step, because a change below affects every ancestor.
            // For example, a unit price edit on a standard-price basic unit price under a
            // Yardstick under the root yields [(BUP, UnitPriceChanged), (Yardstick, Effect)], and
            // the walk stops at the root.
            var retval = new List<(StackIdElement, SpecialStackReplaceReasonType)>();

            var targetReplaceReason = Reason;

            // For an estimate-area detail target, the walk starts at its first child rather than
            // at the detail itself.
            var currentTargetNode = GetEndTargetStackNode();

            if (currentTargetNode == null) return retval.ToArray();

            while (true)
            {
                // ルートに到達で終了
                if (currentTargetNode.Stack is RootStackEntity)
                {
                    return retval.ToArray();
                }

                // 現在見ているノードの、親スタックを取得する。
                var parentNode = Construction.StackNodes.GetStackNode(currentTargetNode.ParentStackId);

                // 見ているノードを起点に処理する。
                switch (currentTargetNode.Stack.StackType.Value)
                {
                    #region 代価登録

                    case StackType.BasicUnitPrice:
                    case StackType.OriginalBasicUnitPrice:
                    case StackType.RegistrationBasicUnitPrice:
                        switch (targetReplaceReason)
                        {
                            case SpecialStackReplaceReasonType.Operation:
                            case SpecialStackReplaceReasonType.Effect:
                                retval.Add((new StackIdElement(currentTargetNode.Stack.StackId.Value), targetReplaceReason));
                                break;

                            case SpecialStackReplaceReasonType.UnitPriceChanged:
                                // A unit price change requires a BasicUnitPriceStackEntity; any
                                // other stack of these types throws InvalidCastException.
                                var basicUnitPriceTypeForTarget = (currentTargetNode.Stack as BasicUnitPriceStackEntity)?.UnitPriceType.Value
                                    ?? throw new InvalidCastException();

                                switch (basicUnitPriceTypeForTarget)
                                {
                                    case UnitPriceType.StandardUnitPrice:
                                        retval.Add((new StackIdElement(currentTargetNode.Stack.StackId.Value), targetReplaceReason));
                                        break;

                                    // An estimated unit price stops the walk without adding the
                                    // node. If it is the edited node itself, nothing is replaced.
                                    case UnitPriceType.EstimatedUnitPrice:
                                        return retval.ToArray();

                                    default:
                                        throw new NotSupportedException();
                                }
                                break;

                            // A quantity change does not replace the edited row itself. The walk
                            // climbs only when the parent is one of the four plain specialisable
                            // types; otherwise it ends. For example, a quantity edit under an
                            // OriginalYardstick parent gives an empty list.
                            case SpecialStackReplaceReasonType.QuantityChanged:
                                if (!IsSpecializableStack(parentNode.Stack))
                                {
                                    return retval.ToArray();
                                }
                                break;
                        }
                        break;

                    #endregion

                    #region 歩掛、機械損料、建設機械損料、工事費一式

                    case StackType.Yardstick:
                    case StackType.OriginalYardstick:
                    case StackType.MachineOperation:
                    case StackType.OriginalMachineOperation:
                    case StackType.ConstructionPackage:
                    case StackType.OriginalConstructionPackage:
                        // Under QuantityChanged these rows are not added, and the same parent
                        // check decides whether to keep climbing. Every other reason adds the row
                        // and continues upward.
                        if (targetReplaceReason == SpecialStackReplaceReasonType.QuantityChanged)
                        {
                            if (!IsSpecializableStack(parentNode.Stack))
                            {
                                return retval.ToArray();
                            }
                        }
                        else
                        {
                            retval.Add((new StackIdElement(currentTargetNode.Stack.StackId.Value), targetReplaceReason));
                        }
                        break;

                    #endregion

                    // 予定内訳工区（特化済み）
                    case StackType.ConstructionPackageDetails:
                        // A detail stack that is not the estimate-area variant adds nothing, and
                        // the walk continues to its parent.
                        if (currentTargetNode.Stack is ConstructionPackageDetailEstimateAreaUnitPriceStackEntity)
                        {
                            switch (targetReplaceReason)
                            {
                                // ここで補正付加
                                // （オペレーションの場合は元のSSに補正がいるので終了させてよい）
                                case SpecialStackReplaceReasonType.Operation:
                                    retval.Add((new StackIdElement(currentTargetNode.Stack.StackId.Value), targetReplaceReason));
                                    break;

                                case SpecialStackReplaceReasonType.Effect:
                                    // 効果を修正するとき、数量欄はUnknown
                                    var unknownNode = GetEndTargetStackNode();

                                    // An effect edit whose end node is Unknown, directly under an
                                    // OriginalConstructionPackage, adds this detail and stops, so
                                    // the original package above it is not replaced. Otherwise the
                                    // detail is added and the walk goes on.
                                    if (unknownNode != null &&
                                        unknownNode.Stack.StackType.Value == StackType.Unknown &&
                                        parentNode.Stack.StackType.Value == StackType.OriginalConstructionPackage)
                                    {
                                        // ここで補正付加
                                        retval.Add((new StackIdElement(currentTargetNode.Stack.StackId.Value), targetReplaceReason));

                                        return retval.ToArray();
                                    }
                                    else
                                    {
                                        // ここで補正付加
                                        retval.Add((new StackIdElement(currentTargetNode.Stack.StackId.Value), targetReplaceReason));
                                    }
                                    break;
                            }
                        }
                        break;

                    // 何か式入力
                    case StackType.Unknown:
                        // Unknown free-form rows are replaced only for a unit price change. The
                        // walk continues past them only when the parent is a construction package
                        // detail.
                        if (targetReplaceReason == SpecialStackReplaceReasonType.UnitPriceChanged)
                        {
                            retval.Add((new StackIdElement(currentTargetNode.Stack.StackId.Value), targetReplaceReason));
                        }

                        if (parentNode.Stack.StackType.Value != StackType.ConstructionPackageDetails)
                        {
                            return retval.ToArray();
                        }
                        break;

                    case StackType.SpecialConstructionPackage:
                        // Only a unit price change re-specialises an already special package.
                        // Under any other reason the node is skipped and the walk still climbs.
                        if (targetReplaceReason == SpecialStackReplaceReasonType.UnitPriceChanged)
                        {
                            retval.Add((new StackIdElement(currentTargetNode.Stack.StackId.Value), targetReplaceReason));
                        }
                        break;

                    case StackType.SundryExpense:
                        // Sundry expense rows are never replaced but are passed through on the way
                        // up.
                        break;

                    default:
                        // Any other type ends the walk, keeping the pairs collected so far.
                        return retval.ToArray();
                }


                currentTargetNode = parentNode;
                // Every ancestor after the first step is handled as an Effect change.
                targetReplaceReason = SpecialStackReplaceReasonType.Effect;
            }
        }
        /// <summary>
        /// Returns the node where the upward walk begins. For a StackEntity target this is the
        /// target itself. For an estimate-area detail it is the first child, provided that child is
        /// a StackEntity. Anything else returns null.
        /// </summary>
        private StackNodeEntity GetEndTargetStackNode()
        {
            if (this.TargetStackNode == null) return null;

            if (this.TargetStackNode.Stack is StackEntity)
            {
                return this.TargetStackNode;
            }
            else if (this.TargetStackNode.Stack is ConstructionPackageDetailEstimateAreaUnitPriceStackEntity)
            {
                // 再特化の場合は、子ノードがUnknownを想定する。
                var childNode = Construction.StackNodes
                                            .GetChildStackNodes(this.TargetStackNode.Stack.StackId)
                                            .FirstOrDefault();
                if (childNode.Stack is StackEntity)
                {
                    return childNode;
                }
            }

            return null;
        }

        /// <summary>
        /// Only the plain, non-Original, non-special types count; their Original and Registration
        /// forms return false.
        /// </summary>
        private static bool IsSpecializableStack(IBaseStack stack)
        {
            return
                stack.StackType.Value == StackType.Yardstick ||
                stack.StackType.Value == StackType.MachineOperation ||
                stack.StackType.Value == StackType.ConstructionPackage ||
                stack.StackType.Value == StackType.BasicUnitPrice;
        }

        /// <summary>
        /// 特化を行う
        /// </summary>
        /// <param name="targetStackId">特化するスタックID</param>
        /// <param name="targetStackReplaceReason">特化リプレース理由</param>
        /// <returns>新しいスタックID</returns>
        private StackIdElement ReplaceNode(StackIdElement targetStackId, SpecialStackReplaceReasonType targetStackReplaceReason)
        {
            // 旧スタックノードを保持しておく（継承を取得するときに使用する）
            var beforeStack = Construction.StackNodes.GetStack(targetStackId);

            // 元ノードから新ノードを作成する。（削除はしない）
            var newStack = CreateSpecialStack(beforeStack, targetStackReplaceReason);

            // Must run on the old stack before it is replaced. It registers undo for the edited
            // field, and only for the edited node, because RestoreOriginalValue compares IDs.
            RestoreOriginalValue(beforeStack, targetStackReplaceReason);

            // 条件付きリンクは元ノードで取得する
            var conditionLinkManager = new ConditionLinkManager(this.StackManager);
            // Links are removed from the old stack while it is still in the tree, before the same
            // ID is given to the new stack.
            conditionLinkManager.RemoveLink(beforeStack);

            // 元ノードを削除して、新ノードに置き換える。
            switch (beforeStack.StackType.Value)
            {
                // 子が居るスタックたちは、チェックを行う
                case StackType.BasicUnitPrice:
                case StackType.OriginalBasicUnitPrice:
                case StackType.RegistrationBasicUnitPrice:
                    // For a unit price change on a basic unit price, the ChildrenDelete variant is
                    // used. Every other case keeps the children under the reused ID.
                    if (targetStackReplaceReason == SpecialStackReplaceReasonType.UnitPriceChanged)
                    {
                        return StackManager.ReplaceAsSameIdChildrenDelete(targetStackId, newStack);
                    }
                    else
                    {
                        return StackManager.ReplaceAsSameId(targetStackId, newStack);
                    }

                default:
                    return StackManager.ReplaceAsSameId(targetStackId, newStack);
            }
        }

        /// <summary>
        /// 指定されたスタックを特化したスタックを生成する。
        /// </summary>
        /// <param name="targetStack">特化対象のスタック</param>
        /// <param name="targetStackReplaceReason">特化理由</param>
        /// <returns></returns>
        private BaseStackEntity CreateSpecialStack(BaseStackEntity targetStack, SpecialStackReplaceReasonType targetStackReplaceReason)
        {
            var stackManager = App.RpConstructionManager.Value.StackManager;
            // Inheritance data is captured from the old stack before
            // SetStandardUnitPriceSiteClosingOff changes it, and before corrections are cleared
            // below.
            var inheritItem = new RegistrationInheritence(RegistrationInheritationReason.Replace, targetStack, stackManager);

            BaseStackEntity retval;

            switch (targetStack.StackType.Value)
            {
                case StackType.BasicUnitPrice:
                case StackType.OriginalBasicUnitPrice:
                case StackType.RegistrationBasicUnitPrice:
                    var bup = (BasicUnitPriceStackEntity)targetStack;
                    // 全サイト終了修正オフ
                    StackManager.SetStandardUnitPriceSiteClosingOff(bup);

                    // Each case wraps a clone of the old stack in the matching Special type, so
                    // the old entity stays as it is until it is replaced.
                    retval = new SpecialBasicUnitPriceStackEntity(((BasicUnitPriceStackEntity)targetStack).Clone());
                    break;

                case StackType.Yardstick:
                case StackType.OriginalYardstick:
                    retval = new SpecialYardstickStackEntity(((YardstickStackEntity)targetStack).Clone());
                    break;

                case StackType.MachineOperation:
                case StackType.OriginalMachineOperation:
                    retval = new SpecialMachineOperationStackEntity(((MachineOperationStackEntity)targetStack).Clone());
                    break;

                case StackType.ConstructionPackage:
                case StackType.OriginalConstructionPackage:
                    // For a unit price change, a construction package becomes a special basic unit
                    // price instead of a special package.
                    if (targetStackReplaceReason == SpecialStackReplaceReasonType.UnitPriceChanged)
                    {
                        retval = ((ConstructionPackageStackEntity)targetStack).ToSpecialBasicUnitPrice();
                    }
                    else
                    {
                        retval = new SpecialConstructionPackageStackEntity(((ConstructionPackageStackEntity)targetStack).Clone());
                    }
                    break;

                case StackType.SpecialConstructionPackage:
                    if (targetStackReplaceReason == SpecialStackReplaceReasonType.UnitPriceChanged)
                    {
                        retval = ((SpecialConstructionPackageStackEntity)targetStack).ToSpecialBasicUnitPrice();
                    }
                    else
                    {
                        // This branch returns the existing object without cloning it.
                        retval = (SpecialConstructionPackageStackEntity)targetStack;
                    }
                    break;

                case StackType.ConstructionPackageDetails:
                    retval = new SpecialConstructionPackageDetailEstimateAreaUnitPriceStackEntity(((ConstructionPackageDetailEstimateAreaUnitPriceStackEntity)targetStack).Clone());
                    break;

                case StackType.Unknown:
                    // Unknown rows always become a special basic unit price. GetReplaceTargetList
                    // adds them only for UnitPriceChanged.
                    retval = ((UnknownStackEntity)targetStack).ToSpecialBasicUnitPrice();
                    break;

                default:
                    throw new NotSupportedException();
            }

            // スタックの場合、別途補正も一旦全部つける。
            if (retval is StackEntity targetSpecializedStack)
            {
                // Clears context-fixed flags on the old stack and its descendants before the
                // corrections below are chosen.
                UnfixLowerCorrections(targetStack);

                // A special basic unit price made from a BasicUnitPrice or OriginalBasicUnitPrice
                // keeps its cloned corrections, except those whose origin is exactly site closing
                // plus coefficient or site closing plus standard unit price. It skips the
                // registration reset and SetInheritence.
                if (targetSpecializedStack is SpecialBasicUnitPriceStackEntity sSpecializedStack &&
                    (targetStack.StackType.Value == StackType.BasicUnitPrice || targetStack.StackType.Value == StackType.OriginalBasicUnitPrice))
                {
                    var targetCorrectionIds = Privizo.Core.CoreContext.Construction.DynamicMasterData.CorrectionMasterData.Corrections.Select(x => x.DisplayOrder.Value).Max();
                    var unspecializableCorrections = sSpecializedStack.Corrections
                                                                      .Where(x =>
                                                                        x.CorrectionOrigin.Value != (CorrectionOriginType.SiteClosingCorrection | CorrectionOriginType.Coefficient) &&
                                                                        x.CorrectionOrigin.Value != (CorrectionOriginType.SiteClosingCorrection | CorrectionOriginType.StandardUnitPrice)
                                                                      )
                                                                      .ToArray();
                    sSpecializedStack.Corrections.Clear();
                    sSpecializedStack.Corrections.AddRange(unspecializableCorrections);
                }
                else
                {
                    // All other specialised stacks, including those from
                    // RegistrationBasicUnitPrice, start from the full registration correction set.
                    // SetInheritence then decides whether the old stack's corrections overwrite
                    // it.
                    var registrationCorrections = CorrectionCreationUtility.GetAllCorrections(Privizo.Core.CoreContext.Construction)
                                                                            .ToArray();
                    targetSpecializedStack.Corrections.Clear();
                    targetSpecializedStack.Corrections.AddRange(registrationCorrections);

                    // 継承項目を取得して上書きする
                    SetInheritence(targetSpecializedStack, inheritItem, targetStackReplaceReason, targetStack.StackType.Value);
                }

                // Always replaced with fresh selectable copies of the master aggregates, with the
                // old stack's choices applied.
                targetSpecializedStack.ExpenseKindAggregates = GetInheritedExpenseKindAggregates(inheritItem);
            }

            // Applied to every result, not only to specialised StackEntity results; the method
            // itself filters non-entities.
            InheritSundryExpenseFlags(targetStack, retval);

            // 数量か単価を再特化した場合、別途、補正、固定フラグ等、継承項目を取得して上書きする
            OverwriteSourceValue(retval, targetStackReplaceReason);

            return retval;
        }

        private void UnfixLowerCorrections(BaseStackEntity replaceTargetStack)
        {
            // Clears IsFixedByContext on every correction of a stack whose Corrections is an
            // ObservableCollection<CorrectionEntity>. Other collection types are left untouched.
            void UnfixCorrections(IBaseStack baseStack)
            {
                if (baseStack is IStack bs &&
                    bs.Corrections is ObservableCollection<CorrectionEntity> cs)
                {
                    var fixedCorrections = cs.Where(x => x.IsFixedByContext.Value);
                    foreach (var fixedCorrection in fixedCorrections)
                    {
                        fixedCorrection.IsFixedByContext.Value = false;
                    }
                }
            }

            // Descends only through branch stacks that are not price tables. A nested price table
            // has its own corrections unfixed, but its children are not visited.
            void RecursiveUnfixChildStackCorrections(IBaseStack baseStack)
            {
                // 対象の子スタックの固定補正を解除する
                var childStacks = this.Construction.StackNodes
                                                     .GetChildStacks(baseStack.StackId);
                foreach (var childStack in childStacks)
                {
                    UnfixCorrections(childStack);

                    if (childStack is IBranchStack && !(childStack is IPriceTableStack))
                    {
                        RecursiveUnfixChildStackCorrections(childStack);
                    }
                }
            }

            // Only price table stacks trigger unfixing; any other old stack leaves corrections as
            // they are.
            if (replaceTargetStack is IPriceTableStack ptReplaceTargetStack)
            {
                UnfixCorrections(ptReplaceTargetStack);

                // 子に代価・外注書、代価が居ない場合はスルーする。
                RecursiveUnfixChildStackCorrections(ptReplaceTargetStack);
            }
        }

        /// <summary>
        /// リプレース理由ごとに補正の継承を行うか否かを決め、継承を行う場合は継承を行う。
        /// </summary>
        /// <param name="newStack">新スタック</param>
        /// <param name="inheritItem">継承項目</param>
        /// <param name="replaceReason">リプレース理由</param>
        /// <param name="oldStackType">旧スタックの種別</param>
        private static void SetInheritence(IBaseStack newStack,
                                          RegistrationInheritence inheritItem,
                                          SpecialStackReplaceReasonType replaceReason,
                                          StackType oldStackType)
        {
            // Operation and Effect always copy corrections from the old stack. A unit price change
            // copies them only when a package type became a special basic unit price. Any other
            // reason copies them only from an Unknown stack. In every other case, the registration
            // set chosen in CreateSpecialStack stays as it is.
            switch (replaceReason)
            {
                case SpecialStackReplaceReasonType.Operation:
                case SpecialStackReplaceReasonType.Effect:
                    inheritItem.InheritCorrections(newStack);
                    break;

                case SpecialStackReplaceReasonType.UnitPriceChanged:
                    if (
                        (newStack.StackType.Value == StackType.SpecialBasicUnitPrice) &&
                        (oldStackType == StackType.ConstructionPackage || oldStackType == StackType.SpecialConstructionPackage || oldStackType == StackType.OriginalConstructionPackage)
                        )
                    {
                        inheritItem.InheritCorrections(newStack);
                    }

                    break;

                default:
                    if (oldStackType == StackType.Unknown)
                    {
                        inheritItem.InheritCorrections(newStack);
                    }

                    break;
            }
        }

        private IEnumerable<ExpenseKindAggregateEntity> GetInheritedExpenseKindAggregates(RegistrationInheritence inheritItem)
        {
            // A null master collection yields an empty aggregate list, not an exception.
            var sourceExpenseKindAggregates = this.Construction.DynamicMasterData.ExpenseKindAggregateMasterData.ExpenseKindAggregates;

            if (sourceExpenseKindAggregates == null)
            {
                return Enumerable.Empty<ExpenseKindAggregateEntity>();
            }

            var targetExpenseKindAggregates = sourceExpenseKindAggregates
                                                .Select(x => x.ToSelectableEntity())
                                                .ToArray();

            // The old stack's selections are applied to the fresh copies before they are returned.
            inheritItem.InheritExpenseKindAggregates(targetExpenseKindAggregates);

            return targetExpenseKindAggregates;
        }

        /// <summary>
        /// 諸経費対象フラグを継承する。
        /// </summary>
        /// <param name="source">継承元</param>
        /// <param name="target">継承先</param>
        private static void InheritSundryExpenseFlags(BaseStackEntity source, BaseStackEntity target)
        {
            // Entityの場合のみ継承
            if (!(source is StackEntity)) return;
            // Both sides must be StackEntity; otherwise the target keeps whatever flags its
            // construction gave it.
            if (!(target is StackEntity targetEntity)) return;

            targetEntity.IsSundryExpenseTargets.CopyFrom(((StackEntity)source).IsSundryExpenseTargets);
        }

        /// <summary>
        /// 数量か単価を再特化した場合に、ソース欄の上書き処理を実施する。
        /// </summary>
        /// <param name="baseStack">新行</param>
        /// <param name="targetStackReplaceReason">特化理由</param>
        private static void OverwriteSourceValue(BaseStackEntity baseStack, SpecialStackReplaceReasonType targetStackReplaceReason)
        {
            // Operation and Effect leave source values alone. Every other reason, including the
            // quantity and survey changes, copies current values into the Source fields.
            switch (targetStackReplaceReason)
            {
                case SpecialStackReplaceReasonType.Operation:
                case SpecialStackReplaceReasonType.Effect:
                    return;
            }

            if (baseStack is StackEntity stack)
            {
                // After this copy, the new stack's source unit price and price equal its current
                // values. For example, a unit price of 1200 makes SourceUnitPrice 1200.
                stack.SourceUnitPrice.Value = stack.UnitPrice.Value;
                stack.SourcePrice.Value = stack.Price.Value;
            }
            if (baseStack is BranchStackEntity branchStack)
            {
                branchStack.SourceSurveyUnitPrice.Value = branchStack.SurveyUnitPrice.Value;
                branchStack.TotalPrice.Value = branchStack.TotalPrice.Value;
            }
            if (baseStack is SpecialConstructionPackageDetailEstimateAreaUnitPriceStackEntity sCPDEUP)
            {
                sCPDEUP.SourceEstimateAreaUnitPrice.Value = sCPDEUP.EstimateAreaUnitPrice.Value;
            }
        }

        /// <summary>
        /// 特化理由による補正や数量・単価などの上書きを行う。
        /// </summary>
        /// <param name="baseStack">新スタック</param>
        /// <param name="reason">リプレース理由</param>
        private void RestoreOriginalValue(BaseStackEntity baseStack, SpecialStackReplaceReasonType reason)
        {
            // Only the edited node records undo for its field. Ancestors, which reach here as
            // Effect, are skipped by this ID check anyway.
            if (this.TargetStackId.Value != baseStack.StackId.Value)
            {
                return;
            }

            switch (reason)
            {
                // 補正や固定入力もそのため、何もしない
                case SpecialStackReplaceReasonType.Operation:
                case SpecialStackReplaceReasonType.Effect:
                    break;

                case SpecialStackReplaceReasonType.QuantityChanged:
                    if (baseStack is StackEntity quantity)
                    {
                        // The current, already edited value is copied at this point. The two
                        // actions switch between it and BeforeValue.
                        var beforeQuantityValue = string.Copy(quantity.Quantity.Value);

                        UndoRedo.AddUndo(
                            undo: () =>
                            {
                                quantity.Quantity.Value = this.BeforeValue;
                            },
                            redo: () =>
                            {
                                quantity.Quantity.Value = beforeQuantityValue;
                            },
                            reason: AddUndoStackReasonType.Quantity,
                            view: new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
                    }
                    break;

                case SpecialStackReplaceReasonType.UnitPriceChanged:
                    if (baseStack is StackEntity unitPrice)
                    {
                        var beforeUnitPriceValue = string.Copy(unitPrice.UnitPrice.Value);

                        UndoRedo.AddUndo(
                            undo: () =>
                            {
                                unitPrice.UnitPrice.Value = this.BeforeValue;
                            },
                            redo: () =>
                            {
                                unitPrice.UnitPrice.Value = beforeUnitPriceValue;
                            },
                            reason: AddUndoStackReasonType.UnitPrice,
                            view: new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
                    }
                    break;

                case SpecialStackReplaceReasonType.SurveyQuantityChanged:
                    if (baseStack is BranchStackEntity surveyQuantity)
                    {
                        // Survey fields exist only on BranchStackEntity. Any other stack kind
                        // records no undo for these reasons.
                        var beforeSurveyQuantityValue = string.Copy(surveyQuantity.SurveyQuantity.Value);

                        UndoRedo.AddUndo(
                            undo: () =>
                            {
                                surveyQuantity.SurveyQuantity.Value = this.BeforeValue;
                            },
                            redo: () =>
                            {
                                surveyQuantity.SurveyQuantity.Value = beforeSurveyQuantityValue;
                            },
                            reason: AddUndoStackReasonType.SurveyQuantity,
                            view: new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
                    }
                    break;

                case SpecialStackReplaceReasonType.SurveyUnitPriceChanged:
                    if (baseStack is BranchStackEntity surveyUnitPrice)
                    {
                        var beforeSurveyUnitPriceValue = string.Copy(surveyUnitPrice.SurveyUnitPrice.Value);

                        UndoRedo.AddUndo(
                            undo: () =>
                            {
                                surveyUnitPrice.SurveyUnitPrice.Value = this.BeforeValue;
                            },
                            redo: () =>
                            {
                                surveyUnitPrice.SurveyUnitPrice.Value = beforeSurveyUnitPriceValue;
                            },
                            reason: AddUndoStackReasonType.SurveyUnitPrice,
                            view: new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
                    }
                    break;
            }

            return;
        }
    }
}
