/*
 * Turns a standard priced item into an editable special basic unit price, and turns the price
 * tables above it into their special forms. The whole replacement runs inside the constructor.
 * First the target node is resolved. GetEndTargetStackNode then moves to the end item, and
 * GetReplaceTargetList walks up the parent chain to collect the ids to replace. ReplaceNode then
 * swaps each one through CoreContext.StackManager, keeping its id. CreateSpecialStack builds each
 * new item, carrying over corrections, expense categories, overhead flags, notation code and PDF
 * source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Utility;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Inheritences;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Function.ConditionLink.Model.Manager;
using Privizo.Types;

namespace Privizo.Model.DocumentRegistration
{
    public class SpecialBasicUnitPriceReplacer
    {
        /// <summary>
        /// Convert marks the starting item, which becomes a SpecialBasicUnitPrice and loses its
        /// children. Effect marks each ancestor table that holds the changed item; it is rewrapped
        /// as its special type, keeps its children and is replaced in place.
        /// </summary>
        private enum EnumReason
        {
            Effect,
            Convert
        }

        /// <summary>
        /// This is a fresh StackIdElement built from the caller's value, so later changes to the
        /// caller's object do not affect it.
        /// </summary>
        public StackIdElement TargetStackId { get; private set; }
        public StackNodeEntity TargetStackNode { get; private set; }
        /// <summary>
        /// This is the id of the first collected item, which is the Convert target. It stays null
        /// when nothing was replaced.
        /// </summary>
        public StackIdElement ReplaceRootStackId { get; private set; }
        public IEnumerable<StackIdElement> ReplacedStackIds { get; private set; }

        private ConstructionEntity Construction => CoreContext.Construction;

        private StackManager StackManager => CoreContext.StackManager;

        /// <summary>
        /// Constructing the object performs the replacement at once, and there is no separate call
        /// to make. A null id throws ArgumentNullException. An id with no node gives a null
        /// TargetStackNode and leaves the tree unchanged.
        /// </summary>
        public SpecialBasicUnitPriceReplacer(StackIdElement targetStackId)
        {
            if (targetStackId == null)
                throw new ArgumentNullException();

            TargetStackId = new StackIdElement(targetStackId.Value);
            TargetStackNode = GetTargetStackNode(TargetStackId);// stackが存在しない場合はnull

            ReplacedStackIds = ReplaceToSpecialStack();
        }

        /// <summary>
        /// Returns an empty sequence when the node is missing or when the walk finds nothing to
        /// replace, for example when the target is an estimate or a work type rather than a priced
        /// end item.
        /// </summary>
        private IEnumerable<StackIdElement> ReplaceToSpecialStack()
        {
            if (TargetStackNode == null)
                return Enumerable.Empty<StackIdElement>();

            var replaceTargetList = GetReplaceTargetList();
            if (replaceTargetList.Count() == 0)// 対象が存在しない場合（対象Stackが見積や工種などの場合.対象Stackは末端でなければならない）
            {
                return Enumerable.Empty<StackIdElement>();
            }

            ReplaceRootStackId = replaceTargetList.First().Item1;

            List<StackIdElement> replacedStackIds = new List<StackIdElement>();
            // The list runs bottom-up, so the converted item is replaced first and each parent
            // table after it.
            foreach (var t in replaceTargetList)
            {
                replacedStackIds.Add(ReplaceNode(t.Item1, t.Item2));
            }

            return replacedStackIds;
        }

        private StackNodeEntity GetTargetStackNode(StackIdElement stackId)
        {
            var stackNode = Construction.StackNodes.GetStackNode(stackId);
            if (stackNode == null)
                return null;

            return stackNode;
        }

        /// <summary>
        /// Walks from the end item up to the root price table and collects (id, reason) pairs. The
        /// first item gets Convert and every later one gets Effect. Example: a standard
        /// BasicUnitPrice under a Yardstick under a root yields [(unit price, Convert), (yardstick,
        /// Effect)], and the walk then stops at RootStackEntity. An EstimatedUnitPrice as the first
        /// item returns an empty list, because estimated prices are not converted. A basic unit
        /// price met higher up is added as Effect whatever its unit price type.
        /// </summary>
        private IEnumerable<(StackIdElement, EnumReason)> GetReplaceTargetList()
        {
            List<(StackIdElement, EnumReason)> stackInfoList = new List<(StackIdElement, EnumReason)>();

            var reason = EnumReason.Convert;
            var stackNode = GetEndTargetStackNode();// 部品表等の場合は要素の末端まで移動する
            if (stackNode == null)
                return stackInfoList.ToArray();

            while (true)
            {
                if (stackNode.Stack is RootStackEntity)
                    return stackInfoList.ToArray();// root部品表までたどりついてたら終わる

                // The parent is looked up before the switch so that the walk can move up once the
                // current item is recorded.
                var parentStackNode = Construction.StackNodes.GetStackNode(stackNode.ParentStackId);

                switch (stackNode.Stack.StackType.Value)
                {
                    case StackType.BasicUnitPrice:
                    case StackType.OriginalBasicUnitPrice:
                    case StackType.RegistrationBasicUnitPrice:
                        switch (reason)
                        {
                            case EnumReason.Effect:
                                stackInfoList.Add((new StackIdElement(stackNode.Stack.StackId.Value), reason));
                                break;

                            case EnumReason.Convert:
                                switch (((BasicUnitPriceStackEntity)stackNode.Stack ?? throw new InvalidCastException()).UnitPriceType.Value)
                                {
                                    case UnitPriceType.StandardUnitPrice:
                                        stackInfoList.Add((new StackIdElement(stackNode.Stack.StackId.Value), reason));
                                        break;
                                    case UnitPriceType.EstimatedUnitPrice:
                                        return stackInfoList.ToArray();
                                    default:
                                        throw new NotSupportedException();
                                }
                                break;
                        }
                        break;

                    case StackType.Yardstick:
                    case StackType.SpecialYardstick:
                    case StackType.OriginalYardstick:
                    case StackType.MachineOperation:
                    case StackType.SpecialMachineOperation:
                    case StackType.OriginalMachineOperation:
                    case StackType.ConstructionPackage:
                    case StackType.SpecialConstructionPackage:
                    case StackType.OriginalConstructionPackage:
                        stackInfoList.Add((new StackIdElement(stackNode.Stack.StackId.Value), reason));
                        break;

                    default:
                        // Any other item type, such as a work type, ends the walk and keeps the
                        // pairs gathered so far. Replacement therefore never reaches beyond the
                        // price-table chain.
                        return stackInfoList.ToArray();
                }

                // 親stackNodeへ移動する
                stackNode = parentStackNode;
                reason = EnumReason.Effect;// 2回目以降の処理は、置き換え対象ではなく変更する内容が属する要素なのでEnumReason.Effectとする
            }
        }

        /// <summary>
        /// Returns the target itself when it is a StackEntity. For a construction-package detail
        /// estimate-area item, it returns that item's first child if the child is a StackEntity.
        /// Every other case returns null, so nothing is replaced.
        /// </summary>
        private StackNodeEntity GetEndTargetStackNode()
        {
            if (TargetStackNode == null)
            {
                return null;
            }

            if (TargetStackNode.Stack is StackEntity)
            {
                // 基本単価の場合
                return TargetStackNode;
            }
            else if (TargetStackNode.Stack is ConstructionPackageDetailEstimateAreaUnitPriceStackEntity)
            {
                // 建設専門工事特別調査費の場合は別処理
                var childStackNode = Construction.StackNodes.GetChildStackNodes(TargetStackNode.Stack.StackId).FirstOrDefault();
                if (childStackNode?.Stack is StackEntity)
                {
                    return childStackNode;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the replacement first, then removes the old item's condition links, then swaps
        /// the new item in under the same id. Because the id stays the same, parent links and
        /// references that use the id still point at the new item.
        /// </summary>
        private StackIdElement ReplaceNode(StackIdElement targetStackId, EnumReason targetStackReplaceReason)
        {
            var replaceTargetStack = Construction.StackNodes.GetStack(targetStackId);
            var newStack = CreateSpecialStack(replaceTargetStack, targetStackReplaceReason);

            var conditionLinkManager = new ConditionLinkManager(CoreContext.StackManager);
            conditionLinkManager.RemoveLink(replaceTargetStack);

            // Only the converted item has its children deleted. Ancestor tables keep their
            // children, which includes the item just converted.
            if (targetStackReplaceReason == EnumReason.Convert)
            {
                return StackManager.ReplaceAsSameIdChildrenDelete(targetStackId, newStack);
            }
            return StackManager.ReplaceAsSameId(targetStackId, newStack);
        }

        /// <summary>
        /// Builds the replacement for one collected item. Convert gives a SpecialBasicUnitPrice.
        /// Effect clones a basic unit price, or a standard or Original table, into its Special*
        /// wrapper, and reuses a table that is already special unchanged. In both cases
        /// corrections, expense categories and overhead flags are then carried over. The
        /// RegistrationInheritence is created from the old item before any of these changes are
        /// made.
        /// </summary>
        private BaseStackEntity CreateSpecialStack(BaseStackEntity targetStack, EnumReason targetStackReplaceReason)
        {
            StackManager stackManager = App.RpConstructionManager.Value.StackManager;
            var inheritItem = new RegistrationInheritence(RegistrationInheritationReason.Replace, targetStack, stackManager, false);
            var targetStackType = targetStack.StackType.Value;
            BaseStackEntity specialStack;

            if (targetStackReplaceReason == EnumReason.Convert)
            {
                specialStack = ConvertToSpecialBasicUnitPrice((StackEntity)targetStack);

                // PDFSourceを設定する
                switch (targetStack.StackType.Value)
                {
                    // The PDF source is read from whichever entity type holds it for that item
                    // type. Special tables, basic unit prices and standard price tables each store
                    // it on a different class.
                    case StackType.SpecialYardstick: ((SpecialBasicUnitPriceStackEntity)specialStack).PDFSource = ((SpecialYardstickStackEntity)targetStack).PDFSource; break;
                    case StackType.SpecialMachineOperation: ((SpecialBasicUnitPriceStackEntity)specialStack).PDFSource = ((SpecialMachineOperationStackEntity)targetStack).PDFSource; break;
                    case StackType.SpecialConstructionPackage: ((SpecialBasicUnitPriceStackEntity)specialStack).PDFSource = ((SpecialConstructionPackageStackEntity)targetStack).PDFSource; break;

                    case StackType.BasicUnitPrice:
                    case StackType.OriginalBasicUnitPrice:
                        ((SpecialBasicUnitPriceStackEntity)specialStack).PDFSource = ((BasicUnitPriceStackEntity)targetStack).PDFSource;
                        break;

                    case StackType.Yardstick:
                    case StackType.MachineOperation:
                    case StackType.ConstructionPackage:
                        ((SpecialBasicUnitPriceStackEntity)specialStack).PDFSource = ((PriceTableStackEntity)targetStack).PDFSource;
                        break;
                }
            }
            else
            {
                switch (targetStackType)
                {
                    case StackType.BasicUnitPrice:
                    case StackType.OriginalBasicUnitPrice:
                    case StackType.RegistrationBasicUnitPrice:
                        specialStack = new SpecialBasicUnitPriceStackEntity(((BasicUnitPriceStackEntity)targetStack).Clone());
                        break;

                    case StackType.Yardstick:
                    case StackType.OriginalYardstick:
                        specialStack = new SpecialYardstickStackEntity(((YardstickStackEntity)targetStack).Clone());
                        break;

                    case StackType.MachineOperation:
                    case StackType.OriginalMachineOperation:
                        specialStack = new SpecialMachineOperationStackEntity(((MachineOperationStackEntity)targetStack).Clone());
                        break;

                    case StackType.ConstructionPackage:
                    case StackType.OriginalConstructionPackage:
                        specialStack = new SpecialConstructionPackageStackEntity(((ConstructionPackageStackEntity)targetStack).Clone());
                        break;

                    case StackType.SpecialYardstick:
                    case StackType.SpecialMachineOperation:
                    case StackType.SpecialConstructionPackage:
                        // An item that is already a special table is returned as is, so
                        // ReplaceAsSameId receives the same object. It still gets the correction
                        // and flag steps that follow.
                        specialStack = targetStack;
                        break;

                    default:
                        throw new NotSupportedException();
                }
            }

            // Fixed-by-context flags are cleared on the old item and its descendants before its
            // corrections are inherited into the new StackEntity. The expense categories are then
            // rebuilt from the master template, with the old values applied.
            if (specialStack is StackEntity specialStackEntity)
            {
                UnfixLowerCorrections(targetStack);
                inheritItem.InheritCorrections(specialStackEntity);
                specialStackEntity.ExpenseKindAggregates = GetInheritedExpenseKindAggregates(inheritItem);
            }

            InheritSundryExpenseFlags(targetStack, specialStack);

            return specialStack;
        }

        /// <summary>
        /// Builds a SpecialBasicUnitPrice whose expense categories come from StackManager,
        /// depending on whether a construction-package detail sits above the item. It uses the
        /// default aggregate category code from master data. Quantities, prices, names, summary and
        /// memo are copied value by value, and the notation code comes from GetNotationCode.
        /// </summary>
        private SpecialBasicUnitPriceStackEntity ConvertToSpecialBasicUnitPrice(StackEntity targetStack)
        {
            var convertStack = new SpecialBasicUnitPriceStackEntity(
                StackManager.GetAllExpenseKindAggregates(StackManager.IsExistsUpperConstructionPackageDetail(targetStack.StackId)),
                BasicUnitPriceType.BasicUnitPrice,
                Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData.DefaultBasicUnitPriceAggregateCategoryCode)
            {
                NotationCode = { Value = GetNotationCode(targetStack) },
                SourceQuantity = { Value = targetStack.SourceQuantity.Value },
                Quantity = { Value = targetStack.Quantity.Value },
                Unit = { Value = targetStack.Unit.Value },
                Name = { Value = targetStack.Name.Value },
                StandardName = { Value = targetStack.StandardName.Value },
                SourceGeneralUnitPrice = { Value = targetStack.SourceGeneralUnitPrice.Value },
                GeneralUnitPrice = { Value = targetStack.GeneralUnitPrice.Value },
                SourceUnitPrice = { Value = targetStack.SourceUnitPrice.Value },
                UnitPrice = { Value = targetStack.UnitPrice.Value },
                SourcePrice = { Value = targetStack.SourcePrice.Value },
                Price = { Value = targetStack.Price.Value },
                Summary = { Value = targetStack.Summary.Value },
                Memo = { Value = targetStack.Memo.Value },
                DisplaySubCode = { Value = targetStack.DisplaySubCode.Value },
            };

            if (targetStack is IBasicUnitPriceCore basicUnitPriceCore)// 当初の基本単価のクラスはIBasicUnitPriceCoreに変換する
            {
                convertStack.SourceBaseUnitPrice.Value = basicUnitPriceCore.SourceBaseUnitPrice.Value;
                convertStack.BaseUnitPrice.Value = basicUnitPriceCore.BaseUnitPrice.Value;
            }
            else
            {
                // An item without its own base unit price uses its UnitPrice for both the source
                // and the current base price. Example: a yardstick item with UnitPrice 1200 gets
                // SourceBaseUnitPrice and BaseUnitPrice of 1200.
                convertStack.SourceBaseUnitPrice.Value = targetStack.UnitPrice.Value;
                convertStack.BaseUnitPrice.Value = targetStack.UnitPrice.Value;
            }

            // The corrections are cloned, so the new item does not share correction objects with
            // the old one.
            convertStack.Corrections.AddRange(targetStack.Corrections.Clone());

            return convertStack;
        }

        /// <summary>
        /// Does something only when the replaced item is a price table. For a plain basic unit
        /// price nothing is cleared. The search goes into branch children, but it stops at nested
        /// price tables: those are unfixed themselves but not searched below.
        /// </summary>
        private void UnfixLowerCorrections(BaseStackEntity replaceTargetStack)
        {
            // 融合の解除を再帰的に行う
            void RecursiveUnfixChildStackCorrections(IBaseStack baseStack)
            {
                var childStackNodes = Construction.StackNodes.GetChildStacks(baseStack.StackId);

                foreach (var childStack in childStackNodes)
                {
                    UnfixCorrections(childStack);

                    if (childStack is IBranchStack && !(childStack is IPriceTableStack))// IPriceTableStackの場合末端の部品表なのでこれ以上は不要のため
                    {
                        RecursiveUnfixChildStackCorrections(childStack);
                    }
                }
            }

            void UnfixCorrections(IBaseStack baseStack)
            {
                if (baseStack is IStack iStack)
                {
                    var corrections = iStack.Corrections;
                    if (corrections != null)
                    {
                        // Only corrections whose IsFixedByContext is true are changed. An item
                        // with null Corrections is skipped.
                        var fixedCorrections = corrections.Where(x => x.IsFixedByContext.Value);
                        foreach (var x in fixedCorrections)
                        {
                            x.IsFixedByContext.Value = false;
                        }
                    }
                }
            }

            if (replaceTargetStack is IPriceTableStack pricetable)
            {
                UnfixCorrections(pricetable);// 自身の融合を解除
                RecursiveUnfixChildStackCorrections(pricetable);// 子以下の融合を解除
            }
        }

        /// <summary>
        /// Returns an empty sequence when master data has no expense categories. Otherwise each
        /// template entry is turned into a selectable entity, and the old item's choices are
        /// applied to that array before it is returned.
        /// </summary>
        private IEnumerable<ExpenseKindAggregateEntity> GetInheritedExpenseKindAggregates(RegistrationInheritence inheritItem)
        {
            var templateExpenseKindAggregates = Construction.DynamicMasterData.ExpenseKindAggregateMasterData.ExpenseKindAggregates;
            if (templateExpenseKindAggregates == null)
                return Enumerable.Empty<ExpenseKindAggregateEntity>();

            // The result is materialised with ToArray so that the inherited values stay on the
            // same instances that are returned. Re-running a lazy Select would create new,
            // uninherited entities.
            var registerExpenseKindAggregates = templateExpenseKindAggregates.Select(x => x.ToSelectableEntity()).ToArray();
            inheritItem.InheritExpenseKindAggregates(registerExpenseKindAggregates);

            return registerExpenseKindAggregates;
        }

        /// <summary>
        /// Copies the overhead target flags only when both items are StackEntity. Any other pair is
        /// left untouched.
        /// </summary>
        private static void InheritSundryExpenseFlags(BaseStackEntity source, BaseStackEntity target)
        {
            if (!(source is StackEntity sourceEntity)) return;
            if (!(target is StackEntity targetEntity)) return;

            targetEntity.IsSundryExpenseTargets.CopyFrom(sourceEntity.IsSundryExpenseTargets);
        }
        /// <summary>
        /// Uses the existing notation code when it has a value. Otherwise it falls back to
        /// DisplayCode, and returns string.Empty when both are null or empty. Example: no notation
        /// code and DisplayCode A-1 gives A-1.
        /// </summary>
        private static string GetNotationCode(StackEntity priceTableStackEntity)
        {
            if(string.IsNullOrEmpty(priceTableStackEntity.NotationCode.Value))
            {
                if(!string.IsNullOrEmpty(priceTableStackEntity.DisplayCode.Value))
                {
                    return priceTableStackEntity.DisplayCode.Value;
                }
                return string.Empty;
            }
            return priceTableStackEntity.NotationCode.Value;
        }
    }
}
