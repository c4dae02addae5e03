/*
 * Calculates and stores the survey unit price of a construction package stack node, and all of the
 * work runs inside the constructor. It resolves the package header, following a special package's
 * source when it has one, and loads that header's formula set and the node's own round settings.
 * With no child rows, or for a temporary package, it writes zero and stops. Otherwise it prices
 * each estimate-area detail, writes expense-kind aggregates to it, aggregates below it (in the
 * main tree only) and collects supplied-goods prices. It then passes the per-type detail values
 * to the estimate unit price model and writes that result to the branch stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Types;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.StackRoundSetting;
using Privizo.Core.Entities.Master.ConstructionPackages;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.RoundSetting;



using Privizo.Core.CalculationModels.ConstructionPackage;
using Privizo.Core.CalculationModels.ConstructionPackage.EstimateUnitPrice;
using Privizo.Core.CalculationModels.ConstructionPackage.EstimateUnitPrice.CalculationEntities;
using Privizo.Core.Interfaces.Stack;

namespace Privizo.Core.Managers
{
    /// <summary>
    /// Has no public methods, so each construction performs one full calculation and write-back for
    /// one stack node.
    /// </summary>
    public class ConstructionPackageCalculationManager
    {
        private StackManager StackManager { get; }
        private StackNodeEntity TargetStackNode { get; }
        /// <summary>
        /// True when the target is in the PDF floated tree; its detail rows are then read from
        /// that tree, and AggregateLower, which works on the main tree, is skipped.
        /// </summary>
        private bool IsFloatStack { get; }

        /// <summary>
        /// Round settings held on the target stack itself; every calculation data object receives
        /// these alongside the construction-wide package round settings.
        /// </summary>
        private IEnumerable<ConstructionPackageDetailsStackRoundSettingEntity> StackRoundSettings { get; }
        /// <summary>
        /// Formulas for the header's package, looked up by formula type in GetCalculationData.
        /// </summary>
        private ConstructionPackageFormulaSet FormulaSet { get; }

        public ConstructionPackageCalculationManager(StackManager stackManager, StackNodeEntity stackNode, bool isFloatStack = false)
        {
            // Both guards throw ArgumentNullException without a parameter name.
            StackManager = stackManager ?? throw new ArgumentNullException();
            TargetStackNode = stackNode ?? throw new ArgumentNullException();
            IsFloatStack = isFloatStack;
            // Throws NotSupportedException unless the target is a regular or special construction
            // package stack.
            var header = GetHeader();
            var headerStack = header.headerStack;
            var isTemporary = header.isTemporary;
            var children = (IsFloatStack ? StackManager.Construction.PDFFloatedStackNodes : StackManager.Construction.StackNodes).GetChildStackNodes(TargetStackNode.Stack.StackId);
            // The header passed here is the source package when a special package has one, so the
            // formulas come from that source.
            FormulaSet = stackManager.Construction.DynamicMasterData.ConstructionPackageMasterData.GetConstructionPackageFormulaSet(headerStack);
            // Must be assigned before the first GetCalculationData call, because every calculation
            // data object captures it.
            StackRoundSettings = GetStackRoundSettings();

            // A temporary package is zeroed even when it has detail rows.
            if(!children.Any() || isTemporary)
            {
                // The target must be a BranchStackEntity; any other stack type raises a plain
                // Exception.
                var supply = TargetStackNode.Stack as BranchStackEntity ?? throw new Exception();
                supply.SourceSurveyUnitPrice.Value = 0.ToString();
                supply.SurveyUnitPrice.Value = 0.ToString();
                return;
            }

            // Uses the first child whose detail type is StandardUnitPrice; without one, a default
            // calculation entity is used.
            var standardUnitPrice = GetConstructionPackageDetailStandardUnitPrice(children, ConstructionPackageDetailType.StandardUnitPrice);

            List<string> suppliedGoodsTargetValues = new List<string>();
            // GetEstimateAreas returns a nullable tuple, and OfType drops the nulls. Only details
            // that implement the estimate-area interface and have at least one child stack remain.
            // ToArray materializes the list before the loop changes the stacks.
            foreach(var estimate in children.Select(x =>GetEstimateAreas(x)).OfType<(IConstructionPackageDetailEstimateAreaUnitPriceStack estimate, StackEntity data)>().ToArray())
            {
                var detail = estimate.estimate;
                // Labor cost and expense-kind formula data are rebuilt for each detail from the
                // same formula set and round settings.
                var laborCost = GetCalculationData(ConstructionPackageFormulaType.LaborCost);
                var expenses = GetCalculationData(ConstructionPackageFormulaType.ExpenseKindAggregate);
                // Combines the package standard unit price with this detail's rate and area unit
                // prices; the string Result is the detail's actual price.
                var price = new ConstructionPackageDetailActualPriceCalculationModel(
                        standardUnitPrice.StandardUnitPrice.ToString(),
                        detail.ConstitutionRate.Value,
                        detail.StandardAreaUnitPrice.Value,
                        detail.EstimateAreaUnitPrice.Value,
                        laborCost, expenses).Result;

                // Replaces the detail's stack expense-kind aggregates before AggregateLower runs,
                // so the aggregation sees the new values.
                SetStackExpenseKindAggregates(detail, price);

                // Only details flagged as supplied-goods targets add to the sum; every detail
                // still gets its aggregates, and in the main tree its lower aggregation.
                if(detail.IsSuppliedGoodsTarget)
                {
                    suppliedGoodsTargetValues.Add(price);
                }

                if (!IsFloatStack)
                {
                    StackManager.AggregateLower(detail.StackId);
                }
            }

            // Stays null when no detail is a supplied-goods target, and that null selects the
            // plain area-unit-price formula below.
            var suppliedGoodsSum = suppliedGoodsTargetValues.Any()
                ? new SuppliedGoodsSumCalculationModel(suppliedGoodsTargetValues).ResultSuppliedGoodsSumValue
                : null;

            // For example, two supplied-goods prices give a non-null sum, so the
            // AreaUnitPriceHasSuppliedGoods formula is used.
            var areaUnitPrice = suppliedGoodsSum is null
                ? GetCalculationData(ConstructionPackageFormulaType.AreaUnitPrice)
                : GetCalculationData(ConstructionPackageFormulaType.AreaUnitPriceHasSuppliedGoods);
            // Each argument is taken from the first child of the named detail type; a type with no
            // child falls back to a default entity instead of failing.
            var estimateModel =
                new EstimateUnitPriceCalculationModel(standardUnitPrice,
                    GetConstructionPackageDetailRate(children, ConstructionPackageDetailType.NewLaborProductivity),
                    GetConstructionPackageDetailEstimateAreaUnitPrice(children, ConstructionPackageDetailType.ConstructEquipmentCost),
                    GetConstructionPackageDetailEstimateAreaUnitPrice(children, ConstructionPackageDetailType.LaborCost),
                    GetConstructionPackageDetailEstimateAreaUnitPrice(children, ConstructionPackageDetailType.ExpenseKindAggregate),
                    GetConstructionPackageDetailRate(children, ConstructionPackageDetailType.OthersIndirectCostRate),
                    GetConstructionPackageDetailEstimateAreaUnitPrice(children, ConstructionPackageDetailType.UnitUnitCostRateTarget),
                    GetConstructionPackageDetailEstimateAreaUnitPrice(children, ConstructionPackageDetailType.ExpensesRateTarget),
                    GetConstructionPackageDetailEstimateAreaUnitPrice(children, ConstructionPackageDetailType.OthersExpensesRateTarget),
                    GetConstructionPackageDetailEstimateAreaUnitPrice(children, ConstructionPackageDetailType.OthersFreightRateTarget),
                    GetConstructionPackageDetailRate(children, ConstructionPackageDetailType.GeneralExpensesRate),
                    GetConstructionPackageDetailEstimateAreaUnitPrice(children, ConstructionPackageDetailType.SiteManagementFeeRateTarget),
                    GetConstructionPackageDetailEstimateAreaUnitPrice(children, ConstructionPackageDetailType.UnitIndirectConstructionCostTarget),
                    GetConstructionPackageDetailEstimateAreaUnitPrice(children, ConstructionPackageDetailType.GeneralExpenseRateTarget),
                    GetConstructionPackageDetailEstimateAreaUnitPrice(children, ConstructionPackageDetailType.ProfitRateTarget),
                    GetConstructionPackageDetailEstimateAreaUnitPrice(children, ConstructionPackageDetailType.ConstructionCostIncludeProfitTarget),
                    suppliedGoodsSum,
                    areaUnitPrice);

                var resultValue = estimateModel.Result.Price.ToString();

            // The same result is written to both the source and the current survey unit price, as
            // in the zero path.
            var supply2 = TargetStackNode.Stack as BranchStackEntity ?? throw new Exception();
            supply2.SourceSurveyUnitPrice.Value = resultValue;
            supply2.SurveyUnitPrice.Value = resultValue;
        }

        /// <summary>
        /// A special package with a source reports the source and its temporary flag; one without a
        /// source reports itself and is never temporary.
        /// </summary>
        private (IConstructionPackageStackCore headerStack, bool isTemporary) GetHeader()
        {
            var header = TargetStackNode.Stack;
            switch (header)
            {
                case ConstructionPackageStackEntity construction:
                    return (construction, construction.IsTemporary.Value);
                case SpecialConstructionPackageStackEntity special when special.Source != null:
                    return (special.Source, special.Source.IsTemporary.Value);
                case SpecialConstructionPackageStackEntity special when special.Source is null:
                    return (special, false);
                default: throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Unlike GetHeader, this never follows a special package's source, so round settings
        /// always come from the target stack.
        /// </summary>
        private IEnumerable<ConstructionPackageDetailsStackRoundSettingEntity> GetStackRoundSettings()
        {
            var header = TargetStackNode.Stack;
            switch (header)
            {
                case ConstructionPackageStackEntity construction:
                    return construction.RoundSettings;
                case SpecialConstructionPackageStackEntity special:
                    return special.RoundSettings;
                default: throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Returns null when the node is not an estimate-area detail or has no child stacks;
        /// otherwise pairs the detail with its first child stack.
        /// </summary>
        private (IConstructionPackageDetailEstimateAreaUnitPriceStack estimate, StackEntity data)? GetEstimateAreas(StackNodeEntity stackNode)
        {
            if (stackNode.Stack is IConstructionPackageDetailEstimateAreaUnitPriceStack estimate)
            {
                if ((IsFloatStack ? StackManager.Construction.PDFFloatedStackNodes : StackManager.Construction.StackNodes).GetChildStacks(estimate.StackId).FirstOrDefault() is StackEntity entity)
                {
                    return (estimate, entity);
                }
            }

            return null;
        }

        /// <summary>
        /// Matches on detail type, then requires the match to be a standard-unit-price stack; a
        /// match of any other subtype throws.
        /// </summary>
        private ConstructionPackageDetailStandardUnitPriceCalculationEntity GetConstructionPackageDetailStandardUnitPrice(IEnumerable<StackNodeEntity> nodes, ConstructionPackageDetailType type)
        {
            var finded = nodes.FirstOrDefault(x => x.Stack is ConstructionPackageDetailStackEntity entity && entity.ConstructionPackageDetailType.Value == type);
            if (finded is null)
            {
                return new ConstructionPackageDetailStandardUnitPriceCalculationEntity();
            }

            var standardUnitPrice = ((finded.Stack as ConstructionPackageDetailStandardUnitPriceStackEntity) ?? throw new Exception());
            return new ConstructionPackageDetailStandardUnitPriceCalculationEntity(standardUnitPrice.StandardUnitPrice.Value);
        }

        /// <summary>
        /// Matches on detail type, then requires a rate stack and reads only its constitution rate;
        /// a match of any other type throws.
        /// </summary>
        private ConstructionPackageDetailRateCalculationEntity GetConstructionPackageDetailRate(IEnumerable<StackNodeEntity> nodes, ConstructionPackageDetailType type)
        {
            var finded = nodes.FirstOrDefault(x => x.Stack is ConstructionPackageDetailStackEntity entity && entity.ConstructionPackageDetailType.Value == type);
            if (finded is null)
            {
                return new ConstructionPackageDetailRateCalculationEntity();
            }

            var rate = (finded.Stack as ConstructionPackageDetailRateStackEntity) ?? throw new Exception();
            return new ConstructionPackageDetailRateCalculationEntity(rate.ConstitutionRate.Value);
        }

        /// <summary>
        /// Matches through the broader detail interface, so any detail stack of the requested type
        /// is found. It then throws unless that stack also carries estimate-area unit prices.
        /// </summary>
        private ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity GetConstructionPackageDetailEstimateAreaUnitPrice(IEnumerable<StackNodeEntity> nodes, ConstructionPackageDetailType type)
        {
            var finded = nodes.FirstOrDefault(x => x.Stack is IConstructionPackageDetailStack entity && entity.ConstructionPackageDetailType.Value == type);
            if (finded is null)
            {
                return new ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity();
            }

            var detail = (finded.Stack as IConstructionPackageDetailEstimateAreaUnitPriceStack) ?? throw new Exception();
            return new ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity(detail.ConstitutionRate.Value, detail.StandardAreaUnitPrice.Value, detail.EstimateAreaUnitPrice.Value);
        }

        /// <summary>
        /// Bundles the construction-wide package round settings, the stack-level round settings and
        /// the formula details for one formula type.
        /// </summary>
        private ConstructionPackageCalculationData GetCalculationData(ConstructionPackageFormulaType type)
        {
            var details = FormulaSet.GetFormulaDetails(type);
            return new ConstructionPackageCalculationData(StackManager.Construction.RoundSetting.ConstructionPackages, StackRoundSettings, details);
        }

        /// <summary>
        /// Always assigns a new list. When ExpenseKindAggregates is null or none are selected, the
        /// detail ends up with an empty list.
        /// </summary>
        private static void SetStackExpenseKindAggregates(IConstructionPackageDetailEstimateAreaUnitPriceStack estimate, string price)
        {
            var stackExpenseKindAggregates = new List<StackExpenseKindAggregateItemEntity>();
            var selectedExpenseKindAggregates = estimate.ExpenseKindAggregates?.Where(x => x.IsSelected.Value).ToArray();
            if (selectedExpenseKindAggregates != null)
            {
                foreach (var selectedExpenseKindAggregate in selectedExpenseKindAggregates)
                {
                    // Every selected expense kind receives the full detail price converted to
                    // decimal, so the price is repeated rather than split among the kinds.
                    var stackExpenseKindAggregate = new StackExpenseKindAggregateItemEntity(selectedExpenseKindAggregate.ExpenseKindAggregateCode.Value, "", Privizo.Common.Converter.TypeConverter.ConvertStringToDecimal(price));
                    stackExpenseKindAggregates.Add(stackExpenseKindAggregate);
                }
            }
            estimate.StackExpenseKindAggregates = stackExpenseKindAggregates;
        }
    }
}
