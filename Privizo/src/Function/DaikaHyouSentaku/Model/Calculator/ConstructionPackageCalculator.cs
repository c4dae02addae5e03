/*
 * Computes, during construction, the unit prices of a construction work package: first its
 * estimate-area detail rows, then the package header. The detail phase does four things in order:
 * it clears old values, applies site-closing corrections, evaluates selection formulas that switch
 * free-loan machine and supplied-goods expense aggregates on or off, and evaluates standard-area
 * and estimate-area formulas through the CalculationManager, writing the results onto each detail.
 * The header phase reads those written prices back as bracketed variables, prices free-loan
 * machines per detail, sums supplied goods into an [SG] variable and evaluates the package formula
 * into the header's survey unit price. ErrorManager is initialised at the start of each phase,
 * receives every result set and is settled at the end of each phase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privizo.Common.Calculator.Entities;
using Privizo.Core.CalculationModels.ConstructionPackage;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Master.ConstructionPackages;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.ConstructionPackages;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationResults;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Utility;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Types;
using Privizo.Entities;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator
{
    /// <summary>
    /// All work runs in the constructor, and the public properties hold the result sets afterwards.
    /// A property stays null when the step that assigns it was skipped.
    /// </summary>
    public class ConstructionPackageCalculator : BasePriceTableCalculator
    {
        /// <summary>
        /// Stride for formula row numbers: each calculation type gets a block this wide, so a
        /// detail's row is type times count plus display order. It is computed once from the number
        /// of enum values.
        /// </summary>
        static int ConstructionPackageDetailTypesCount { get; } = Enum.GetValues(typeof(Privizo.Types.ConstructionPackageDetailType)).Length;

        /// <summary>
        /// Passed into every ConstructionPackageCalculationData built by ResolveCalculationData, so
        /// all formula sets share the same round settings.
        /// </summary>
        public IEnumerable<ConstructionPackageRoundSettingEntity> RoundSettings { get; private set; }

        public ConstructionPackagePriceTableSelectionEntity ConstructionPackageHeader { get; private set; }

        /// <summary>
        /// Raw per-row results of the standard-area formulas, whose row numbers equal each target's
        /// display order; null when the detail phase returned early.
        /// </summary>
        public IEnumerable<CalculationResultEntity> StandardAreaUnitPriceCalculationResults { get; private set; }

        /// <summary>
        /// Estimate-area results grouped per detail by display order. The sequence is deferred, so
        /// every enumeration rebuilds the grouped objects from the stored raw results and the
        /// current Details.
        /// </summary>
        public IEnumerable<PriceTableCalculationResult> EstimationAreaUnitPriceCalculationResults { get; private set; }

        /// <summary>
        /// Results of the package unit price formulas; assigned only when the header phase gets
        /// through all its error checks.
        /// </summary>
        public IEnumerable<CalculationResultEntity> CalculationResults { get; private set; }

        public ConstructionPackageCalculator
            (
                CalculationManager calculationManager,
                IEnumerable<VariableEntity> commonTableVariables,
                ConstructionPackagePriceTableSelectionEntity constructionPackageHeader,
                IEnumerable<BasePriceTableSelectionEntity> constructionPackageDetails,
                IEnumerable<ConstructionPackageRoundSettingEntity> constructionPackageRoundSetting,
                bool isLogEnabled = true
            )
            : base(
                  calculationManager,
                  commonTableVariables,
                  constructionPackageHeader,
                  constructionPackageDetails,
                  isLogEnabled
                  )
        {
            // The base constructor has already received these arguments; the checks here cover the
            // two values this class reads directly, before any calculation starts.
            ConstructionPackageHeader = constructionPackageHeader ?? throw new ArgumentNullException();
            RoundSettings = constructionPackageRoundSetting ?? throw new ArgumentNullException();
            // The detail phase must run first because it writes StandardArea.StandardUnitPrice and
            // EstimateArea.UnitPrice, which the header phase reads back as the [..t] and [..t']
            // variables.
            ExecuteDetailCalculation();
            ExecuteHeaderCalculation();
        }

        void ExecuteDetailCalculation()
        {
            // With no details or with uncommitted conditions, nothing is initialised or cleared
            // here; the header phase then reports the missing-details error instead.
            if (Details.Count() == 0 || !ConditionManager.IsConditionCommitted.Value) { return; }
            ErrorManager.InitAsDetails(Details);
            // Blanks earlier unit prices so that a step that is skipped or fails leaves no value
            // from a previous run behind.
            ClearConstructionPackageDetailsUnitPrices();
            //割増算出
            ResolveSiteClosingCorrection();
            //機械損料使用出来形選択演算
            CalculateFreeLoanMachineSelection();
            //支給品選択演算
            CalculateSuppliedGoodsSelection();
            //基礎単価合計による機械損料自動変更
            ResolveFreeLoanMachinesDueToBasicUnitPriceAggregate();
            //基準地区単価演算
            StandardAreaUnitPriceCalculationResults = CalculateStandardAreaUnitPrice();
            //積算地区単価演算
            EstimationAreaUnitPriceCalculationResults = CalculateEstimateAreaUnitPrice();
            //その他明細エラー検出
            ErrorManager.EvaluateOthersAsConstructionPackageDetails();
            //エラー決着
            ErrorManager.SettleConstructionPackageDetailEvaluationResults();
        }

        void ExecuteHeaderCalculation()
        {
            // Runs even when the detail phase returned early, and every path that does not throw
            // ends in SettleHeaderEvaluationResult, so the header always gets a verdict.
            ErrorManager.InitAsHeader(ConstructionPackageHeader);
            // Survey unit prices are blanked first, so every error branch below leaves the header
            // without a price.
            ClearConstructionPackageHeaderCalculationResults();
            if (Details.Count() == 0 || !ConditionManager.IsConditionCommitted.Value)
            {
                // A condition error adds a not-calculated error on top of the missing-details
                // error; without one, only the missing-details error is set.
                if (ConditionManager.ConditionHasError()) { ErrorManager.SetNotCalculatedError(); ErrorManager.SetNoPriceTableDetailsError(); }
                else { ErrorManager.SetNoPriceTableDetailsError(); }
            }
            else if (Details.Any(x => x.HasError.Value))
            {
                // A single detail with an error blocks the header calculation, because that
                // detail's prices feed the header variables.
                ErrorManager.SetNotCalculatedError();
            }
            else
            {
                // The rate table supplies [Ps] in CreateVariableEntities, so a missing table is
                // reported here as an error instead of reaching the exception thrown there.
                if (ConstructionPackageHeader.ContitutionRateTable == null) { ErrorManager.SetNoConstructionPackageRateTableError(); }
                else
                {
                    //計算用変数リスト作成
                    var variables = new List<VariableEntity>(Variables);
                    // The list is a copy of the base Variables, so the header steps add only to
                    // this copy. CalculateSuppliedGoodsPrice later appends [SG] to it for the
                    // package formula.
                    variables.AddRange(CreateVariableEntities(ConstructionPackageHeader, Details));
                    //無償貸付機械等価安額演算
                    CalculateFreeLoanMachinePrice(variables);
                    //支給品価格演算
                    CalculateSuppliedGoodsPrice(variables);
                    //施工パッケージ単価計算
                    CalculationResults = CalculateConstructionPackageUnitPrice(variables);
                    //その他ヘッダエラー検出
                    ErrorManager.EvaluateOthersAsConstructionPackageHeader();
                }
            }
            //エラー決着
            ErrorManager.SettleHeaderEvaluationResult();
        }

        /// <summary>
        /// Evaluates the header's free-loan machine selection formulas and stores each boolean
        /// outcome in IsSelected of the matching free-loan expense aggregate on the matching
        /// estimate detail.
        /// </summary>
        void CalculateFreeLoanMachineSelection()
        {
            var freeLoanMachines = ConstructionPackageHeader.GetFreeLoanMachineSelectionFormulas();
            if (!freeLoanMachines.Any()) { return; }
            // Row numbers come from a counter captured by the Select lambda, and ToArray runs it
            // exactly once, giving rows 1..n in formula order. Enumerating the lazy query again
            // would keep counting and hand out different numbers.
            var rowNumber = 0;
            var formulas = freeLoanMachines.Select(x => (Selection: x, Formula: x.ToFormulaEntity(++rowNumber))).ToArray();
            var formulaEntities = formulas.Select(x => x.Formula).ToArray();
            var results = CalculationManager.CalculateComposite(formulaEntities, Variables, IsLogEnabled);
            var estimates = Details.OfType<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity>().ToArray();
            // A formula is tied to the estimate detail whose detail type equals its
            // ConstitutionItemKey. Formulas with no such detail are still calculated, but they
            // keep a null Detail and are skipped when results are applied.
            var details = formulas.Select(x => (x.Selection, x.Formula, Detail: estimates.FirstOrDefault(y => y.ConstructionPackageDetailType.Value == x.Selection.ConstitutionItemKey))).ToArray();
            // Only formulas that found a detail are reported to ErrorManager, each tagged with
            // that detail's display order as its sequence.
            var members = details
                .Where(x => x.Detail != null)
                .Select(x => (Sequence: (int)x.Detail.ContitutionRateItem.DisplayOrder, x.Formula))
                .ToArray();
            ErrorManager.EvaluateFreeLoanMachineSelectionCalculations(members, results);
            foreach (var calcResult in results)
            {
                // A result with an error leaves the aggregate's IsSelected as it was.
                if (calcResult.HasError) { continue; }
                // Each result is matched back to its formula by row number. If nothing matches,
                // the default tuple has a null Detail and the loop moves on.
                var source = details.FirstOrDefault(x => x.Formula.RowNumber.Value == calcResult.RowNumber.Value);
                var target = source.Detail;
                if (target == null) { continue; }
                // Only a free-loan machine aggregate with the selection's code is updated; a
                // missing estimate area or aggregate list skips the result.
                var expense = target.EstimateArea?.ExpenseKindAggregates?.FirstOrDefault(x => x.ExpenseKindAggregateType.Value == Privizo.Types.ExpenseKindAggregateType.FreeLoanMachine && x.ExpenseKindAggregateCode.Value == source.Selection.ExpenseKindAggregateCode);
                if (expense == null) { continue; }
                // Only "1" or a case-insensitive "true" selects the aggregate. Any other value,
                // such as "0" or "yes", clears the selection.
                var selected = (calcResult.CalculationResult.Value == "1" || calcResult.CalculationResult.Value.ToLower() == "true");
                expense.IsSelected.Value = selected;
            }
        }

        /// <summary>
        /// Follows the same flow as the free-loan selection, but the outcome switches
        /// supplied-goods expense aggregates.
        /// </summary>
        void CalculateSuppliedGoodsSelection()
        {
            var suppliedGoods = ConstructionPackageHeader.GetSuppliedGoodsSelectionFormulas();
            if (!suppliedGoods.Any()) { return; }
            // As in the free-loan selection, ToArray fixes the counter-based row numbers at 1..n.
            var rowNumber = 0;
            var formulas = suppliedGoods.Select(x => (Selection: x, Formula: x.ToFormulaEntity(++rowNumber))).ToArray();
            var formulaEntities = formulas.Select(x => x.Formula).ToArray();
            var results = CalculationManager.CalculateComposite(formulaEntities, Variables, IsLogEnabled);
            var estimates = Details.OfType<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity>().ToArray();
            var details = formulas.Select(x => (x.Selection, x.Formula, Detail: estimates.FirstOrDefault(y => y.ConstructionPackageDetailType.Value == x.Selection.ConstitutionItemKey))).ToArray();
            var members = details
                .Where(x => x.Detail != null)
                .Select(x => (Sequence: (int)x.Detail.ContitutionRateItem.DisplayOrder, x.Formula))
                .ToArray();
            // Error reporting covers only formulas that found a detail, sequenced by display
            // order.
            ErrorManager.EvaluateSuppliedGoodsSelectionCalculations(members, results);
            foreach (var calcResult in results)
            {
                if (calcResult.HasError) { continue; }
                var source = details.FirstOrDefault(x => x.Formula.RowNumber.Value == calcResult.RowNumber.Value);
                var target = source.Detail;
                if (target == null) { continue; }
                // Only an aggregate of the supplied-goods type with the selection's code is
                // touched.
                var expense = target.EstimateArea?.ExpenseKindAggregates?.FirstOrDefault(x => x.ExpenseKindAggregateType.Value == Privizo.Types.ExpenseKindAggregateType.SuppliedGoods && x.ExpenseKindAggregateCode.Value == source.Selection.ExpenseKindAggregateCode);
                if (expense == null) { continue; }
                // "1" or a case-insensitive "true" selects; anything else deselects.
                var selected = (calcResult.CalculationResult.Value == "1" || calcResult.CalculationResult.Value.ToLower() == "true");
                expense.IsSelected.Value = selected;
            }
        }

        /// <summary>
        /// Runs after both selection steps, so the utility sees the IsSelected values they just
        /// set; estimate details without an estimate area are skipped.
        /// </summary>
        void ResolveFreeLoanMachinesDueToBasicUnitPriceAggregate()
        {
            var estimates = Details.OfType<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity>().ToArray();
            foreach (var estimate in estimates)
            {
                var est = estimate.EstimateArea;
                if (est == null) { continue; }
                CalculatorUtility.ResolveFreeLoanMachineDueToBasicUnitPriceAggregate(est);
            }
        }

        /// <summary>
        /// Evaluates each target's standard-area formula, using its display order as the row
        /// number, and writes the result into StandardArea.StandardUnitPrice, which the header
        /// later reads as [..t].
        /// </summary>
        IEnumerable<CalculationResultEntity> CalculateStandardAreaUnitPrice()
        {
            var calcTargets = Details.Where(x => CalculatorUtility.IsStandardAreaUnitPriceCalculationTarget(x)).Select(x => x as ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity).ToArray();
            // With no targets, an empty array is returned rather than null.
            if (!calcTargets.Any()) { return new List<CalculationResultEntity>().ToArray(); }
            var formulaEntities = calcTargets.Select(x => CreateFormulaEntityByStandardAreaUnitPrice(x)).ToArray();
            var localVariables = new List<VariableEntity>(Variables);
            // Each target's reference standard unit price becomes a variable named U, a dot and
            // the text of its display order. An empty reference price stays empty.
            localVariables.AddRange(StandardUnitPricesToVariables(calcTargets, "U"));
            var results = CalculationManager.CalculateComposite(formulaEntities, localVariables, IsLogEnabled);
            ErrorManager.EvaluateStandardUnitPriceCalculations(formulaEntities, results);
            foreach (var calcResult in results)
            {
                // Results find their target through IsEqualDisplayOrder on the row number; a row
                // with no matching target is ignored.
                var target = calcTargets.FirstOrDefault(x => CalculatorUtility.IsEqualDisplayOrder(x, calcResult.RowNumber.Value));
                if (target == null) { continue; }
                target.StandardArea.StandardUnitPrice.Value = calcResult.CalculationResult.Value;
            }
            return results;
        }

        /// <summary>
        /// Evaluates every estimate-area formula in one composite call. It then groups the results
        /// per detail and writes unit price, quantity and price onto each estimate area.
        /// </summary>
        IEnumerable<PriceTableCalculationResult> CalculateEstimateAreaUnitPrice()
        {
            // Only details whose rate item has an estimate-area reference code formula take part;
            // a detail without a rate item drops out through the null-conditional.
            var calcTargets = Details.OfType<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity>().Where(x => !String.IsNullOrEmpty(x.ContitutionRateItem?.EstimateAreaReferenceCodeFormula)).ToArray();
            if (calcTargets.Count() == 0) { return new List<PriceTableCalculationResult>().ToArray(); }
            // Each detail contributes one formula per calculation type plus its correction
            // formulas, and the whole set is sorted by row number before evaluation.
            var formulaEntities = calcTargets
                .SelectMany(x =>
                    CreateFormulaEntitiesByEstimateAreaUnitPrice(x, CalculatorUtility.ResolveEstimateAreaRoundFormula(x))
                    ).OrderBy(x => x.RowNumber.Value).ToArray();
            var localVariables = new List<VariableEntity>(Variables);
            // Builds one variable per calculation-type row of each detail from key U, the row
            // number and that detail's price text.
            localVariables.AddRange(EstimateUnitPricesToVariables(calcTargets, "U", GetEstimateAreaFormulaRowNumber));
            var results = CalculationManager.CalculateComposite(formulaEntities, localVariables, IsLogEnabled);
            // ErrorManager gets a function from a calculation type to the row numbers of all
            // targets for that type.
            ErrorManager.EvaluateEstimateUnitPriceCalculations(formulaEntities, results, type => calcTargets.Select(x => GetEstimateAreaFormulaRowNumber(type, x)));
            var structuredResults = GetUnitPriceCalculationResults(results);
            foreach (var resultEntity in structuredResults)
            {
                // First throws if no target has this display order. The grouping yields only
                // display orders of estimate details that had error-free rows.
                var estimate = calcTargets.First(x => (int)x.ContitutionRateItem.DisplayOrder == resultEntity.ConstitutionSequence).EstimateArea;
                // A target without an estimate area cannot hold the result, so this aborts the
                // whole calculation.
                if (estimate == null) { throw new Exception(); }
                CalculatorUtility.SetUnitPrice(estimate, resultEntity, true);
                // Quantity is fixed at 1 so that price and unit price agree; SourcePrice keeps the
                // unrounded result and Price the rounded one.
                estimate.SourceQuantity.Value = "1";
                estimate.Quantity.Value = "1";
                estimate.SourcePrice.Value = resultEntity.GetNotRoundedResult();
                estimate.Price.Value = resultEntity.GetRoundedResult();
            }
            return structuredResults;
        }

        /// <summary>
        /// Example: with a detail-type count of 15, calculation type 2 and display order 3 give
        /// 2*15+3 = 33. Rows stay distinct only while display orders are below the detail-type
        /// count.
        /// </summary>
        int GetEstimateAreaFormulaRowNumber(PriceTableCalculationType type, ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity detail)
        {
            return ((int)type * ConstructionPackageDetailTypesCount) + (int)detail.ContitutionRateItem.DisplayOrder;
        }

        /// <summary>
        /// Correction rows use the same layout shifted past every unit-price row. With a count of
        /// 15 and 3 calculation types the offset is 45, so type 1 and display order 3 give 45+15+3
        /// = 63.
        /// </summary>
        int GetEstimateAreaCorrectionFormulaRowNumber(CoefficientRoundCalculationType type, ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity detail)
        {
            return GetEstimateAreaCorrectionRowNumberOffset() + ((int)type * ConstructionPackageDetailTypesCount) + (int)detail.ContitutionRateItem.DisplayOrder;
        }

        /// <summary>
        /// Drops error rows, then collects each estimate detail's results at its calculation-type
        /// rows and wraps them, with the detail's display order, in a PriceTableCalculationResult.
        /// Both this method and the local iterator are deferred and run only when enumerated.
        /// </summary>
        IEnumerable<PriceTableCalculationResult> GetUnitPriceCalculationResults(IEnumerable<CalculationResultEntity> calcResults)
        {
            var results = calcResults.Where(x => !x.HasError).ToArray();
            IEnumerable<(PriceTableCalculationType Type, CalculationResultEntity Result)> GetDetailResults(ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity detail)
            {
                foreach (var type in CalculatorUtility.PriceTableCalculationTypes)
                {
                    var rowNumber = GetEstimateAreaFormulaRowNumber(type, detail);
                    // Takes the first result with this row; a type with no error-free row is left
                    // out of the detail's items.
                    var result = results.FirstOrDefault(x => x.RowNumber.Value == rowNumber);
                    if (result == null) { continue; }
                    yield return (type, result);
                }
            }
            var estimates = Details.OfType<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity>().ToArray();
            foreach (var estimate in estimates)
            {
                // items is a deferred query, so Any and the constructor each run it over the same
                // filtered results; a detail with no surviving row yields nothing.
                var items = GetDetailResults(estimate);
                if (!items.Any()) { continue; }
                yield return new PriceTableCalculationResult(
                    (int)estimate.ContitutionRateItem.DisplayOrder,
                    items
                    );
            }
        }

        /// <summary>
        /// For each supplied-goods target, evaluates the item and expense formula sets with that
        /// target's values bound to generic [Z*..] variables, and stores the expense result on the
        /// target. It then adds the sum of the item results to the caller's list as [SG].
        /// </summary>
        void CalculateSuppliedGoodsPrice(List<VariableEntity> variables)
        {
            var suppliedTargets = PriceTableUtility.ToSuplliedGoodsTargetDetails(Details);
            if (!suppliedTargets.Any()) { return; }
            // ResolveCalculationData already throws when no source of the type exists; the check
            // after each call covers built data that holds no formulas.
            var calculationData = ResolveCalculationData(ConstructionPackageFormulaType.SIKYUHIN);
            if (!calculationData.Formulas.Any()) { throw new Exception("支給品計算式の取得不可"); }
            var expenseCalculationData = ResolveCalculationData(ConstructionPackageFormulaType.KEIHI_SIKYUHIN);
            if (!expenseCalculationData.Formulas.Any()) { throw new Exception("支給品(経費)計算式の取得不可"); }
            var formulaTmpList = new List<string>();
            foreach (var target in suppliedTargets)
            {
                // Removes the target's supplied-goods stack items before this iteration sets them
                // again at its end.
                CalculatorUtility.RemoveStackExpenseKindAggregateItems(target, Privizo.Types.ExpenseKindAggregateType.SuppliedGoods);
                // Each target works on its own copy, so one target's [Z*..] bindings never reach
                // another target or the caller's list.
                var localVariables = new List<VariableEntity>(variables);
                VariableEntity GetProportion(List<VariableEntity> src, string suffix)
                {
                    // Looks up the detail type name plus a suffix, for example [Z2r].
                    // CreateVariableEntities adds t and t' only for estimate types, so a K, R or Z
                    // target throws on the t lookup.
                    var value = GetVariable(src, target.ConstructionPackageDetailType.Value.ToString() + suffix);
                    if (value == null) { throw new Exception("構成比取得不可" + target.ConstructionPackageDetailType.Value.ToString()); }
                    return value;
                }
                var proportion = GetProportion(localVariables, "r");
                VariableEntity GetStandardAreaUnitPrice(List<VariableEntity> src, string suffix)
                {
                    var value = GetVariable(src, target.ConstructionPackageDetailType.Value.ToString() + suffix);
                    if (value == null) { throw new Exception("基準地区単価取得不可" + target.ConstructionPackageDetailType.Value.ToString()); }
                    return value;
                }
                var standardAreaUnitPrice = GetStandardAreaUnitPrice(localVariables, "t");
                VariableEntity GetEstimateArea(List<VariableEntity> src, string suffix)
                {
                    var value = GetVariable(src, target.ConstructionPackageDetailType.Value.ToString() + suffix);
                    if (value == null) { throw new Exception("積算地区単価取得不可" + target.ConstructionPackageDetailType.Value.ToString()); }
                    return value;
                }
                // The shared formulas name only [Z*r], [Z*t] and [Z*t'], and these lookups bind
                // them to this target. For example, a Z2 target with [Z2r]=0.3 gets [Z*r]=0.3.
                var estimateArea = GetEstimateArea(localVariables, "t'");
                //追加
                localVariables.Add
                    (CreateVariableEntity
                        (
                        "Z*r",
                        proportion.VariableValue.Value
                        ));
                localVariables.Add
                    (
                        CreateVariableEntity
                        (
                            "Z*t",
                            standardAreaUnitPrice.VariableValue.Value
                        ));
                localVariables.Add
                    (
                        CreateVariableEntity
                        (
                            "Z*t'",
                            estimateArea.VariableValue.Value
                        ));
                //計算実施
                var calcResults = CalculationManager.CalculateComposite(calculationData.Formulas, localVariables, IsLogEnabled);
                var expenseCalcResults = CalculationManager.CalculateComposite(expenseCalculationData.Formulas, localVariables, IsLogEnabled);
                // Both sets are evaluated and both are reported before the check below, so errors
                // in either set get recorded.
                var hasNoError = ErrorManager.EvaluateSuppliedGoodsCalculations(calcResults);
                var expenseHasNoError = ErrorManager.EvaluateSuppliedGoodsForExpenseCalculations(expenseCalcResults);
                // An error in either set ends the whole method: remaining targets are not
                // processed and [SG] is not added.
                if (!hasNoError || !expenseHasNoError) { return; }
                // Last picks the final row carrying the designated result sequence as this
                // target's value.
                var calcResult = calcResults.Last(x => x.RowNumber.Value == calculationData.CalculationResultSequence);
                var expenseCalcResult = expenseCalcResults.Last(x => x.RowNumber.Value == expenseCalculationData.CalculationResultSequence);
                // The item result text becomes one term of the sum; the expense result goes
                // straight onto the target's stack items.
                formulaTmpList.Add(calcResult.CalculationResult.Value);
                CalculatorUtility.SetSuppliedGoodsPriceToStackExpenseKindAggregateItems(target, expenseCalcResult.CalculationResult.Value);
            }
            var formulaTmp = new StringBuilder();
            // Terms are joined with '+', so item results 1200 and 300 give the formula text
            // 1200+300.
            formulaTmpList.ForEach(x => { if (formulaTmp.Length > 0) { formulaTmp.Append("+"); } formulaTmp.Append(x); });
            var formula = new FormulaEntity(1, formulaTmp.ToString(), "{0}");
            // The sum is evaluated with an empty variable list, so only literal values can appear,
            // and logging is requested regardless of IsLogEnabled.
            var result = CalculationManager.CalculateSingle(formula, new List<VariableEntity>(), true);
            ErrorManager.EvaluateSuppliedGoodsCalculation(result);
            // variables is the caller's list, so [SG] is visible to
            // CalculateConstructionPackageUnitPrice, which runs next.
            variables.Add
                (
                    CreateVariableEntity(
                        "SG",
                        result.CalculationResult.Value
                    ));
        }

        /// <summary>
        /// For each free-loan target, evaluates its valuation formulas in groups by type and binds
        /// the target's rate and standard-area price to [K*r] and [K*t]. It then evaluates the
        /// expendable or non-expendable set and stores the price and a display formula on the
        /// target.
        /// </summary>
        void CalculateFreeLoanMachinePrice(IEnumerable<VariableEntity> variables)
        {
            // Evaluates one group of valuation formulas and, if it has no error, adds a variable
            // named by the group's first placeholder that holds the result of the group's lowest
            // row. An empty group adds nothing and counts as success.
            bool CalculatePart(ref List<VariableEntity> refLocalVariables, IEnumerable<FreeLoanMachineValuationEntity> valuations)
            {
                if (!valuations.Any()) { return true; }
                var formulaEntities = valuations.Select(x => x.ToFormulaEntity()).ToArray();
                var calcResults = CalculationManager.CalculateComposite(formulaEntities, refLocalVariables, IsLogEnabled);
                if (!ErrorManager.EvaluateFreeLoanMachineCalculation(calcResults)) { return false; }
                var key = valuations.First().PlaceHolder;
                var value = calcResults.First(x => x.RowNumber.Value == calcResults.Min(y => y.RowNumber.Value)).CalculationResult.Value;
                refLocalVariables.Add(CreateVariableEntity(key, value));
                return true;
            }
            //施工パッケージ明細要素内で割増等演算
            var freeTargets = PriceTableUtility.ToFreeLoanMachineTargetDetails(Details);
            // With no free-loan targets, no formula sets are needed, so the missing-formula
            // exceptions below apply only when there is something to price.
            if (!freeTargets.Any()) { return; }
            //無償貸付機械等評価額抽出
            var freeLoanMachineValuations = ConstructionPackageHeader.GetFreeLoanMachineValuationFormulas();
            //計算式取得
            //無償貸付機械(損耗あり)の場合
            var expendableLoanMachineCalculationData = ResolveCalculationData(ConstructionPackageFormulaType.MUSYOKASITUKESONMOU);
            if (!expendableLoanMachineCalculationData.Formulas.Any()) { throw new Exception("無償貸付機械(損耗あり)計算式の取得不可"); }
            //無償貸付機械(損耗無し)の場合
            var nonExpendableLoanMachineCalculationData = ResolveCalculationData(ConstructionPackageFormulaType.MUSYOKASITUKE);
            if (!nonExpendableLoanMachineCalculationData.Formulas.Any()) { throw new Exception("無償貸付機械(損耗無し)計算式の取得不可"); }
            //明細毎に施工パッケージ明細要素内で割増演算
            foreach (var calcTarget in freeTargets)
            {
                //スタック分リセットの対応
                CalculatorUtility.RemoveStackExpenseKindAggregateItems(calcTarget, Privizo.Types.ExpenseKindAggregateType.FreeLoanMachine);
                // Each target gets a fresh copy of the header variables, so placeholders and
                // [K*..] bindings from one target do not leak to the next.
                var localVariables = new List<VariableEntity>(variables);
                //この明細用の無償貸付機械等評価額のみ抽出
                var localValuationFormulas = freeLoanMachineValuations.Where(x => x.ConstitutionItemKey == calcTarget.ConstructionPackageDetailType.Value);
                //演算
                var formulaTypes = Enum.GetValues(typeof(ConstructionPackageFreeLoanMachineFormulaType))
                    .OfType<ConstructionPackageFreeLoanMachineFormulaType>()
                    .Select(x => (Type: x, Formulas: localValuationFormulas.Where(y => y.FormulaType == x).ToArray()))
                    .ToDictionary(x => x.Type, y => y.Formulas);
                // Every enum value gets a key, possibly with an empty array, so these indexers
                // never miss. Expendable needs all five groups; non-expendable needs Day, Time and
                // TimeLoan and neither repair group.
                var isExpendable =
                    formulaTypes[ConstructionPackageFreeLoanMachineFormulaType.Day].Any() &&
                    formulaTypes[ConstructionPackageFreeLoanMachineFormulaType.Time].Any() &&
                    formulaTypes[ConstructionPackageFreeLoanMachineFormulaType.TimeLoan].Any() &&
                    formulaTypes[ConstructionPackageFreeLoanMachineFormulaType.DayRepair].Any() &&
                    formulaTypes[ConstructionPackageFreeLoanMachineFormulaType.TimeRepair].Any();
                var nonExpendable =
                    formulaTypes[ConstructionPackageFreeLoanMachineFormulaType.Day].Any() &&
                    formulaTypes[ConstructionPackageFreeLoanMachineFormulaType.Time].Any() &&
                    formulaTypes[ConstructionPackageFreeLoanMachineFormulaType.TimeLoan].Any() &&
                    !formulaTypes[ConstructionPackageFreeLoanMachineFormulaType.DayRepair].Any() &&
                    !formulaTypes[ConstructionPackageFreeLoanMachineFormulaType.TimeRepair].Any();
                // Any other mix, such as DayRepair without TimeRepair, is rejected with an
                // exception.
                if (!isExpendable && !nonExpendable) { throw new Exception("無償貸付機械等評価額の計算に使用する計算式の過不足"); }
                // Groups are evaluated in enum order, and later groups can read variables added by
                // earlier ones. The first failing group ends the whole method, leaving the
                // remaining targets unpriced.
                foreach (var x in formulaTypes) { if (!CalculatePart(ref localVariables, x.Value)) { return; } }
                //構成比と標準地区単価を抽出
                VariableEntity GetProportion(List<VariableEntity> src, string suffix)
                {
                    // Reads [<type>r] and [<type>t] from the header variables; a missing one
                    // throws with the type in the message.
                    var value = GetVariable(src, calcTarget.ConstructionPackageDetailType.Value.ToString() + suffix);
                    if (value == null) { throw new Exception("構成比取得不可" + calcTarget.ConstructionPackageDetailType.Value.ToString()); }
                    return value;
                }
                var proportion = GetProportion(localVariables, "r");
                VariableEntity GetStandardAreaUnitPrice(List<VariableEntity> src, string suffix)
                {
                    var value = GetVariable(src, calcTarget.ConstructionPackageDetailType.Value.ToString() + suffix);
                    if (value == null) { throw new Exception("基準地区単価取得不可" + calcTarget.ConstructionPackageDetailType.Value.ToString()); }
                    return value;
                }
                // The shared formula sets refer only to [K*r] and [K*t]; the additions below bind
                // them to this target's rate and standard-area price.
                var standardAreaUnitPrice = GetStandardAreaUnitPrice(localVariables, "t");
                //構成比を含む演算を実施
                localVariables.Add
                    (CreateVariableEntity
                        (
                        "K*r",
                        proportion.VariableValue.Value
                        ));
                localVariables.Add
                    (
                        CreateVariableEntity
                        (
                            "K*t",
                            standardAreaUnitPrice.VariableValue.Value
                        ));
                // The formula set follows the case detected above.
                var calculationData = isExpendable ? expendableLoanMachineCalculationData : nonExpendableLoanMachineCalculationData;
                var calcResults = CalculationManager.CalculateComposite(calculationData.Formulas, localVariables, IsLogEnabled);
                // A calculation error ends the method without touching the remaining targets.
                if (!ErrorManager.EvaluateFreeLoanMachineCalculation(calcResults)) { return; }
                var calcResult = calcResults.Last(x => x.RowNumber.Value == calculationData.CalculationResultSequence);
                // The price goes onto the target's free-loan stack items and into a display
                // formula rendered from the header's template for the same case, using the
                // variables that produced it.
                CalculatorUtility.SetFreLoanMachinePriceToStackExpenseKindAggregateItems(calcTarget, calcResult.CalculationResult.Value);
                calcTarget.FreeLoanMachineDisplayFormula.Value = DisplayFormulaGenerator.GetFreeLoanMachineDisplayFormula(ConstructionPackageHeader.GetFreeLoanMachineDisplayFormulaTemplate(isExpendable), calcResult.CalculationResult.Value, localVariables, isExpendable);
            }
        }

        /// <summary>
        /// Evaluates the package formula set and, when no row has an error, copies the designated
        /// result into both the source and the displayed survey unit price.
        /// </summary>
        IEnumerable<CalculationResultEntity> CalculateConstructionPackageUnitPrice(IEnumerable<VariableEntity> variables)
        {
            // The supplied-goods variant is chosen when any estimate area is flagged as a
            // supplied-goods target.
            var formulaType = IsCheckedSuppliedGoods() ? ConstructionPackageFormulaType.NISAGOKINZEIKOMI_SIKYUHIN : ConstructionPackageFormulaType.NISAGOKINZEIKOMI;
            var calculationData = ResolveCalculationData(formulaType);
            if (!calculationData.Formulas.Any()) { throw new Exception("施工パッケージ計算式が無い"); }
            var results = CalculationManager.CalculateComposite(calculationData.Formulas, variables, IsLogEnabled);
            ErrorManager.EvaluateConstructionPackageUnitPriceCalculation(results);
            if (results != null)
            {
                // One error anywhere leaves the header prices blank, as cleared at the start of
                // the header phase.
                if (!results.Any(x => x.HasError))
                {
                    // Single throws unless exactly one row carries the result sequence.
                    var calcResult = results.Single(x => x.RowNumber.Value == calculationData.CalculationResultSequence);
                    ConstructionPackageHeader.SourceSurveyUnitPrice.Value = calcResult.CalculationResult.Value;
                    ConstructionPackageHeader.SurveyUnitPrice.Value = calcResult.CalculationResult.Value;
                }
            }
            return results;
        }

        #region Private Methods

        /// <summary>
        /// Collects the header's formula sources of one type and wraps them with the round
        /// settings; throws when the header has none of that type.
        /// </summary>
        ConstructionPackageCalculationData ResolveCalculationData(ConstructionPackageFormulaType formulaType)
        {
            var details = ConstructionPackageHeader.ConstructionPackageFormulaSources.Where(x => x.FormulaType == formulaType).ToArray();
            if (!details.Any()) { throw new Exception($"施工パッケージ計算式取得不可:{formulaType}"); }
            return new ConstructionPackageCalculationData(RoundSettings, details);
        }

        /// <summary>
        /// Builds the header variables: [Ps] from the rate table, then for each detail type either
        /// a rate variable or rate, standard-area and estimate-area variables. Every type yields
        /// its variables even when no detail of that type exists, using 0, so no formula meets an
        /// undefined name.
        /// </summary>
        static IEnumerable<VariableEntity> CreateVariableEntities(ConstructionPackagePriceTableSelectionEntity header, IEnumerable<BasePriceTableSelectionEntity> details)
        {
            var l = new List<VariableEntity>();
            // A rate table without a standard unit price throws here.
            l.Add(CreateVariableEntity("Ps", header.ContitutionRateTable?.StandardUnitPrice ?? throw new Exception("標準単価無し")));
            var constructionPackageDetails = PriceTableUtility.ToConstructionPackageDetails(details);
            // FirstOrDefault means only the first detail of each type contributes.
            var k = constructionPackageDetails.FirstOrDefault(x => x.ConstructionPackageDetailType.Value == Privizo.Types.ConstructionPackageDetailType.K);
            AddRateVariable(l, Privizo.Types.ConstructionPackageDetailType.K, k);
            var k1 = constructionPackageDetails.FirstOrDefault(x => x.ConstructionPackageDetailType.Value == Privizo.Types.ConstructionPackageDetailType.K1);
            AddEstimateVariable(l, Privizo.Types.ConstructionPackageDetailType.K1, k1);
            var k2 = constructionPackageDetails.FirstOrDefault(x => x.ConstructionPackageDetailType.Value == Privizo.Types.ConstructionPackageDetailType.K2);
            AddEstimateVariable(l, Privizo.Types.ConstructionPackageDetailType.K2, k2);
            var k3 = constructionPackageDetails.FirstOrDefault(x => x.ConstructionPackageDetailType.Value == Privizo.Types.ConstructionPackageDetailType.K3);
            AddEstimateVariable(l, Privizo.Types.ConstructionPackageDetailType.K3, k3);
            var r = constructionPackageDetails.FirstOrDefault(x => x.ConstructionPackageDetailType.Value == Privizo.Types.ConstructionPackageDetailType.R);
            AddRateVariable(l, Privizo.Types.ConstructionPackageDetailType.R, r);
            var r1 = constructionPackageDetails.FirstOrDefault(x => x.ConstructionPackageDetailType.Value == Privizo.Types.ConstructionPackageDetailType.R1);
            AddEstimateVariable(l, Privizo.Types.ConstructionPackageDetailType.R1, r1);
            var r2 = constructionPackageDetails.FirstOrDefault(x => x.ConstructionPackageDetailType.Value == Privizo.Types.ConstructionPackageDetailType.R2);
            AddEstimateVariable(l, Privizo.Types.ConstructionPackageDetailType.R2, r2);
            var r3 = constructionPackageDetails.FirstOrDefault(x => x.ConstructionPackageDetailType.Value == Privizo.Types.ConstructionPackageDetailType.R3);
            AddEstimateVariable(l, Privizo.Types.ConstructionPackageDetailType.R3, r3);
            var r4 = constructionPackageDetails.FirstOrDefault(x => x.ConstructionPackageDetailType.Value == Privizo.Types.ConstructionPackageDetailType.R4);
            AddEstimateVariable(l, Privizo.Types.ConstructionPackageDetailType.R4, r4);
            var z = constructionPackageDetails.FirstOrDefault(x => x.ConstructionPackageDetailType.Value == Privizo.Types.ConstructionPackageDetailType.Z);
            AddRateVariable(l, Privizo.Types.ConstructionPackageDetailType.Z, z);
            var z1 = constructionPackageDetails.FirstOrDefault(x => x.ConstructionPackageDetailType.Value == Privizo.Types.ConstructionPackageDetailType.Z1);
            AddEstimateVariable(l, Privizo.Types.ConstructionPackageDetailType.Z1, z1);
            var z2 = constructionPackageDetails.FirstOrDefault(x => x.ConstructionPackageDetailType.Value == Privizo.Types.ConstructionPackageDetailType.Z2);
            AddEstimateVariable(l, Privizo.Types.ConstructionPackageDetailType.Z2, z2);
            var z3 = constructionPackageDetails.FirstOrDefault(x => x.ConstructionPackageDetailType.Value == Privizo.Types.ConstructionPackageDetailType.Z3);
            AddEstimateVariable(l, Privizo.Types.ConstructionPackageDetailType.Z3, z3);
            var z4 = constructionPackageDetails.FirstOrDefault(x => x.ConstructionPackageDetailType.Value == Privizo.Types.ConstructionPackageDetailType.Z4);
            AddEstimateVariable(l, Privizo.Types.ConstructionPackageDetailType.Z4, z4);
            var s = constructionPackageDetails.FirstOrDefault(x => x.ConstructionPackageDetailType.Value == Privizo.Types.ConstructionPackageDetailType.S);
            AddEstimateVariable(l, Privizo.Types.ConstructionPackageDetailType.S, s);
            return l.ToArray();
        }

        /// <summary>
        /// K, R and Z get only [&lt;type&gt;r]: the detail's rate when it is a rate detail with a
        /// non-empty rate, otherwise 0.
        /// </summary>
        static void AddRateVariable(List<VariableEntity> variables, Privizo.Types.ConstructionPackageDetailType detailType, ConstructionPackageDetailPriceTableSelectionEntity constructionPackageDetail)
        {
            if (constructionPackageDetail is ConstructionPackageDetailRatePriceTableSelectionEntity rate)
            {
                variables.Add(CreateVariableEntity(detailType.ToString() + "r", String.IsNullOrEmpty(rate.ContitutionRateItem.MachineLaborMaterialConstitutionRate) ? "0" : rate.ContitutionRateItem.MachineLaborMaterialConstitutionRate));
            }
            else
            {
                variables.Add(CreateVariableEntity(detailType.ToString() + "r", "0"));
            }
        }

        /// <summary>
        /// Example: a K1 estimate detail with rate 0.25, standard unit price 1000 and an empty
        /// estimate unit price yields [K1r]=0.25, [K1t]=1000 and [K1t']=0. A missing or differently
        /// typed detail yields 0 for all three.
        /// </summary>
        static void AddEstimateVariable(List<VariableEntity> variables, Privizo.Types.ConstructionPackageDetailType detailType, ConstructionPackageDetailPriceTableSelectionEntity constructionPackageDetail)
        {
            if (constructionPackageDetail is ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity estimate)
            {
                variables.Add(CreateVariableEntity(detailType.ToString() + "r", String.IsNullOrEmpty(estimate.ContitutionRateItem.MachineLaborMaterialConstitutionRate) ? "0" : estimate.ContitutionRateItem.MachineLaborMaterialConstitutionRate));
                variables.Add(CreateVariableEntity(detailType.ToString() + "t", String.IsNullOrEmpty(estimate.StandardArea?.StandardUnitPrice.Value) ? "0" : estimate.StandardArea.StandardUnitPrice.Value));
                variables.Add(CreateVariableEntity(detailType.ToString() + "t'", String.IsNullOrEmpty(estimate.EstimateArea?.UnitPrice.Value) ? "0" : estimate.EstimateArea.UnitPrice.Value));
            }
            else
            {
                variables.Add(CreateVariableEntity(detailType.ToString() + "r", "0"));
                variables.Add(CreateVariableEntity(detailType.ToString() + "t", "0"));
                variables.Add(CreateVariableEntity(detailType.ToString() + "t'", "0"));
            }
        }

        /// <summary>
        /// Wraps the key in square brackets; GetVariable adds the same brackets when searching.
        /// </summary>
        static VariableEntity CreateVariableEntity(string key, string value)
        {
            return new VariableEntity(
                        new Privizo.Elements.VariableElement("[" + key + "]"),
                        new Privizo.Elements.VariableValueElement(value));
        }

        /// <summary>
        /// Takes the key without brackets and returns the first match, or null when there is none.
        /// </summary>
        static VariableEntity GetVariable(IEnumerable<VariableEntity> variables, string key)
        {
            return variables.FirstOrDefault(x => x.Variable.Value == "[" + key + "]");
        }

        void ClearConstructionPackageDetailsUnitPrices()
        {
            var estimates = Details.OfType<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity>().ToArray();
            foreach (var estimate in estimates)
            {
                if (estimate.StandardArea != null) { estimate.StandardArea.StandardUnitPrice.Value = String.Empty; }
                if (estimate.EstimateArea != null) { CalculatorUtility.ClearCalculationResult(estimate.EstimateArea); }
            }
        }

        void ClearConstructionPackageHeaderCalculationResults()
        {
            ConstructionPackageHeader.SourceSurveyUnitPrice.Value = String.Empty;
            ConstructionPackageHeader.SurveyUnitPrice.Value = String.Empty;
        }

        /// <summary>
        /// True when at least one estimate detail's estimate area is flagged; details without an
        /// estimate area count as unflagged.
        /// </summary>
        bool IsCheckedSuppliedGoods()
        {
            return Details.OfType<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity>().Select(x => x.EstimateArea).Any(x => x != null && x.IsSuppliedGoodsTarget);
        }

        /// <summary>
        /// Only estimate areas that are basic unit price tables receive the site-closing
        /// correction; other table kinds are skipped.
        /// </summary>
        void ResolveSiteClosingCorrection()
        {
            var estimates = Details.OfType<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity>().ToArray();
            foreach (var estimate in estimates)
            {
                var basic = estimate.EstimateArea as BasicUnitPricePriceTableSelectionEntity;
                if (basic != null) { basic.ResolveSiteClosingCorrection(); }
            }
        }

        /// <summary>
        /// StandardArea is read without a null check, so every standard-area target must have one.
        /// </summary>
        static IEnumerable<VariableEntity> StandardUnitPricesToVariables(IEnumerable<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity> details, string key)
        {
            return details.Select(x => new VariableEntity(new Privizo.Elements.VariableElement("[" + key + "." + x.ContitutionRateItem.DisplayOrder.ToString() + "]"), new Privizo.Elements.VariableValueElement(String.IsNullOrEmpty(x.StandardArea.ReferenceStandardUnitPrice) ? String.Empty : x.StandardArea.ReferenceStandardUnitPrice))).ToArray();
        }

        /// <summary>
        /// Produces one variable per calculation-type row of each detail, all carrying the same
        /// price text. Where the price comes from depends on the kind of estimate area and the rate
        /// item's reference type.
        /// </summary>
        static IEnumerable<VariableEntity> EstimateUnitPricesToVariables(IEnumerable<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity> details, string key, Func<PriceTableCalculationType, ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity, int> getRowNumber)
        {
            var list = new List<VariableEntity>();
            foreach (var detail in details)
            {
                var rowNumbers = CalculatorUtility.PriceTableCalculationTypes.Select(x => getRowNumber(x, detail)).ToArray();
                // Unknown-basis tables use their own unit price, and an empty price becomes 0.
                if (detail.EstimateArea is UnknownPriceTableSelectionEntity unknown)
                {
                    //根拠不明価格算定表は他と違って地区単価を使わない
                    var unknownPriceString = String.IsNullOrEmpty(unknown.UnitPrice.Value) ? "0" : unknown.UnitPrice.Value;
                    list.AddRange(rowNumbers.Select(x => CalculatorUtility.StringValueToVariable(key, x, unknownPriceString)));
                }
                else
                {
                    switch (detail.ContitutionRateItem.ReferenceType)
                    {
                        case UnitPriceTableReferenceType.BasicUnitPrice:
                        case UnitPriceTableReferenceType.SpecialBasicUnitPrice:
                        case UnitPriceTableReferenceType.OriginalBasicUnitPrice:
                        case UnitPriceTableReferenceType.RegistrationBasicUnitPrice:
                            //基礎価格参照
                            var basic = (detail.EstimateArea as BasicUnitPricePriceTableSelectionEntity) ?? throw new Exception();
                            // The reference unit price is resolved before it is read, and the
                            // resolved value is then used for every row.
                            basic.ResolveReferenceUnitPriceByStandardUnitPriceState();
                            var basicUnitPriceString = basic.ReferenceUnitPrice.ToString();
                            var basicVariables = rowNumbers.Select(x => CalculatorUtility.StringValueToVariable(key, x, basicUnitPriceString)).ToArray();
                            list.AddRange(basicVariables);
                            break;
                        case UnitPriceTableReferenceType.Yardstick:
                        case UnitPriceTableReferenceType.MachineOperation:
                        case UnitPriceTableReferenceType.ConstructionPackage:
                        case UnitPriceTableReferenceType.SpecialYardstick:
                        case UnitPriceTableReferenceType.SpecialMachineOperation:
                        case UnitPriceTableReferenceType.SpecialConstructionPackage:
                        case UnitPriceTableReferenceType.OriginalYardstick:
                        case UnitPriceTableReferenceType.OriginalMachineOperation:
                        case UnitPriceTableReferenceType.OriginalConstructionPackage:
                            //積算地区単価等
                            var priceTable = (detail.EstimateArea as PriceTablePriceTableSelectionEntity) ?? throw new Exception();
                            // An empty survey unit price stays empty here, unlike the 0 used for
                            // unknown-basis tables.
                            var priceTableUnitPriceString = String.IsNullOrEmpty(priceTable.SurveyUnitPrice.Value) ? String.Empty : priceTable.SurveyUnitPrice.Value;
                            var priceTableVariables = rowNumbers.Select(x => CalculatorUtility.StringValueToVariable(key, x, priceTableUnitPriceString)).ToArray();
                            list.AddRange(priceTableVariables);
                            break;
                        default:
                            // Any reference type not listed above is rejected.
                            throw new NotSupportedException();
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// The row number is the display order. An empty formula falls back to [U], and an empty
        /// round formula or {1} both become {0}.
        /// </summary>
        static FormulaEntity CreateFormulaEntityByStandardAreaUnitPrice(ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity detail)
        {
            var formula = String.IsNullOrEmpty(detail.ContitutionRateItem.StandardAreaUnitPriceFormula) ? "[U]" : detail.ContitutionRateItem.StandardAreaUnitPriceFormula;
            var roundFormula = (String.IsNullOrEmpty(detail.ContitutionRateItem.StandardAreaUnitPriceRoundFormula) || detail.ContitutionRateItem.StandardAreaUnitPriceRoundFormula == "{1}") ? "{0}" : detail.ContitutionRateItem.StandardAreaUnitPriceRoundFormula;
            return CalculatorUtility.CreateFormulaEntity((int)detail.ContitutionRateItem.DisplayOrder, formula, roundFormula);
        }

        /// <summary>
        /// Passes the formula, the resolved round formula, the item's own round formula (empty
        /// becomes {0}), the correction formulas and the row-number functions to the utility that
        /// builds this detail's formula rows. The correction formulas are supplied through a
        /// deferred function.
        /// </summary>
        IEnumerable<FormulaEntity> CreateFormulaEntitiesByEstimateAreaUnitPrice(ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity detail, string roundFormula)
        {
            var formula = String.IsNullOrEmpty(detail.ContitutionRateItem.EstimateAreaUnitPriceFormula) ? "[U]" : detail.ContitutionRateItem.EstimateAreaUnitPriceFormula;
            var unitPriceCorrectionFormulaSources = CalculatorUtility.GetCorrectionFormulaSources(detail.EstimateArea, CorrectionTargetType.UnitPrice);
            return CalculatorUtility.GetUnitPriceFormulas(
                formula,
                roundFormula,
                String.IsNullOrEmpty(detail.ContitutionRateItem.EstimateAreaUnitPriceRoundFormula) ? "{0}" : detail.ContitutionRateItem.EstimateAreaUnitPriceRoundFormula,
                () => CalculatorUtility.GetCorrectionFormulas(unitPriceCorrectionFormulaSources, x => GetEstimateAreaCorrectionFormulaRowNumber(x, detail)),
                x => GetEstimateAreaFormulaRowNumber(x, detail),
                () => detail.EstimateArea as BasicUnitPricePriceTableSelectionEntity
            );
        }

        /// <summary>
        /// Returns the first row after all unit-price blocks: the detail-type count times the
        /// number of calculation types.
        /// </summary>
        static int GetEstimateAreaCorrectionRowNumberOffset()
        {
            var priceTableCalculationTypesCount = CalculatorUtility.PriceTableCalculationTypes.Count();
            return ConstructionPackageDetailTypesCount * priceTableCalculationTypesCount;
        }

        #endregion Private Methods
    }
}
