/*
 * Recalculates nodes of a cost-estimate stack tree and picks the rounding formula for each value.
 * A stack's own override is used when its flag is set; otherwise the construction-wide default for
 * its kind and price table type applies. RecalculationSelf dispatches by stack type to root,
 * branch, package or leaf routines. These run a fixed sequence of calculations against either
 * Construction.StackNodes or, when isFloatStack is true, Construction.PDFFloatedStackNodes.
 * Sundry-expense and rate lines are ordered by dependency before calculation, and circular or
 * multiple rounding lines are blanked and flagged through UndoRedo. Expense-kind aggregates are
 * refreshed only for the main tree, never the floated one.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.StackRoundSetting;
using Privizo.Core.Interfaces.RoundSetting;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Interfaces.StackRoundSetting;
using Privizo.Core.UndoRedo;
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Managers
{
    public sealed partial class StackManager : BaseManager
    {
        /// <summary>
        /// Returns the stack as an IStack that takes part in quantity calculation, or null when it
        /// does not. Null is returned for the excluded kinds, for any non-IStack input and for
        /// null.
        /// </summary>
        public IStack ConvertToQuantityCalculationTargetStack(IBaseStack baseStack)
        {
            switch (baseStack)
            {
                // The excluded kinds are matched before the IStack case, so any of them that also
                // implement IStack still yield null.
                case RootStackEntity _:
                case IClassificationStack _:
                case ISystemUnitPriceStack _:
                case AdjustmentPriceStackEntity _:
                    return null;
                case IStack stack:
                    return stack;
            }
            return null;
        }
        /// <summary>
        /// Picks the quantity rounding applied to a yardstick's detail rows: the stack's own
        /// DetailsQuantityRoundSetting when overridden, otherwise the yardstick default for the
        /// given price table type.
        /// </summary>
        private QuantityRoundSettingEntity GetYardstickChildRoundSetting(YardstickStackRoundSettingEntity stackRoundSeting, PriceTableType priceTableType)
        {
            QuantityRoundSettingEntity quantityRoundSetting;
            // With a null stack setting the null-conditional makes the comparison false, so the
            // default is used rather than throwing.
            if (stackRoundSeting?.IsIndividualRoundSettingDetailsQuantity.Value == true)
            {
                quantityRoundSetting = stackRoundSeting.DetailsQuantityRoundSetting;
            }
            else
            {
                quantityRoundSetting = Construction.RoundSetting.GetYardstickRoundSetting(priceTableType).DetailsQuantityRoundSetting;
            }
            return quantityRoundSetting;
        }
        /// <summary>
        /// Like the yardstick version, but the choice also depends on the child's
        /// BasicUnitPriceType. For example, a Labor child under a stack whose override flag is on
        /// gets DetailsQuantityLaborCostRoundSetting from the stack. With the flag off, it gets the
        /// same member of the machine-operation default for priceTableType.
        /// </summary>
        private QuantityRoundSettingEntity GetMachineOperationChildRoundSetting(MachineOperationStackRoundSettingEntity stackRoundSetting, PriceTableType priceTableType, IStack child)
        {
            QuantityRoundSettingEntity quantityRoundSetting = null;
            BasicUnitPriceType basicUnitPriceType = GetBasicUnitPriceType(child);
            // Both branches map the same four cases to the same member names, so overridden and
            // default settings stay parallel; any type other than LossRateCost, Labor and WearCost
            // falls to the Other setting.
            if (stackRoundSetting?.IsIndividualRoundSettingDetailsQuantity.Value == true)
            {
                switch (basicUnitPriceType)
                {
                    case BasicUnitPriceType.LossRateCost:
                        quantityRoundSetting = stackRoundSetting.DetailsQuantityLossRoundSetting;
                        break;
                    case BasicUnitPriceType.Labor:
                        quantityRoundSetting = stackRoundSetting.DetailsQuantityLaborCostRoundSetting;
                        break;
                    case BasicUnitPriceType.WearCost:
                        quantityRoundSetting = stackRoundSetting.DetailsQuantityWearCostRoundSetting;
                        break;
                    default:
                        quantityRoundSetting = stackRoundSetting.DetailsQuantityOtherRoundSetting;
                        break;
                }
                return quantityRoundSetting;
            }
            MachineOperationRoundSettingEntity machineOperationRoundSetting = Construction.RoundSetting.GetMachineOperationRoundSetting(priceTableType);
            switch (basicUnitPriceType)
            {
                case BasicUnitPriceType.LossRateCost:
                    quantityRoundSetting = machineOperationRoundSetting.DetailsQuantityLossRoundSetting;
                    break;
                case BasicUnitPriceType.Labor:
                    quantityRoundSetting = machineOperationRoundSetting.DetailsQuantityLaborCostRoundSetting;
                    break;
                case BasicUnitPriceType.WearCost:
                    quantityRoundSetting = machineOperationRoundSetting.DetailsQuantityWearCostRoundSetting;
                    break;
                default:
                    quantityRoundSetting = machineOperationRoundSetting.DetailsQuantityOtherRoundSetting;
                    break;
            }
            return quantityRoundSetting;

            // Children that are neither special nor ordinary basic unit price stacks yield
            // default(BasicUnitPriceType), which the callers then match like any other value.
            BasicUnitPriceType GetBasicUnitPriceType(IStack stack)
            {
                switch (stack)
                {
                    // The special entity is tested first, so it is read through its own
                    // BasicUnitPriceType property rather than through the interface.
                    case SpecialBasicUnitPriceStackEntity specialBasicUnitPrice:
                        return specialBasicUnitPrice.BasicUnitPriceType;
                    case IBasicUnitPriceStack basicUnitPrice:
                        return basicUnitPrice.BasicUnitPriceType;
                }
                return default(BasicUnitPriceType);
            }
        }
        /// <summary>
        /// Returns the detail price rounding as a formula string. The stack's own
        /// DetailsPriceRoundSetting is used when IsIndividualRoundSettingDetailsPrice is set;
        /// otherwise the default from GetRoundSetting is used.
        /// </summary>
        internal string GetPriceRoundFormula(BaseStackEntity parentStack)
        {
            // A null argument matches no case and ends in NotSupportedException.
            switch (parentStack)
            {
                case BaseStackEntity stack:
                    ICommonBranchStackRoundSetting stackRoundSetting = GetStackRoundSetting(stack);
                    if (stackRoundSetting != null && stackRoundSetting.IsIndividualRoundSettingDetailsPrice.Value)
                    {
                        return stackRoundSetting.DetailsPriceRoundSetting.ToString();
                    }
                    BaseStackEntity parentStack2 = stack;
                    ICommonBranchRoundSetting roundSetting = GetRoundSetting(parentStack2);
                    if (roundSetting != null)
                    {
                        return roundSetting.DetailsPriceRoundSetting.ToString();
                    }
                    // A package detail has neither kind of setting, so it gets the bare
                    // placeholder formula and its price passes through without a rounding
                    // expression.
                    if (stack is ConstructionPackageDetailStackEntity)
                    {
                        return "{0}";
                    }
                    break;
            }
            // Reached for null or for any stack that has no default setting and is not a package
            // detail.
            throw new System.NotSupportedException();
        }
        internal IEnumerable<ConstructionPackageDetailsStackRoundSettingEntity> GetConstructionPackageStackRoundSettings(BaseStackEntity baseStack)
        {
            switch (baseStack)
            {
                case ConstructionPackageStackEntity constructionPackage:
                    return constructionPackage.RoundSettings;
                case SpecialConstructionPackageStackEntity specialConstructionPackage:
                    return specialConstructionPackage.RoundSettings;
            }
            return null;
        }
        /// <summary>
        /// Maps each stack kind that carries per-stack rounding overrides to that object; other
        /// kinds, and null, give null, which callers treat as "use defaults".
        /// </summary>
        internal ICommonBranchStackRoundSetting GetStackRoundSetting(BaseStackEntity baseStack)
        {
            switch (baseStack)
            {
                case ClassificationStackEntity classification:
                    return classification.RoundSettings;
                case YardstickStackEntity yardstick:
                    return yardstick.RoundSetting;
                case SpecialYardstickStackEntity specialYardstick:
                    return specialYardstick.RoundSetting;
                case MachineOperationStackEntity machineOperation:
                    return machineOperation.RoundSetting;
                case SpecialMachineOperationStackEntity specialMachineOperation:
                    return specialMachineOperation.RoundSetting;
            }
            return null;
        }
        /// <summary>
        /// Maps a stack to the construction-wide default rounding for its kind. Yardstick and
        /// machine-operation defaults are chosen by the stack's own PriceTableType. Kinds without
        /// defaults give null.
        /// </summary>
        internal ICommonBranchRoundSetting GetRoundSetting(BaseStackEntity baseStack)
        {
            switch (baseStack)
            {
                // The root shares the classification defaults.
                case RootStackEntity _:
                case ClassificationStackEntity _:
                    return Construction.RoundSetting.Classification;
                case YardstickStackEntity yardstick:
                    return Construction.RoundSetting.GetYardstickRoundSetting(yardstick.PriceTableType.Value);
                case SpecialYardstickStackEntity specialYardstick:
                    return Construction.RoundSetting.GetYardstickRoundSetting(specialYardstick.PriceTableType.Value);
                case MachineOperationStackEntity machineOperation:
                    return Construction.RoundSetting.GetMachineOperationRoundSetting(machineOperation.PriceTableType.Value);
                case SpecialMachineOperationStackEntity specialMachineOperation:
                    return Construction.RoundSetting.GetMachineOperationRoundSetting(specialMachineOperation.PriceTableType.Value);
            }
            return null;
        }
        /// <summary>
        /// Same lookup pattern as GetPriceRoundFormula, but for the title unit price. There is no
        /// placeholder fallback here, so any stack without a default setting throws
        /// NotSupportedException.
        /// </summary>
        internal string GetSurveyUnitPriceRoundFormula(BaseStackEntity stack)
        {
            switch (stack)
            {
                case BaseStackEntity parentStack:
                    ICommonBranchStackRoundSetting stackRoundSetting = GetStackRoundSetting(parentStack);
                    if (stackRoundSetting != null && stackRoundSetting.IsIndividualRoundSettingTitleUnitPrice.Value)
                    {
                        return stackRoundSetting.TitleUnitPriceRoundSetting.ToString();
                    }
                    BaseStackEntity parentStack2 = parentStack;
                    ICommonBranchRoundSetting roundSetting = GetRoundSetting(parentStack2);
                    if (roundSetting != null)
                    {
                        return roundSetting.TitleUnitPriceRoundSetting.ToString();
                    }
                    break;
            }
            throw new System.NotSupportedException();
        }
        /// <summary>
        /// Clears every per-stack rounding override flag in the main tree, starting at the root.
        /// Only the flags change; the override settings themselves are left as stored.
        /// </summary>
        public void SetNonIndividualRoundSetting()
        {
            TurnOffLowerRoundSetting((BaseStackEntity)Construction.StackNodes.RootNode.Stack);

            void TurnOffLowerRoundSetting(BaseStackEntity baseStack)
            {
                // Children are processed before their parent, so the walk is post-order and
                // reaches every descendant through GetChildStacks.
                foreach (BaseStackEntity childStack in Construction.StackNodes.GetChildStacks(baseStack.StackId))
                {
                    TurnOffLowerRoundSetting(childStack);
                }

                // The five title and detail flags are common to all branch settings; the
                // detail-quantity flag exists only on yardstick and machine-operation settings,
                // hence the switch.
                ICommonBranchStackRoundSetting stackRoundSetting = GetStackRoundSetting(baseStack);
                if (stackRoundSetting != null)
                {
                    stackRoundSetting.IsIndividualRoundSettingTitleUnitPrice.Value = false;
                    stackRoundSetting.IsIndividualRoundSettingTitleSundryExpenseRound.Value = false;
                    stackRoundSetting.IsIndividualRoundSettingTitleSundryExpenseRateRound.Value = false;
                    stackRoundSetting.IsIndividualRoundSettingDetailsUnitPrice.Value = false;
                    stackRoundSetting.IsIndividualRoundSettingDetailsPrice.Value = false;
                    switch (stackRoundSetting)
                    {
                        case ClassificationStackRoundSettingEntity _:
                            break;
                        case YardstickStackRoundSettingEntity yardstickStackRoundSetting:
                            yardstickStackRoundSetting.IsIndividualRoundSettingDetailsQuantity.Value = false;
                            break;
                        case MachineOperationStackRoundSettingEntity machineOperationStackRoundSetting:
                            machineOperationStackRoundSetting.IsIndividualRoundSettingDetailsQuantity.Value = false;
                            break;
                    }
                }
                else
                {
                    // Stacks without a branch setting may be construction packages, whose
                    // per-detail settings each carry a single override flag.
                    IEnumerable<ConstructionPackageDetailsStackRoundSettingEntity> constructionPackageDetailsStackRoundSettings = GetConstructionPackageStackRoundSettings(baseStack);
                    if (constructionPackageDetailsStackRoundSettings != null)
                    {
                        foreach (ConstructionPackageDetailsStackRoundSettingEntity constructionPackageDetailsStackRoundSetting in constructionPackageDetailsStackRoundSettings)
                        {
                            constructionPackageDetailsStackRoundSetting.IsIndividualRoundSetting.Value = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Recalculates one node according to its StackType. isFloatStack selects the floated PDF
        /// node set instead of the main one. Stack types not listed fall through and nothing is
        /// recalculated.
        /// </summary>
        private void RecalculationSelf(StackIdElement stackId, bool isFloatStack = false)
        {
            StackNodeEntity selfStackNode = isFloatStack ? Construction.PDFFloatedStackNodes.GetStackNode(stackId) : Construction.StackNodes.GetStackNode(stackId);
            switch (selfStackNode.Stack.StackType.Value)
            {
                case StackType.Root:
                    RecalculationRoot(stackId, isFloatStack);
                    break;
                case StackType.Classification:
                case StackType.BasicBreakdown:
                case StackType.BasicCompositeUnitPrice:
                case StackType.BasicCommonExpense:
                case StackType.BasicCommonExpenseSummary:
                case StackType.BasicWinterCost:
                    RecalculationBranch(stackId, isFloatStack);
                    break;
                case StackType.BasicWinterCosts:
                case StackType.ConstructionPackage:
                case StackType.SpecialConstructionPackage:
                    RecalculationConstructionPackage(stackId, isFloatStack);
                    break;
                case StackType.StructurePdfSpecification:
                case StackType.StructurePdfSpecificationDetail:
                    // PDF specification rows take their estimate-area unit prices straight from
                    // their first child. The copy happens only when that child exists and is a
                    // StackEntity; otherwise the values stay as they were.
                    IConstructionPackageDetailEstimateAreaUnitPriceStack estimateAreaUnitPriceStack = selfStackNode.Stack as IConstructionPackageDetailEstimateAreaUnitPriceStack;
                    if (estimateAreaUnitPriceStack != null)
                    {
                        BaseStackEntity stack = isFloatStack ? Construction.PDFFloatedStackNodes.GetChildStacks(estimateAreaUnitPriceStack.StackId).FirstOrDefault() : Construction.StackNodes.GetChildStacks(estimateAreaUnitPriceStack.StackId).FirstOrDefault();
                        if (stack != null)
                        {
                            switch (stack)
                            {
                                case StackEntity baseStack:
                                    estimateAreaUnitPriceStack.SourceEstimateAreaUnitPrice.Value = baseStack.SourceUnitPrice.Value;
                                    estimateAreaUnitPriceStack.EstimateAreaUnitPrice.Value = baseStack.UnitPrice.Value;
                                    break;
                            }
                        }
                    }
                    // Aggregates are maintained only for the main tree; floated nodes skip this
                    // step, as everywhere else in this class.
                    if (!isFloatStack)
                    {
                        ExpenseKindAggregateManager.SetStackExpenseKindAggregateItems(stackId);
                    }

                    break;
                case StackType.Yardstick:
                case StackType.MachineOperation:
                case StackType.SpecialYardstick:
                case StackType.SpecialMachineOperation:
                case StackType.BasicUnitPrice:
                    RecalculationLeaf(stackId, isFloatStack);
                    break;
            }
        }
        /// <summary>
        /// The root has no quantity or price of its own here. Only its sundry-expense and rate
        /// lines are computed, followed by the level-zero aggregate for the main tree.
        /// </summary>
        private void RecalculationRoot(StackIdElement stackId, bool isFloatStack)
        {
            CalculateSystemUnitPrices(stackId, isFloatStack);
            if (!isFloatStack)
            {
                ExpenseKindAggregateManager.SetLevelZeroStackExpenseKindAggregateItems();
            }
        }
        /// <summary>
        /// Branches settle their sundry-expense and rate lines first. Then, in this fixed order,
        /// they compute total price, survey unit price and adjustment price, set the unit price,
        /// and compute quantity, unit price and price.
        /// </summary>
        private void RecalculationBranch(StackIdElement stackId, bool isFloatStack)
        {
            CalculateSystemUnitPrices(stackId, isFloatStack);
            CalculateTotalPrice(stackId, isFloatStack);
            CalculateSurveyUnitPrice(stackId, isFloatStack);
            CalculateAdjustmentPrice(stackId, isFloatStack);
            SetUnitPrice(stackId, isFloatStack);
            CalculateQuantity(stackId, isFloatStack);
            CalculateUnitPrice(stackId, isFloatStack);
            CalculatePrice(stackId, isFloatStack);
        }
        /// <summary>
        /// Leaves run only the last three steps of the branch sequence.
        /// </summary>
        private void RecalculationLeaf(StackIdElement stackId, bool isFloatStack)
        {
            CalculateQuantity(stackId, isFloatStack);
            CalculateUnitPrice(stackId, isFloatStack);
            CalculatePrice(stackId, isFloatStack);
        }
        /// <summary>
        /// The node is looked up in the tree that isFloatStack selects, and the flag is passed on
        /// to the package calculation and the later steps.
        /// </summary>
        private void RecalculationConstructionPackage(StackIdElement stackId, bool isFloatStack)
        {
            StackNodeEntity selfStackNode = isFloatStack ? Construction.PDFFloatedStackNodes.GetStackNode(stackId) : Construction.StackNodes.GetStackNode(stackId);
            IBranchStack branchStack = selfStackNode.Stack as IBranchStack;
            // A user-entered unit price keeps the survey unit price the user gave, so only the
            // calculation from the detail rows is skipped; quantity and price still follow.
            if (branchStack == null || !branchStack.IsUserInputUnitPrice.Value)
            {
                // The calculation manager is created only for the work its constructor does; the
                // instance itself is discarded.
                _ = new ConstructionPackageCalculationManager(this, selfStackNode, isFloatStack);
            }
            SetUnitPrice(stackId, isFloatStack);
            CalculateQuantity(stackId, isFloatStack);
            CalculateUnitPrice(stackId, isFloatStack);
            CalculatePrice(stackId, isFloatStack);
        }
        public void AggregateLower(StackIdElement stackId)
        {
            ExpenseKindAggregateManager.AggregateLower(stackId);
        }
        /// <summary>
        /// Calculates each sundry-expense and rate line under stackId in the order built by
        /// GetSystemUnitPriceCalculateOrder. A null order means either no such lines or an error
        /// that has already been flagged, and then nothing is calculated.
        /// </summary>
        public void CalculateSystemUnitPrices(StackIdElement stackId, bool isFloatStack = false)
        {
            IEnumerable<SystemUnitPriceStackEntity> calcOrders = GetSystemUnitPriceCalculateOrder(stackId, isFloatStack);
            if (calcOrders != null)
            {
                foreach (SystemUnitPriceStackEntity calcOrder in calcOrders)
                {
                    // Sundry expenses also receive the parent stackId; rate details are calculated
                    // from the line alone.
                    switch (calcOrder)
                    {
                        case SundryExpenseStackEntity sundryExpense:
                            CalculateSundryExpense(sundryExpense, stackId, isFloatStack);
                            break;
                        case RateDetailStackEntity rateDetail:
                            CalculateRateDetail(rateDetail, isFloatStack);
                            break;
                    }
                    // Each line's expense-kind aggregate is refreshed right after it is
                    // calculated, so later lines in the order see earlier results.
                    if (!isFloatStack)
                    {
                        ExpenseKindAggregateManager.SetStackExpenseKindAggregateItems(calcOrder.StackId);
                    }
                }
            }
        }
        /// <summary>
        /// Builds the calculation order for the sundry-expense and rate lines directly under
        /// stackId. Returns null if there are none, or after flagging circular references or
        /// multiple rounding lines; in those cases none of the lines are calculated.
        /// </summary>
        private IEnumerable<SystemUnitPriceStackEntity> GetSystemUnitPriceCalculateOrder(StackIdElement stackId, bool isFloatStack = false)
        {
            List<BaseStackEntity> systemBaseStacks = (isFloatStack ? Construction.PDFFloatedStackNodes.GetChildStacks(stackId) : Construction.StackNodes.GetChildStacks(stackId))
                                        .Where(x => (x.StackType.Value == StackType.SundryExpense)
                                                 || (x.StackType.Value == StackType.RateDetail))
                                               .ToList();
            // Returning here adds no undo entry and clears no errors.
            if (systemBaseStacks.Count() == 0)
            {
                return null;
            }
            // Pairs with the entries added on the error paths, so the parent's errors are
            // re-evaluated when the history passes this recalculation in either direction.
            UndoRedo.UndoRedo.AddUndo(() => { }, () => { EvaluateUpperErrors(stackId, true); });
            List<SystemUnitPriceStackEntity> calcTargetSystemBaseStacks = new List<SystemUnitPriceStackEntity>();
            // Previous calculation errors are removed first, so a circular or multi-rounding flag
            // from an earlier run does not linger once the cause is gone.
            foreach (BaseStackEntity systemBaseStack in systemBaseStacks)
            {
                StackErrorManager.RemoveSystemUnitPriceCalculationErrors(systemBaseStack);
            }

            // With multiple sundry-expense rounding allowed, every line is used in child order,
            // with no dependency sorting and no error checks.
            if (Construction.RoundSetting.Other.IsEnableMultiSundryExpenseRound.Value)
            {
                calcTargetSystemBaseStacks.AddRange(systemBaseStacks.Cast<SystemUnitPriceCalculateStackEntity>());
            }
            else
            {
                // Dependency candidates are all rate details plus the sundry expenses whose
                // applied process type is RecoverFractionMachining. The other sundry expenses are
                // handled separately below.
                List<SystemUnitPriceCalculateStackEntity> systemUnitPricesRateDetail = systemBaseStacks.Where(x => (x is SundryExpenseStackEntity sundryExpense && Construction.RoundSetting.Other.GetApplySundryExpenseProcessType(sundryExpense.SundryExpenseProcessType.Value) == SundryExpenseProcessType.RecoverFractionMachining) || x is RateDetailStackEntity).Cast<SystemUnitPriceCalculateStackEntity>().ToList();
                for (int i = 0; i < 6; i++) // 循環参照判定は6繰り返し
                {
                    // The loop iterates over a snapshot because items are removed while iterating.
                    // An item moves to the order once GetIsSystemUnitPriceTarget, given its
                    // SundryExpenseNumber and the items still waiting, returns false. Removing it
                    // can release items that were blocked, which then move in a later pass.
                    foreach (SystemUnitPriceCalculateStackEntity systemUnitPriceCalcSundaryExpense in systemUnitPricesRateDetail.ToArray())
                    {
                        if (!GetIsSystemUnitPriceTarget(systemUnitPriceCalcSundaryExpense.SundryExpenseNumber, systemUnitPricesRateDetail))
                        {
                            calcTargetSystemBaseStacks.Add(systemUnitPriceCalcSundaryExpense);
                            systemUnitPricesRateDetail.Remove(systemUnitPriceCalcSundaryExpense);
                        }
                    }
                }
                // Anything still waiting after the passes has its unit price and price fields
                // blanked and gets the circular-calculation status. Lines that were already
                // ordered are not calculated either, because null is returned.
                if (systemUnitPricesRateDetail.Count() > 0) // 循環参照エラー処理
                {
                    foreach (SystemUnitPriceCalculateStackEntity systemUnitPriceRate in systemUnitPricesRateDetail)
                    {
                        systemUnitPriceRate.SourceUnitPrice.Value = string.Empty;
                        systemUnitPriceRate.UnitPrice.Value = string.Empty;
                        systemUnitPriceRate.SourcePrice.Value = string.Empty;
                        systemUnitPriceRate.Price.Value = string.Empty;
                        // The two AddUndo calls around the status change put EvaluateUpperErrors
                        // in opposite slots, so upper errors are re-evaluated whichever way the
                        // history crosses this change.
                        UndoRedo.UndoRedo.AddUndo(() => { }, () => { EvaluateUpperErrors(systemUnitPriceRate, false); });
                        systemUnitPriceRate.Status.Add(StackErrorManager.GetCirculateCalculationStatus());
                        UndoRedo.UndoRedo.AddUndo(() => { EvaluateUpperErrors(systemUnitPriceRate, false); }, () => { });
                    }
                    UndoRedo.UndoRedo.AddUndo(() => { EvaluateUpperErrors(stackId, true); }, () => { });
                    return null;
                }

                // What remains are the rounding sundry expenses; at most one of them may exist
                // when multiple rounding is disabled.
                List<SundryExpenseStackEntity> sundryExpenses = systemBaseStacks.OfType<SundryExpenseStackEntity>().Where(x => Construction.RoundSetting.Other.GetApplySundryExpenseProcessType(x.SundryExpenseProcessType.Value) != SundryExpenseProcessType.RecoverFractionMachining).ToList();
                // With two or more, every one is blanked and flagged, and null is returned, so no
                // rate details are calculated either.
                if (sundryExpenses.Count() > 1 && !Construction.RoundSetting.Other.IsEnableMultiSundryExpenseRound.Value)
                {
                    foreach (SundryExpenseStackEntity sundryExpenseRound in sundryExpenses) // 複数端数処理の削除
                    {
                        sundryExpenseRound.SourceUnitPrice.Value = string.Empty;
                        sundryExpenseRound.UnitPrice.Value = string.Empty;
                        sundryExpenseRound.SourcePrice.Value = string.Empty;
                        sundryExpenseRound.Price.Value = string.Empty;
                        UndoRedo.UndoRedo.AddUndo(() => { }, () => { EvaluateUpperErrors(sundryExpenseRound, false); });
                        sundryExpenseRound.Status.Add(StackErrorManager.GetSundryExpenseMultiRoundingRowsStatus());
                        UndoRedo.UndoRedo.AddUndo(() => { EvaluateUpperErrors(sundryExpenseRound, false); }, () => { });
                    }
                    UndoRedo.UndoRedo.AddUndo(() => { EvaluateUpperErrors(stackId, true); }, () => { });
                    return null;
                }
                else if (sundryExpenses.Count() == 1)
                {
                    // The single rounding line is appended after all dependency-ordered lines. For
                    // example, two rate details and one rounding line give the order rate, rate,
                    // rounding.
                    calcTargetSystemBaseStacks.Add(sundryExpenses.First());
                }
                else
                {
                    // Reached only with zero rounding lines, so this adds nothing.
                    calcTargetSystemBaseStacks.AddRange(sundryExpenses);
                }
            }
            // Holds all lines in child order when multiple rounding is allowed; otherwise it holds
            // the dependency-ordered lines followed by at most one rounding line.
            return calcTargetSystemBaseStacks;
        }
    }
}
