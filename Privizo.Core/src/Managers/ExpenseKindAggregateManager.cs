/*
 * Builds expense-kind selection lists for stacks of a construction estimate tree and rolls each
 * stack's amounts up into per-kind and per-area aggregate items. Every method reads the tree,
 * master data and rounding formulas through the shared StackManager, from either the regular stack
 * nodes or the PDF-floated ones. Aggregation runs bottom-up: AggregateLower handles children
 * before parents, and each stack's own items, built from its selected kinds and target areas, are
 * merged with the summed, price-converted items of its children.
 * SetLevelZeroStackExpenseKindAggregateItems then totals the top-level stacks per expense target
 * area. Turning off the free-loan machine kind edits stacks depth-first, restores general unit
 * prices, and records undo entries that bracket the changes with recalculation.
 */
using Privizo.Common.Utility;
using Privizo.Core.CalculationModels.ActualPrice;
using Privizo.Core.CalculationModels.FreeLoanMachinePrice;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Master.ExpenseKindAggregates;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.UndoRedo;
using static Privizo.Core.UndoRedo.UndoRedoHistoryAction;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Managers
{
    internal class ExpenseKindAggregateManager
    {
        /// <summary>
        /// Single source for the construction data, both stack trees, rounding formulas and
        /// recalculation used by every method here; it is set once in the constructor and is never
        /// null afterwards.
        /// </summary>
        private StackManager StackManager { get; set; }

        public ExpenseKindAggregateManager(StackManager stackManager)
        {
            // Refusing null here lets every method dereference StackManager without further
            // checks.
            StackManager = stackManager ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// Returns no kinds at all when an upper construction package detail exists. Otherwise it
        /// returns one entity per master kind, in DisplayOrder, with its initial selection taken
        /// from the matching setting row.
        /// </summary>
        public IEnumerable<ExpenseKindAggregateEntity> GetExpenseKindAggregates(IEnumerable<ExpenseKindAggregateSettingDBEntity> settings, bool isExistsUpperConstructionPackageDetail)
        {
            if (isExistsUpperConstructionPackageDetail)
            {
                return Enumerable.Empty<ExpenseKindAggregateEntity>();
            }

            // The null-conditional chain yields null when the master list is null, and the
            // trailing ?? turns that into an empty sequence. ToArray fixes the result so that
            // later enumeration does not re-run the settings lookups.
            return StackManager.Construction.DynamicMasterData.ExpenseKindAggregateMasterData.ExpenseKindAggregates?.OrderBy(x => x.DisplayOrder.Value)
                .Select(x =>
                {
                    // A kind with no setting row, or with a row whose DefaultSetting is anything
                    // other than IsDefault, compares false here and so starts unselected.
                    var isDefault = settings.FirstOrDefault(y => y.ExpenseKindAggregateCode == x.ExpenseKindAggregateCode.Value)?.DefaultSetting == (int)DefaultSetting.IsDefault;

                    // The first two constructor arguments both receive the same value, computed
                    // from the same setting row and kind type.
                    return new ExpenseKindAggregateEntity(
                          GetInitialSelected(isDefault, x.ExpenseKindAggregateType.Value)
                        , GetInitialSelected(settings.FirstOrDefault(y => y.ExpenseKindAggregateCode == x.ExpenseKindAggregateCode.Value)?.DefaultSetting == (int)DefaultSetting.IsDefault, x.ExpenseKindAggregateType.Value)
                        , x.ExpenseKindAggregateCode.Value
                        , x.ExpenseKindAggregateType.Value
                        );
                })
                .ToArray()
                ?? Enumerable.Empty<ExpenseKindAggregateEntity>();
        }

        /// <summary>
        /// Maps the default flag to a starting selection by kind type. Normal and
        /// FixturesFurnitureConsumablesGoodsRehabilitation follow the flag, and FreeLoanMachine
        /// always starts unselected whatever the setting says. Any other type throws
        /// NotSupportedException, so a new enum member needs a case here.
        /// </summary>
        private static bool GetInitialSelected(bool isDefault, ExpenseKindAggregateType expenseKindAggregateType)
        {
            var initialSelected = expenseKindAggregateType switch
            {
                ExpenseKindAggregateType.Normal => isDefault,
                ExpenseKindAggregateType.FreeLoanMachine => false,
                ExpenseKindAggregateType.FixturesFurnitureConsumablesGoodsRehabilitation => isDefault,
                _ => throw new NotSupportedException(),
            };

            return initialSelected;
        }

        /// <summary>
        /// Uses the same gating and ordering as GetExpenseKindAggregates, but converts each master
        /// kind with ToSelectableEntity and consults no default settings.
        /// </summary>
        public IEnumerable<ExpenseKindAggregateEntity> GetAllExpenseKindAggregates(bool isExistsUpperConstructionPackageDetail)
        {
            if (isExistsUpperConstructionPackageDetail)
            {
                return Enumerable.Empty<ExpenseKindAggregateEntity>();
            }

            return StackManager.Construction.DynamicMasterData.ExpenseKindAggregateMasterData.ExpenseKindAggregates?.OrderBy(x => x.DisplayOrder.Value)
                .Select(x => x.ToSelectableEntity())
                .ToArray()
                ?? Enumerable.Empty<ExpenseKindAggregateEntity>();
        }

        /// <summary>
        /// Chooses which kinds a package detail row may select, in DisplayOrder. Labor and material
        /// items get every kind except FreeLoanMachine, machine items get all kinds, and any other
        /// detail type gets none.
        /// </summary>
        public IEnumerable<ExpenseKindAggregateEntity> GetConstructionPackageDetailExpenseKindAggregates(ConstructionPackageDetailType constructionPackageDetailType)
        {
            if (constructionPackageDetailType.IsLaborItem() || constructionPackageDetailType.IsMaterialItem())
            {
                return StackManager.Construction.DynamicMasterData.ExpenseKindAggregateMasterData.ExpenseKindAggregates.Where(x => x.ExpenseKindAggregateType.Value != ExpenseKindAggregateType.FreeLoanMachine)?.OrderBy(x => x.DisplayOrder.Value)
                    .Select(x => x.ToSelectableEntity())
                    .ToArray()
                    ?? Enumerable.Empty<ExpenseKindAggregateEntity>();
            }
            else if (constructionPackageDetailType.IsMachineItem())
            {
                return StackManager.Construction.DynamicMasterData.ExpenseKindAggregateMasterData.ExpenseKindAggregates?.OrderBy(x => x.DisplayOrder.Value)
                    .Select(x => x.ToSelectableEntity())
                    .ToArray()
                    ?? Enumerable.Empty<ExpenseKindAggregateEntity>();
            }
            else
            {
                return Enumerable.Empty<ExpenseKindAggregateEntity>();
            }
        }

        /// <summary>
        /// Restores general unit prices for one stack in the chosen tree. It acts only when the
        /// stack implements IBasicUnitPriceCore and its parent is not an estimate-area unit price
        /// stack; otherwise it does nothing. A null id throws.
        /// </summary>
        public void GeneralUnitPriceToUnitPrice(StackIdElement stackId, bool isFloatStack = false)
        {
            if (stackId == null)
            {
                throw new ArgumentNullException();
            }

            // isFloatStack selects the PDF-floated tree, and the parent lookup below uses the same
            // tree, so the node and its parent always come from one structure.
            var stackNode = isFloatStack ? StackManager.Construction.PDFFloatedStackNodes.GetStackNode(stackId) : StackManager.Construction.StackNodes.GetStackNode(stackId);

            if (!((isFloatStack ? StackManager.Construction.PDFFloatedStackNodes.GetStack(stackNode.ParentStackId) : StackManager.Construction.StackNodes.GetStack(stackNode.ParentStackId)) is IConstructionPackageDetailEstimateAreaUnitPriceStack)
                && stackNode.Stack is IBasicUnitPriceCore stack)
            {
                GeneralUnitPriceToUnitPriceForStack(stack);
            }
        }

        /// <summary>
        /// Records one undo entry. Its forward action moves the general unit prices, both source
        /// and display values, into the unit and base unit prices and then clears the general ones.
        /// Its backward action puts back all six values captured here.
        /// </summary>
        public void GeneralUnitPriceToUnitPriceForStack(IBasicUnitPriceCore stack)
        {
            // The six values are captured before the entry is registered, so the backward action
            // restores the state as it was at this call, with null staying null. Example:
            // UnitPrice "1000" and GeneralUnitPrice "1200" become UnitPrice and BaseUnitPrice
            // "1200" with an empty GeneralUnitPrice, and undo returns "1000" and "1200".
            var beforeSourceUnitPriceValue = stack.SourceUnitPrice.Value == null ? null as string : string.Copy(stack.SourceUnitPrice.Value);
            var beforeUnitPriceValue = stack.UnitPrice.Value == null ? null as string : string.Copy(stack.UnitPrice.Value);
            var beforeSourceBaseUnitPriceValue = stack.SourceBaseUnitPrice.Value == null ? null as string : string.Copy(stack.SourceBaseUnitPrice.Value);
            var beforeBaseUnitPriceValue = stack.BaseUnitPrice.Value == null ? null as string : string.Copy(stack.BaseUnitPrice.Value);
            var beforeSourceGeneralUnitPriceValue = stack.SourceGeneralUnitPrice.Value == null ? null as string : string.Copy(stack.SourceGeneralUnitPrice.Value);
            var beforeGeneralUnitPriceValue = stack.GeneralUnitPrice.Value == null ? null as string : string.Copy(stack.GeneralUnitPrice.Value);

            UndoRedo.UndoRedo.AddUndo(new RecordableAction(() =>
            {
                // The forward action reads the general values when it runs, not from the snapshot,
                // so the four copies must happen before the two general fields are cleared.
                stack.SourceUnitPrice.Value = stack.SourceGeneralUnitPrice.Value;
                stack.UnitPrice.Value = stack.GeneralUnitPrice.Value;
                stack.SourceBaseUnitPrice.Value = stack.SourceGeneralUnitPrice.Value;
                stack.BaseUnitPrice.Value = stack.GeneralUnitPrice.Value;
                stack.SourceGeneralUnitPrice.Value = string.Empty;
                stack.GeneralUnitPrice.Value = string.Empty;
            })
            , new RecordableAction(() =>
            {
                stack.SourceUnitPrice.Value = beforeSourceUnitPriceValue;
                stack.UnitPrice.Value = beforeUnitPriceValue;
                stack.SourceBaseUnitPrice.Value = beforeSourceBaseUnitPriceValue;
                stack.BaseUnitPrice.Value = beforeBaseUnitPriceValue;
                stack.SourceGeneralUnitPrice.Value = beforeSourceGeneralUnitPriceValue;
                stack.GeneralUnitPrice.Value = beforeGeneralUnitPriceValue;
            })
            );
        }

        /// <summary>
        /// Recomputes a stack's aggregate items from its own selected kinds and areas plus its
        /// children's totals, then stores them on the stack. The root stack gets no items here. The
        /// children's stored items must already be current, which AggregateLower ensures by
        /// visiting them first.
        /// </summary>
        public void SetStackExpenseKindAggregateItems(StackIdElement stackId)
        {
            if (stackId == null)
            {
                throw new ArgumentNullException();
            }

            var stack = StackManager.Construction.StackNodes.GetStack(stackId);
            if (stack is RootStackEntity)
            {
                return;
            }

            var stackExpenseKindAggregateItems = GetStackExpenseKindAggregateItems(stackId);
            // Kept as a list because the merge below removes and appends items. The child totals
            // arrive in code-then-area order, and any additions go to the end.
            var newLowerAndSelfExpenseKindAggregates = GetChildStackExpenseKindAggregateItems(stackId).ToList();

            foreach (var currentAggregateItem in stackExpenseKindAggregateItems)
            {
                // Matches on both kind code and area code, so a per-kind item and a per-area item
                // never collide.
                var hitItem = newLowerAndSelfExpenseKindAggregates.FirstOrDefault(x => x.ExpenseKindAggregateCode == currentAggregateItem.ExpenseKindAggregateCode && x.StackAreaCode == currentAggregateItem.StackAreaCode);

                // An item with an empty kind code is an area-only total, and for these the stack's
                // own amount replaces any child total with the same area. Example: a child ("",
                // "A1", 500) and an own ("", "A1", 300) leave ("", "A1", 300).
                if (string.IsNullOrEmpty(currentAggregateItem.ExpenseKindAggregateCode))
                {
                    if (hitItem != null)
                    {
                        newLowerAndSelfExpenseKindAggregates.Remove(hitItem);
                    }

                    newLowerAndSelfExpenseKindAggregates.Add(new StackExpenseKindAggregateItemEntity(currentAggregateItem.ExpenseKindAggregateCode, currentAggregateItem.StackAreaCode, currentAggregateItem.AggregatePrice));
                }
                else
                {
                    // For a kind-coded item the child total wins, and the own amount is added only
                    // when no child has that kind and area. Example: a child ("K1", "", 800) and
                    // an own ("K1", "", 300) leave 800; with no child entry, 300 is added.
                    if (hitItem == null)
                    {
                        newLowerAndSelfExpenseKindAggregates.Add(new StackExpenseKindAggregateItemEntity(currentAggregateItem.ExpenseKindAggregateCode, currentAggregateItem.StackAreaCode, currentAggregateItem.AggregatePrice));
                    }
                }
            }

            // Only StackEntity and estimate-area unit price stacks store the result; for any other
            // stack type the merged list is discarded.
            if (stack is StackEntity stackEntity)
            {
                stackEntity.StackExpenseKindAggregateItems = newLowerAndSelfExpenseKindAggregates;
            }
            else if (stack is IConstructionPackageDetailEstimateAreaUnitPriceStack estimateAreaUnitPriceStack)
            {
                estimateAreaUnitPriceStack.StackExpenseKindAggregates = newLowerAndSelfExpenseKindAggregates;
            }
        }

        /// <summary>
        /// Sums the children's aggregate items by kind code and area code. For branch stacks it
        /// then converts each sum through the branch's quantities and rounding formulas. Root
        /// stacks get the raw sums, and any other non-branch stack gets an empty result.
        /// </summary>
        private IEnumerable<StackExpenseKindAggregateItemEntity> GetChildStackExpenseKindAggregateItems(StackIdElement stackId)
        {
            if (stackId == null)
            {
                throw new ArgumentNullException();
            }

            var result = Enumerable.Empty<StackExpenseKindAggregateItemEntity>();

            var stackNodes = StackManager.Construction.StackNodes;
            var stackNode = stackNodes.GetStackNode(stackId);
            var stack = stackNode.Stack;
            var childBaseStacks = stackNodes.GetChildStacks(stackId);

            // A branch that is also a construction package stack reads its children's
            // estimate-area StackExpenseKindAggregates. Every other stack reads the
            // StackExpenseKindAggregateItems of children that implement IStack. Children of any
            // other type are ignored.
            var aggregatedArray = (
                stack is IBranchStack && stack is IConstructionPackageStackCore
                ? childBaseStacks.OfType<IConstructionPackageDetailEstimateAreaUnitPriceStack>().SelectMany(x => x.StackExpenseKindAggregates)
                : childBaseStacks.OfType<IStack>().SelectMany(x => x.StackExpenseKindAggregateItems)
            )
            .ToArray()
            ;
            if (!aggregatedArray.Any())
            {
                return result;
            }

            // Example: children with ("K1", "", 100), ("K1", "", 250) and ("", "A1", 100) give
            // ("", "A1", 100) and then ("K1", "", 350), ordered by kind code and then area code.
            // The query is deferred and runs when it is enumerated below.
            var brothers = aggregatedArray.GroupBy(g => new { ExpenseAggregateCode = g.ExpenseKindAggregateCode, g.StackAreaCode })
                    .OrderBy(g => g.Key.ExpenseAggregateCode).ThenBy(g => g.Key.StackAreaCode)
                    .Select(x => new StackExpenseKindAggregateItemEntity(x.Key.ExpenseAggregateCode, x.Key.StackAreaCode, Privizo.Common.Utility.Utility.SumDecimal(x.Select(i => i.AggregatePrice))));

            if (stack is RootStackEntity)
            {
                return brothers.ToArray();
            }

            if (!(stack is IBranchStack branchStack))
            {
                return result;
            }

            var parentStackNode = StackManager.Construction.StackNodes.GetStack(stackNode.ParentStackId);

            // Package stacks use the plain "{0}" formula for the title unit price, while other
            // branches use this stack's survey unit price formula.
            var titleCommonUnitPriceRoundFormula = stack is IConstructionPackageStackCore
                ? "{0}"
                : StackManager.GetSurveyUnitPriceRoundFormula(StackManager.Construction.StackNodes.GetStack(stackId));

            var parentDetailCommonUnitPriceRoundFormula = StackManager.GetUnitPriceRoundFormula(parentStackNode);
            var parentDetailCommonPriceRoundFormula = StackManager.GetPriceRoundFormula(parentStackNode);
            // The parent data formulas come from the parent only when it is a StackEntity;
            // otherwise both fall back to "{0}".
            var (parentDetailDataUnitPriceRoundFormula, parentDetailDataPriceRoundFormula) = parentStackNode is StackEntity stackEntity
                ? (stackEntity.UnitPriceRoundFormula.Value, stackEntity.PriceRoundFormula.Value)
                : ("{0}", "{0}");

            // Each summed amount goes, with the branch's survey quantity, quantity and the
            // formulas above, to ActualPriceCalculationModel, whose rounded result becomes the
            // item amount. Kind and area codes pass through unchanged.
            return brothers
                .Select(x => new StackExpenseKindAggregateItemEntity(x.ExpenseKindAggregateCode, x.StackAreaCode,
                    new ActualPriceCalculationModel(
                          x.AggregatePrice
                        , branchStack.SurveyQuantity.ToDecimal()
                        , branchStack.Quantity.ToDecimal()
                        , titleCommonUnitPriceRoundFormula
                        , parentDetailCommonUnitPriceRoundFormula
                        , parentDetailCommonPriceRoundFormula
                        , branchStack.SurveyUnitPriceRoundFormula.Value
                        , parentDetailDataUnitPriceRoundFormula
                        , parentDetailDataPriceRoundFormula
                    ).Result.RoundedValue
                )).ToArray()
                ;
        }

        /// <summary>
        /// Builds the stack's own items before the merge with its children: one per selected kind
        /// with an empty area code, one per non-empty target area with an empty kind code, then one
        /// per selected kind and target area pair. Example: selected K1, area1 "A1" and an empty
        /// area2 give ("K1", "", p), ("", "A1", q), ("K1", "A1", p).
        /// </summary>
        private IEnumerable<StackExpenseKindAggregateItemEntity> GetStackExpenseKindAggregateItems(StackIdElement stackId)
        {
            var result = new List<StackExpenseKindAggregateItemEntity>();

            // Cache for the free-loan machine evaluation, shared by every getAggregatePrice call
            // in this invocation, so the calculation runs at most once per stack.
            decimal? freeLoanMachinePrice = null;

            var stackNodes = StackManager.Construction.StackNodes;
            var stackNode = stackNodes.GetStackNode(stackId);

            // Only StackEntity and estimate-area unit price stacks carry kind selections. Other
            // stacks yield none, and since they also have no areas, they never reach
            // getAggregatePrice's throwing branch.
            IEnumerable<ExpenseKindAggregateEntity> expenseKindAggregates = stackNode.Stack switch
            {
                  StackEntity stackEntity => stackEntity.ExpenseKindAggregates
                , IConstructionPackageDetailEstimateAreaUnitPriceStack estimateAreaUnitPriceStack => estimateAreaUnitPriceStack.ExpenseKindAggregates
                , _ => Enumerable.Empty<ExpenseKindAggregateEntity>()
            };

            //**新規項目：②諸経費工種区分の割合、「③施工規模区分の③9」設定で、施工規模区分は、「各」（見積内訳各行）の場合	
            StackAreaEntity? targetArea1 = stackNode.Stack switch
            {
                StackEntity stackEntity => stackEntity.StackArea1,
                IConstructionPackageDetailEstimateAreaUnitPriceStack => GetStackArea(false),
                _ => null,
            };

            // An estimate-area unit price stack has no areas of its own and borrows those of its
            // parent StackEntity through GetStackArea; other stack types have none.
            StackAreaEntity? targetArea2 = stackNode.Stack switch
            {
                StackEntity stackEntity => stackEntity.StackArea2,
                IConstructionPackageDetailEstimateAreaUnitPriceStack => GetStackArea(true),
                _ => null,
            };
            //**新規項目：②諸経費工種区分の割合、「③施工規模区分の③9」設定で、施工規模区分は、「各」（見積内訳各行）の場合	

            foreach (var expenseKindAggregate in expenseKindAggregates)
            {
                if (expenseKindAggregate.IsSelected.Value)
                {
                    result.Add(new StackExpenseKindAggregateItemEntity(expenseKindAggregate.ExpenseKindAggregateCode.Value, "", getAggregatePrice(expenseKindAggregate)));
                }
            }

            // An area with an empty code is skipped here and in the pair loop below, so it
            // produces no items.
            if (targetArea1 != null && !string.IsNullOrEmpty(targetArea1.StackAreaCode.Value))
            {
                result.Add(new StackExpenseKindAggregateItemEntity("", targetArea1.StackAreaCode.Value, getAggregatePrice()));
            }

            if (targetArea2 != null && !string.IsNullOrEmpty(targetArea2.StackAreaCode.Value))
            {
                result.Add(new StackExpenseKindAggregateItemEntity("", targetArea2.StackAreaCode.Value, getAggregatePrice()));
            }

            // Each per-area kind item reuses the kind's amount, so a selected kind's amount
            // appears once without an area and once more for each valid area.
            foreach (var expenseKindAggregate in expenseKindAggregates)
            {
                if (expenseKindAggregate.IsSelected.Value)
                {
                    if (targetArea1 != null && !string.IsNullOrEmpty(targetArea1.StackAreaCode.Value))
                    {
                        result.Add(new StackExpenseKindAggregateItemEntity(expenseKindAggregate.ExpenseKindAggregateCode.Value, targetArea1.StackAreaCode.Value, getAggregatePrice(expenseKindAggregate)));
                    }

                    if (targetArea2 != null && !string.IsNullOrEmpty(targetArea2.StackAreaCode.Value))
                    {
                        result.Add(new StackExpenseKindAggregateItemEntity(expenseKindAggregate.ExpenseKindAggregateCode.Value, targetArea2.StackAreaCode.Value, getAggregatePrice(expenseKindAggregate)));
                    }
                }
            }

            return result;

            // Returns null when the parent is not a StackEntity, which suppresses that area's
            // items.
            StackAreaEntity? GetStackArea(bool isTargetArea2)
            {
                var parentStack = StackManager.Construction.StackNodes.GetStack(stackNode.ParentStackId) as StackEntity;

                if (parentStack == null)
                {
                    return null;
                }

                return isTargetArea2 ? parentStack.StackArea2 : parentStack.StackArea1;
            }

            // Gives the amount for one item, where a null kind means an area-only item. For a
            // StackEntity, a free-loan target with the FreeLoanMachine kind uses the evaluated
            // free-loan price. A supplied-goods target's area-only item is 0 unless some
            // descendant StackEntity is also a supplied-goods target, and everything else uses
            // Price. For estimate-area stacks, area-only items are 0, and kind items take the
            // matching stored aggregate, or 0 when none matches.
            decimal getAggregatePrice(ExpenseKindAggregateEntity? expenseKindAggregate = null)
            {
                return stackNode.Stack switch
                {
                    StackEntity stackEntity
                    => ((stackEntity.IsFreeLoanMachineTarget && expenseKindAggregate?.ExpenseKindAggregateType.Value == ExpenseKindAggregateType.FreeLoanMachine)
                            ? getFreeLoanMachinePrice(stackEntity) :
                           ((stackEntity.IsSuppliedGoodsTarget && expenseKindAggregate == null)
                            && !StackManager.Construction.StackNodes.GetDescendants(stackEntity).ToArray().OfType<StackEntity>().Any(x => x.IsSuppliedGoodsTarget)) ? 0M :
                            stackEntity.Price.ToDecimal())
                    ,
                    IConstructionPackageDetailEstimateAreaUnitPriceStack estimateAreaUnitPriceStack => expenseKindAggregate == null
                        ? 0M 
                        : estimateAreaUnitPriceStack.StackExpenseKindAggregates?.FirstOrDefault(x => x.ExpenseKindAggregateCode == expenseKindAggregate.ExpenseKindAggregateCode.Value)?.AggregatePrice ?? 0M
                    , _ => throw new NotSupportedException()
                };
            }

            // 無償貸付機械等評価額計算を行う（一度計算した結果は再利用する）
            decimal getFreeLoanMachinePrice(StackEntity stackEntity)
            {
                // Returns the cached value, so a FreeLoanMachine kind with two areas, which asks
                // three times, runs the calculation only once.
                if (freeLoanMachinePrice.HasValue)
                {
                    return freeLoanMachinePrice.Value;
                }

                // The inputs are this stack's general unit price, unit price and quantity, rounded
                // with the parent's price formula.
                var CalculationModel =
                    new FreeLoanMachinePriceCalculationModel(
                        stackEntity.GeneralUnitPrice.ToDecimal(),
                        stackEntity.UnitPrice.ToDecimal(),
                        stackEntity.Quantity.ToDecimal(),
                        StackManager.GetPriceRoundFormula(StackManager.Construction.StackNodes.GetStack(stackNode.ParentStackId))
                    );
                CalculationModel.Execute();

                // A missing result raises an exception instead of caching a value, so the whole
                // aggregation call for this stack propagates the error.
                freeLoanMachinePrice = (CalculationModel.Result ?? throw new Exception("無償貸付機械等評価額計算エラー")).RoundedValue;

                return freeLoanMachinePrice.Value;
            }
        }

        /// <summary>
        /// 全階層を再集計します
        /// </summary>
        /// <param name="stackId"></param>
        public void AggregateLower(StackIdElement stackId)
        {
            if (stackId == null)
            {
                throw new ArgumentNullException();
            }

            // Children are visited before the stack itself, so each child's items are current when
            // the parent merges them. The walk does not descend below a ConstructionPackageDetail
            // stack, whose children keep their existing items.
            if (StackManager.Construction.StackNodes.GetStack(stackId).StackType.Value != StackType.ConstructionPackageDetail)
            {
                foreach (var childStack in StackManager.Construction.StackNodes.GetChildStacks(stackId))
                {
                    AggregateLower(childStack.StackId);
                }
            }

            // Runs for the given stack even when it is a package detail; for the root it does
            // nothing.
            SetStackExpenseKindAggregateItems(stackId);
        }

        /// <summary>
        /// Totals the stored items of the root's direct StackEntity children for each expense
        /// target area, grouped by kind and area code, then rebuilds that area's aggregate tree. An
        /// area with no matching children gets an empty array. The children's items are read as
        /// stored, so they must be aggregated first.
        /// </summary>
        public void SetLevelZeroStackExpenseKindAggregateItems()
        {
            var stackNodes = StackManager.Construction.StackNodes;

            var node = stackNodes.RootStackId;
            var baseStacks = stackNodes.GetChildStacks(node);
            var stacks = baseStacks.OfType<StackEntity>();

            foreach (var area in StackManager.Construction.Expense.ExpenseTargetAreas)
            {
                // Unlike the per-stack grouping, these groups are not sorted; they keep the order
                // in which each code pair first appears.
                var items = stacks
                    .Where(x => x.ExpenseTargetArea.ExpenseTargetAreaId.Value == area.ExpenseTargetAreaId)
                    .SelectMany(x => x.StackExpenseKindAggregateItems)
                    .GroupBy(x => new { x.ExpenseKindAggregateCode, x.StackAreaCode })
                    .Select(x => new StackExpenseKindAggregateItemEntity(x.Key.ExpenseKindAggregateCode, x.Key.StackAreaCode, Privizo.Common.Utility.Utility.SumDecimal(x.Select(r => r.AggregatePrice))));

                area.StackExpenseKindAggregateItems = items.ToArray();
                area.CreateStackAggregateTree();
            }
        }

        /// <summary>
        /// Turns off the free-loan kind on the stack and every descendant, in the regular or
        /// PDF-floated tree, and restores general unit prices on each affected stack.
        /// </summary>
        public void TurnOffFreeLoanMachine(StackIdElement stackId, bool cancelCalculate = false, bool isFloatStack = false)
        {
            if (stackId == null)
            {
                throw new ArgumentNullException();
            }

            TurnOffSpecificExpenseKindAggregate(stackId, ExpenseKindAggregateType.FreeLoanMachine, cancelCalculate, true, true, isFloatStack);
        }

        /// <summary>
        /// Turns off the free-loan kind on the stack and its direct children only. The top call
        /// recurses, but children are visited with isTurnOffLower false, so grandchildren are not.
        /// It always uses the regular tree.
        /// </summary>
        public void TurnOffSpecificLevelFreeLoanMachine(StackIdElement stackId, bool cancelCalculate = false)
        {
            if (stackId == null)
            {
                throw new ArgumentNullException();
            }

            TurnOffSpecificExpenseKindAggregate(stackId, ExpenseKindAggregateType.FreeLoanMachine, cancelCalculate, true, false);
        }

        private void TurnOffSpecificExpenseKindAggregate(StackIdElement stackId, ExpenseKindAggregateType expenseKindAggregateType, bool cancelCalculate, bool restoreGeneralUnitPrice, bool isTurnOffLower, bool isFloatStack = false)
        {
            // Post-order walk that returns true when this stack or any visited descendant was
            // turned off. With isRecursive false, only the stack itself is checked.
            bool _TurnOffSpecificExpenseKindAggregate(StackIdElement id, bool isRecursive)
            {
                var isChildTurnedOff = false;

                if (isRecursive)
                {
                    foreach (var child in isFloatStack ? StackManager.Construction.PDFFloatedStackNodes.GetChildStacks(id) : StackManager.Construction.StackNodes.GetChildStacks(id))
                    {
                        // Children recurse further only when isTurnOffLower is true; otherwise the
                        // depth stops at one level.
                        if (_TurnOffSpecificExpenseKindAggregate(child.StackId, isTurnOffLower))
                        {
                            isChildTurnedOff = true;
                        }
                    }
                }

                var isSelfTurnedOff = false;

                // Only StackEntity stacks that are free-loan targets are changed, and restoring
                // general prices adds a separate undo entry for each such stack.
                if ((isFloatStack ? StackManager.Construction.PDFFloatedStackNodes.GetStack(id) : StackManager.Construction.StackNodes.GetStack(id)) is StackEntity stackEntity && IsValidFreeLoanMachineStack(stackEntity, expenseKindAggregateType))
                {
                    stackEntity.TurnOffSpecificTypeExpenseKindAggregates(expenseKindAggregateType);

                    if (restoreGeneralUnitPrice)
                    {
                        GeneralUnitPriceToUnitPrice(id, isFloatStack);
                    }

                    isSelfTurnedOff = true;
                }

                // The non-short-circuit or is safe here because both flags are already computed,
                // so the result is true if either one is.
                return isChildTurnedOff | isSelfTurnedOff;
            }

            // This entry does no forward work, and its backward action recalculates. It is
            // registered before the changes, so when entries are undone newest first, the
            // recalculation runs after the values are restored.
            UndoRedo.UndoRedo.AddUndo(new RecordableAction(() => { })
                , new RecordableAction(() =>
                {
                    StackManager.CalculateLowerAndUpper(stackId, isFloatStack);
                    StackManager.EvaluateUpperErrors(stackId, isFloatStack);
                })
            );

            // The recalculation entry is added only when something was turned off and
            // cancelCalculate is false. Its forward action carries the recalculation and the upper
            // error evaluation.
            if (_TurnOffSpecificExpenseKindAggregate(stackId, true) && !cancelCalculate)
            {
                UndoRedo.UndoRedo.AddUndo(new RecordableAction(() =>
                {
                    StackManager.CalculateLowerAndUpper(stackId, isFloatStack);
                    StackManager.EvaluateUpperErrors(stackId, isFloatStack);
                })
                , new RecordableAction(() => { })
                );
            }
        }

        /// <summary>
        /// 下位に指定しているものがあるかどうか
        /// </summary>
        /// <param name="stackId"></param>
        public bool IsExistsLowerValidFreeLoanMachine(StackIdElement stackId, bool isFloatStack)
        {
            if (stackId == null)
            {
                throw new ArgumentNullException();
            }

            return IsExistsLowerSpecificExpenseKindAggregate(stackId, x => x.IsFreeLoanMachineTarget, isFloatStack);
        }

        /// <summary>
        /// Depth-first search that stops at the first match. The given stack itself is tested too,
        /// after its descendants, so a match on it alone returns true.
        /// </summary>
        private bool IsExistsLowerSpecificExpenseKindAggregate(StackIdElement stackId, Predicate<StackEntity> predicate, bool isFloatStack)
        {
            bool RecursiveIsExisits(StackIdElement id, bool h)
            {
                foreach (var child in h ? StackManager.Construction.PDFFloatedStackNodes.GetChildStacks(id) : StackManager.Construction.StackNodes.GetChildStacks(id))
                {
                    if (RecursiveIsExisits(child.StackId, h))
                    {
                        return true;
                    }
                }

                if ((h ? StackManager.Construction.PDFFloatedStackNodes.GetStack(id) : StackManager.Construction.StackNodes.GetStack(id)) is StackEntity stackEntity && predicate(stackEntity))
                {
                    return true;
                }

                return false;
            }

            return RecursiveIsExisits(stackId, isFloatStack);
        }

        /// <summary>
        /// Only FreeLoanMachine is supported, and it checks IsFreeLoanMachineTarget. Any other type
        /// throws, so TurnOffSpecificExpenseKindAggregate works only for that type.
        /// </summary>
        internal static bool IsValidFreeLoanMachineStack(StackEntity stackEntity, ExpenseKindAggregateType expenseKindAggregateType)
        {
            return expenseKindAggregateType switch
            {
                ExpenseKindAggregateType.FreeLoanMachine => stackEntity.IsFreeLoanMachineTarget,
                _ => throw new Exception(),
            };
        }
    }
}
