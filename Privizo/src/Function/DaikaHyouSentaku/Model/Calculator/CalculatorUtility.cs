/*
 * Turns the settings of price-table line items into calculator input, and writes the calculator's
 * output back onto those items. Predicate extensions read each item's constitution input types,
 * formulas and stack type to decide what gets calculated. Round-formula resolvers pick a rounding
 * formula from site-closing corrections, market unit price settings or shared defaults.
 * GetCorrectionFormulaSources feeds GetCorrectionFormulas, whose rows and row reference reach
 * GetUnitPriceFormulas through a delegate and multiply the unit price formula. SetUnitPrice and
 * SetFreeLoanMachineUnitPrice then copy the named calculation rows onto the item, while the stack
 * helpers rebuild an estimate area's aggregate item list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Calculator;
using Privizo.Common.Calculator.Entities;
using Privizo.Common.Converter;
using Privizo.Core.Entities;
using Privizo.Core.Entities.BasicUnitPriceAggregates;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Interfaces.Stack;
using Privizo.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.Details;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationResults;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Corrections;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator {
    /// <summary>
    /// Holds no state of its own except the cached PriceTableCalculationTypes list; every other
    /// member only reads or writes the entities, strings and delegates passed to it.
    /// </summary>
    public static class CalculatorUtility {
        /// <summary>
        /// Wraps a string as a calculator variable whose name has the form "[key.row]", so key "N"
        /// and row 3 give "[N.3]"; RemoveVariable searches for that same form.
        /// </summary>
        public static VariableEntity StringValueToVariable(string key, int rowNumber, string value) {
            return new VariableEntity(new Privizo.Elements.VariableElement($"[{key}.{rowNumber}]"),
                                      new Privizo.Elements.VariableValueElement(value));
        }
        /// <summary>
        /// Pairs a row number with a formula and the rounding formula applied to that row's result;
        /// every row in the lists built below is made here.
        /// </summary>
        public static FormulaEntity CreateFormulaEntity(int sequence, string formula, string roundFormula) {
            return new FormulaEntity(new Privizo.Elements.RowNumberElement(sequence), new Privizo.Elements.FormulaElement(formula), new Privizo.Elements.FormulaElement(roundFormula));
        }

        /// <summary>
        ///     Nothing をデフォルト値の名称に変更
        /// </summary>
        /// <param name="details">構成明細</param>
        /// <returns>項目名称の変数エンティティリスト</returns>
        public static List<VariableEntity> ResolveDefaultConstitutionNames(IEnumerable<PriceTableSelectionEntity> details) {
            // Each detail yields two variables keyed by its constitution sequence, "N" for the
            // default name and "S" for the default standard name, so sequence 4 gives "[N.4]" and
            // "[S.4]".
            var result = new List<VariableEntity>();
            foreach (var detail in details) {
                result.Add(CreateConstitutionNameVariable("N", detail.UnitPriceTableConstitution.ConstitutionSequence, detail.DefaultName));
                result.Add(CreateConstitutionNameVariable("S", detail.UnitPriceTableConstitution.ConstitutionSequence, detail.DefaultStandardName));
            }
            return result;
        }

        /// <summary>
        /// Produces the same "[key.seq]" name format as StringValueToVariable, taking the
        /// constitution's short sequence.
        /// </summary>
        private static VariableEntity CreateConstitutionNameVariable(string key, short seq, string value) {
            return new VariableEntity(new Privizo.Elements.VariableElement($"[{key}.{seq}]"),
                                      new Privizo.Elements.VariableValueElement(value));
        }

        /// <summary>
        ///     結果を比較やセットしやすいように本計算結果オブジェクトの値を文字列に自動で変換します。
        /// </summary>
        /// <param name="value">計算結果オブジェクト</param>
        /// <returns>比較・セットしやすい文字列</returns>
        public static string ToResultValue(this CalculationResultEntity value) {
            // A missing result, an erroring result and an empty value all collapse to an empty
            // string, so callers can compare against string.Empty without null checks.
            if (value == null || value.HasError || string.IsNullOrEmpty(value.CalculationResult.Value)) return string.Empty;
            return value.CalculationResult.Value;
        }

        /// <summary>
        /// A rate is calculated when its input type is Calculation, or when the type is None but a
        /// rate formula exists; every other input type leaves the rate uncalculated.
        /// </summary>
        public static bool IsRateCalculationTarget(this PriceTableSelectionEntity detail) {
            if (detail.UnitPriceTableConstitution.RateInputType.Type == PriceTableInputType.Types.Calculation)
                return true;
            if (detail.UnitPriceTableConstitution.RateInputType.Type == PriceTableInputType.Types.None &&
                !string.IsNullOrEmpty(detail.UnitPriceTableConstitution.RateFormula))
                return true;
            return false;
        }
        /// <summary>
        /// Same rule as the rate check: Calculation always counts, and None counts only with a
        /// non-empty quantity formula.
        /// </summary>
        public static bool IsQuantityCalculationTarget(this PriceTableSelectionEntity detail) {
            if (detail.UnitPriceTableConstitution.QuantityInputType.Type == PriceTableInputType.Types.Calculation)
                return true;
            if (detail.UnitPriceTableConstitution.QuantityInputType.Type == PriceTableInputType.Types.None &&
                !string.IsNullOrEmpty(detail.UnitPriceTableConstitution.QuantityFormula))
                return true;
            return false;
        }
        public static bool IsQuantityTypeReference(this PriceTableSelectionEntity detail) {
            return detail.UnitPriceTableConstitution.QuantityInputType.Type == PriceTableInputType.Types.Reference;
        }
        /// <summary>
        /// Items whose stack type is a system total or direct price are excluded before the input
        /// type is even read; otherwise the Calculation-or-None-with-formula rule applies.
        /// </summary>
        public static bool IsUnitPriceCalculationTarget(this PriceTableSelectionEntity detail) {
            if (IsSystemUnitPrice(detail))
                return false;
            if (detail.UnitPriceTableConstitution.UnitPriceInputType.Type == PriceTableInputType.Types.Calculation)
                return true;
            if (detail.UnitPriceTableConstitution.UnitPriceInputType.Type == PriceTableInputType.Types.None &&
                !string.IsNullOrEmpty(detail.UnitPriceTableConstitution.UnitPriceFormula))
                return true;
            return false;
        }
        /// <summary>
        /// Only basic unit price items can override the shared setting; every other item, and a
        /// basic item matching neither branch, gets commonRoundSetting as a string.
        /// </summary>
        public static string GetUnitPriceCommonRoundFormula(this PriceTableSelectionEntity detail,
                                                            PriceRoundSettingEntity commonRoundSetting) {
            if (detail is BasicUnitPricePriceTableSelectionEntity basicUnitPriceTarget) {
                // A basic unit price item cannot be resolved without its construction, so a
                // missing one throws here instead of falling back to the shared setting.
                var current = detail.PriceTableSelectionManager.Construction ?? throw new Exception();
                // A selected, valid site-closing correction takes priority over the market or
                // standard unit price branch, because the else-if below is then skipped.
                if (basicUnitPriceTarget.PriceTableCorrections.Any(x =>
                                                                       x.CorrectionOrigin == CorrectionOriginType.SiteClosingCorrection &&
                                                                       x.IsSelected && !x.IsInvalid)) {
                    var unitPriceRoundFormula =
                        current.SiteClosingCorrectionAccesser.GetUnitPriceRoundFormula(basicUnitPriceTarget
                                                                                           .BasicUnitPriceType);
                    // An empty formula or the literal "{1}" from the site-closing accessor is
                    // passed over, and control falls through to commonRoundSetting, not to the
                    // market unit price setting.
                    if (!string.IsNullOrEmpty(unitPriceRoundFormula) && unitPriceRoundFormula != $"{{{1}}}")
                        return unitPriceRoundFormula;
                }
                else if (basicUnitPriceTarget.IsMarketUnitPrice.Value || basicUnitPriceTarget.IsStandardUnitPrice.Value) {
                    // Market and standard unit prices without a site-closing correction use the
                    // construction's market unit price rounding.
                    return current.RoundSetting.MarketUnitPrice.UnitPriceRoundSetting.ToString();
                }
            }
            return commonRoundSetting.ToString();
        }
        public static bool IsUnitPriceTypeReference(this PriceTableSelectionEntity detail) {
            // The null-conditional makes an item with no constitution report false rather than
            // throw.
            return detail.UnitPriceTableConstitution?.UnitPriceInputType.Type == PriceTableInputType.Types.Reference;
        }
        public static bool IsFreeLoanMachineSelectionCalculationTarget(this PriceTableSelectionEntity detail) {
            // A free-loan machine selection is calculated only when the selection formula and the
            // expense kind aggregate code are both present.
            if (IsSystemUnitPrice(detail))
                return false;
            if (string.IsNullOrEmpty(detail.UnitPriceTableConstitution.FreeLoanMachineSelectionFormula)
                || string.IsNullOrEmpty(detail.UnitPriceTableConstitution.FreeLoanMachineExpenseKindAggregateCode))
                return false;
            return true;
        }
        /// <summary>
        /// Both the free-loan machine formula and its round formula must be present. After that,
        /// the input types Calculation and None are treated alike, with no extra formula test for
        /// None.
        /// </summary>
        public static bool IsFreeLoanMachieUnitPriceCalculationTarget(this PriceTableSelectionEntity detail) {
            if (IsSystemUnitPrice(detail))
                return false;
            if (string.IsNullOrEmpty(detail.UnitPriceTableConstitution.FreeLoanMachineFormula)
                || string.IsNullOrEmpty(detail.UnitPriceTableConstitution.FreeLoanMachineRoundFormula))
                return false;
            if (detail.UnitPriceTableConstitution.FreeLoanMachineInputType.Type == PriceTableInputType.Types.Calculation
                || detail.UnitPriceTableConstitution.FreeLoanMachineInputType.Type == PriceTableInputType.Types.None)
                return true;
            return false;
        }
        public static bool IsFreeLoanMachieUnitPriceTypeReference(this PriceTableSelectionEntity detail) {
            return detail.UnitPriceTableConstitution?.FreeLoanMachineInputType.Type ==
                   PriceTableInputType.Types.Reference;
        }
        /// <summary>
        /// A null constitution makes both comparisons false, so the item is not a price calculation
        /// target.
        /// </summary>
        public static bool IsPriceCalculationTarget(this PriceTableSelectionEntity detail) {
            if (IsSystemUnitPrice(detail))
                return false;
            if (detail.UnitPriceTableConstitution?.PriceInputType.Type == PriceTableInputType.Types.Calculation)
                return true;
            if (detail.UnitPriceTableConstitution?.PriceInputType.Type == PriceTableInputType.Types.None &&
                !string.IsNullOrEmpty(detail.UnitPriceTableConstitution.PriceFormula))
                return true;
            return false;
        }
        public static bool IsPriceTypeReference(this PriceTableSelectionEntity detail) {
            return detail.UnitPriceTableConstitution.PriceInputType.Type == PriceTableInputType.Types.Reference;
        }
        /// <summary>
        /// ExpenseTotal, SundryTotal and DirectPrice count as system unit prices; the
        /// Is...CalculationTarget checks above use this to exclude them.
        /// </summary>
        public static bool IsSystemUnitPrice(this PriceTableSelectionEntity detail) {
            var stackType = detail.StackType.Value;
            if (stackType == StackType.ExpenseTotal || stackType == StackType.SundryTotal || stackType == StackType.DirectPrice)
                return true;
            return false;
        }
        /// <summary>
        /// Narrower than IsSystemUnitPrice: ExpenseTotal never qualifies, and SundryTotal or
        /// DirectPrice qualify only while the item is visible.
        /// </summary>
        public static bool IsSystemUnitPriceAsCalculationTarget(this PriceTableSelectionEntity detail) {
            var stackType = detail.StackType.Value;
            if ((stackType == StackType.SundryTotal || stackType == StackType.DirectPrice) && !detail.IsHidden.Value)
                return true;
            return false;
        }
        /// <summary>
        /// True only for a basic unit price item that has a constitution and whose unit price type
        /// is EstimatedUnitPrice.
        /// </summary>
        public static bool IsEstimateUnitPrice(this PriceTableSelectionEntity detail) {
            if (detail.UnitPriceTableConstitution != null)
                if (detail is BasicUnitPricePriceTableSelectionEntity basicUnitPrice)
                    if (basicUnitPrice.UnitPriceType.Value == UnitPriceType.EstimatedUnitPrice)
                        return true;
            return false;
        }
        /// <summary>
        /// Matches a row number against the constitution sequence; the overload below does the same
        /// for a calculation entity.
        /// </summary>
        public static bool IsEqualSequence(this PriceTableSelectionEntity detail, int rowNumber) {
            return detail.UnitPriceTableConstitution.ConstitutionSequence == rowNumber;
        }
        public static bool IsEqualSequence(this BasePriceTableDetailCalculationEntity calculationDetail,
                                           int rowNumber) {
            return calculationDetail.ConstitutionSequence == rowNumber;
        }
        /// <summary>
        /// Hidden, name, standard name and unit values are calculated whenever their formula is
        /// non-empty, with no input-type rule.
        /// </summary>
        public static bool IsHiddenCalculationTarget(this PriceTableSelectionEntity detail) {
            return !string.IsNullOrEmpty(detail.UnitPriceTableConstitution.HiddenFormula);
        }
        public static bool IsConstitutionNameCalculationTarget(this PriceTableSelectionEntity detail) {
            return !string.IsNullOrEmpty(detail.UnitPriceTableConstitution?.ConstitutionNameFormula);
        }
        public static bool IsConstitutionStandardNameCalculationTarget(this PriceTableSelectionEntity detail) {
            return !string.IsNullOrEmpty(detail.UnitPriceTableConstitution?.ConstitutionStandardNameFormula);
        }
        public static bool IsUnitCalculationTarget(this PriceTableSelectionEntity detail) {
            return !string.IsNullOrEmpty(detail.UnitPriceTableConstitution?.UnitFormula);
        }
        public static bool IsVisibleAndHasErrorDetail(this BasePriceTableSelectionEntity detail) {
            //非表示の明細はエラーのチェックの対象外になるため
            return !detail.IsHidden.Value && detail.HasError.Value;
        }
        /// <summary>
        /// Wraps the formula in parentheses before multiplying, so "a+b" with reference "[100]"
        /// becomes "(a+b)*[100]" and the correction applies to the whole sum. An empty formula or
        /// an empty reference returns the formula unchanged.
        /// </summary>
        public static string CreateCorrectedFormulaString(string formula, string correctionFormulaReference) {
            if (string.IsNullOrEmpty(formula) || string.IsNullOrEmpty(correctionFormulaReference))
                return formula;
            return $"({formula})*{correctionFormulaReference}";
        }
        /// <summary>
        /// Blanks the rounding formula when there is nothing to calculate, so an empty row never
        /// carries a rounding formula.
        /// </summary>
        public static string EscapeRoundFormula(string roundFormula, string formula) {
            if (string.IsNullOrEmpty(formula)) return string.Empty;
            return roundFormula;
        }

        /// <summary>
        /// A null or empty list is left as is; only the first variable named "[key.row]" is
        /// removed.
        /// </summary>
        public static void RemoveVariable(this IList<VariableEntity> variables, string key, int rowNumber) {
            if (variables is null || !variables.Any())
                return;
            var variable = variables.FirstOrDefault(x => x.Variable.Value == $"[{key}.{rowNumber}]");
            if (variable != null) variables.Remove(variable);
        }
        /// <summary>
        /// Resets every calculated quantity, unit price and price to empty and every round formula
        /// to "{0}". It also turns off free-loan machine aggregates and clears a basic unit price
        /// item's input unit price.
        /// </summary>
        public static void ClearCalculationResult(this PriceTableSelectionEntity detail) {
            detail.SourceQuantity.Value = string.Empty;
            detail.Quantity.Value = string.Empty;
            detail.IndividualQuantityRoundSetting = new QuantityRoundSettingEntity("{0}");
            detail.SourceGeneralUnitPrice.Value = string.Empty;
            detail.SourceBaseUnitPrice.Value = string.Empty;
            detail.BaseUnitPrice.Value = string.Empty;
            detail.GeneralUnitPrice.Value = string.Empty;
            detail.SourceUnitPrice.Value = string.Empty;
            detail.UnitPrice.Value = string.Empty;
            detail.UnitPriceRoundFormula.Value = "{0}";
            detail.SourcePrice.Value = string.Empty;
            detail.Price.Value = string.Empty;
            detail.PriceRoundFormula.Value = "{0}";
            detail.TurnOffSpecificTypeExpenseKindAggregates(ExpenseKindAggregateType.FreeLoanMachine);
            if (detail is BasicUnitPricePriceTableSelectionEntity target)
                target.InputUnitPrice.Value = null;
        }
        /// <summary>
        /// For a basic unit price item that has an input item in the aggregate dictionary and is a
        /// free-loan machine target, every selected free-loan machine aggregate is deselected.
        /// TryGetInputItem throws when the construction data cannot be reached.
        /// </summary>
        public static void ResolveFreeLoanMachineDueToBasicUnitPriceAggregate(this PriceTableSelectionEntity detail) {
            if (detail is BasicUnitPricePriceTableSelectionEntity target && TryGetInputItem(target, out var model))
                if (target.IsFreeLoanMachineTarget)
                    foreach (var expenseKindAggregate in target.ExpenseKindAggregates.Where(x =>  x.ExpenseKindAggregateType.Value == ExpenseKindAggregateType.FreeLoanMachine && x.IsSelected.Value)) {
                        expenseKindAggregate.IsSelected.Value = false;
                    }
        }
        public static void SetUnitPrice(this PriceTableSelectionEntity detail,
                                        PriceTableCalculationResult value,
                                        bool isConstructionPackageDetailsChild = false) {
            // Needs both the DataRounded and CorrectionAndRounded rows; if either is missing,
            // nothing on the item changes.
            if (!value.TryGetResult(PriceTableCalculationType.DataRounded, out string source) ||
                !value.TryGetResult(PriceTableCalculationType.CorrectionAndRounded, out string rounded)) return;
            // When the aggregate rows exist and the item is a basic unit price, the shown unit
            // price comes from the input item's aggregate rows. Base unit price keeps the item's
            // own formula result, and the rounded aggregate value is also stored as the input unit
            // price.
            if (value.TryGetResult(PriceTableCalculationType.NotRoundedBasicUnitPriceAggregate, out string source2) &&
                value.TryGetResult(PriceTableCalculationType.RoundedBasicUnitPriceAggregate, out string rounded2))
                if (detail is BasicUnitPricePriceTableSelectionEntity target) {
                    target.SourceUnitPrice.Value = source2;
                    target.UnitPrice.Value = rounded2;
                    target.SourceBaseUnitPrice.Value = source;
                    target.BaseUnitPrice.Value = rounded;
                    target.InputUnitPrice.Value = rounded2;
                    return;
                }
            // Every other case stores the same pair of values as both unit price and base unit
            // price.
            detail.SourceUnitPrice.Value = source;
            detail.UnitPrice.Value = rounded;
            detail.SourceBaseUnitPrice.Value = source;
            detail.BaseUnitPrice.Value = rounded;
        }
        public static void SetFreeLoanMachineUnitPrice(this PriceTableSelectionEntity detail,
                                                       PriceTableCalculationResult value) {
            // Returns without changes unless both DataRounded and CorrectionAndRounded results
            // exist.
            if (!value.TryGetResult(PriceTableCalculationType.DataRounded, out string source) ||
                !value.TryGetResult(PriceTableCalculationType.CorrectionAndRounded, out string rounded)) return;
            // The current unit price is copied to the general unit price before being overwritten.
            // This order keeps the pre-free-loan value, and a second call would copy the free-loan
            // price instead.
            detail.SourceGeneralUnitPrice.Value = detail.SourceUnitPrice.Value;
            detail.GeneralUnitPrice.Value = detail.UnitPrice.Value;
            detail.SourceUnitPrice.Value = source;
            detail.UnitPrice.Value = rounded;
            detail.SourceBaseUnitPrice.Value = source;
            detail.BaseUnitPrice.Value = rounded;
        }
        /// <summary>
        /// Only an estimate area that exists and is stacked as a basic unit price takes
        /// corrections.
        /// </summary>
        public static bool IsCorrectionTargetConstructionPackageDetail(
            this ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity detail) {
            if (detail.EstimateArea is null) return false;
            if (detail.EstimateArea.StackType.Value == StackType.BasicUnitPrice) return true;
            return false;
        }
        /// <summary>
        /// Only construction package details qualify, and only when the rate item has a
        /// standard-area reference-code formula or a standard-area unit price formula.
        /// </summary>
        public static bool IsStandardAreaUnitPriceCalculationTarget(this BasePriceTableSelectionEntity detail) {
            if (!(detail is ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity target))
                return false;
            if (!string.IsNullOrEmpty(target.ContitutionRateItem.StandardAreaReferenceCodeFormula))
                return true;
            if (!string.IsNullOrEmpty(target.ContitutionRateItem.StandardAreaUnitPriceFormula))
                return true;
            return false;
        }
        /// <summary>
        /// Applies the same precedence as GetUnitPriceCommonRoundFormula to the estimate area. It
        /// then falls back to the rate item's estimate-area round formula, and finally to "{0}".
        /// </summary>
        public static string ResolveEstimateAreaRoundFormula(
            this ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity constructionPackageDetail) {
            if (constructionPackageDetail.EstimateArea is BasicUnitPricePriceTableSelectionEntity target) {
                // The null-conditional on the manager means a missing manager or a missing
                // construction both end in the exception.
                var current = target.PriceTableSelectionManager?.Construction ??
                              throw new Exception();
                if (target.PriceTableCorrections.Any(x =>
                                                         x.CorrectionOrigin == CorrectionOriginType.SiteClosingCorrection && x.IsSelected && !x.IsInvalid)) {
                    var unitPriceRoundFormula =
                        current.SiteClosingCorrectionAccesser.GetUnitPriceRoundFormula(target
                                                                                           .BasicUnitPriceType);
                    // As in GetUnitPriceCommonRoundFormula, an empty formula or "{1}" is skipped,
                    // and control moves on to the rate item's formula.
                    if (!string.IsNullOrEmpty(unitPriceRoundFormula) && unitPriceRoundFormula != $"{{{1}}}")
                        return unitPriceRoundFormula;
                }
                else if (target.IsMarketUnitPrice.Value || target.IsStandardUnitPrice.Value) {
                    return current.RoundSetting.MarketUnitPrice.UnitPriceRoundSetting.ToString();
                }
            }
            // The rate item's formula is used unless it is empty or "{1}"; for example, "{1}" here
            // leads to the "{0}" default below.
            if (!string.IsNullOrEmpty(constructionPackageDetail.ContitutionRateItem.EstimateAreaUnitPriceRoundFormula)
                && constructionPackageDetail.ContitutionRateItem.EstimateAreaUnitPriceRoundFormula != $"{{{1}}}")
                return constructionPackageDetail.ContitutionRateItem.EstimateAreaUnitPriceRoundFormula;

            return $"{{{0}}}";
        }
        /// <summary>
        /// Compares the rate item's display order, not a constitution sequence, with the row
        /// number.
        /// </summary>
        public static bool IsEqualDisplayOrder(
            this ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity detail, int rowNumber) {
            return detail.ContitutionRateItem.DisplayOrder == rowNumber;
        }
        public static void RemoveStackExpenseKindAggregateItems(
            this ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity detail,
            ExpenseKindAggregateType type) {
            // A null or empty stack list is left unchanged.
            if (detail.StackExpenseKindAggregates is null || !detail.StackExpenseKindAggregates.Any())
                return;
            // The codes to drop come from all of the estimate area's aggregates of the given type,
            // whether or not they are selected. If the estimate area has no aggregate list, the
            // stack list stays as it is.
            var targets = detail.EstimateArea.ExpenseKindAggregates?.Where(x => x.ExpenseKindAggregateType.Value == type)
                                .ToArray();
            if (targets is null)
                return;
            var newItems = new List<StackExpenseKindAggregateItemEntity>();
            // Keeps every stack item whose code matches none of those aggregates. For example,
            // with stack codes A, B and C and a FreeLoanMachine aggregate coded B, the new list
            // holds A and C.
            foreach (var aggregateItem in detail.StackExpenseKindAggregates) {
                if (!targets.Any(x => x.ExpenseKindAggregateCode.Value == aggregateItem.ExpenseKindAggregateCode))
                    newItems.Add(aggregateItem);
            }
            // A new list is assigned instead of the old one being mutated.
            detail.StackExpenseKindAggregates = newItems;
        }
        public static void SetSuppliedGoodsPriceToStackExpenseKindAggregateItems(
            this ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity detail,
            string price) {
            // Existing stack items are kept, and one new item is appended per selected
            // supplied-goods aggregate. This method removes nothing, so stale entries are cleared
            // by RemoveStackExpenseKindAggregateItems.
            var newItems = new List<StackExpenseKindAggregateItemEntity>();
            if (detail.StackExpenseKindAggregates != null)
                newItems.AddRange(detail.StackExpenseKindAggregates);
            var expenseKindAggregates = detail.EstimateArea.ExpenseKindAggregates?.Where(x => x.IsSelected.Value && x.ExpenseKindAggregateType.Value == ExpenseKindAggregateType.SuppliedGoods).ToArray();
            if (expenseKindAggregates != null)
                foreach (var target in expenseKindAggregates) {
                    // Every appended item carries the same price, converted from the string given,
                    // under its own aggregate code.
                    var item = new StackExpenseKindAggregateItemEntity(target.ExpenseKindAggregateCode.Value, "", TypeConverter.ConvertStringToDecimal(price));
                    newItems.Add(item);
                }
            detail.StackExpenseKindAggregates = newItems;
        }
        public static void SetFreLoanMachinePriceToStackExpenseKindAggregateItems(
            this ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity detail,
            string price) {
            var newItems = new List<StackExpenseKindAggregateItemEntity>();
            if (detail.StackExpenseKindAggregates != null)
                newItems.AddRange(detail.StackExpenseKindAggregates);
            // Unlike the supplied-goods version, only the first selected free-loan machine
            // aggregate receives an item.
            var target = detail.EstimateArea.ExpenseKindAggregates?.FirstOrDefault(x =>  x.IsSelected.Value && x.ExpenseKindAggregateType.Value == ExpenseKindAggregateType.FreeLoanMachine);
            if (target != null) {
                var item = new StackExpenseKindAggregateItemEntity(target.ExpenseKindAggregateCode.Value, "", TypeConverter.ConvertStringToDecimal(price));
                newItems.Add(item);
            }
            detail.StackExpenseKindAggregates = newItems;
        }

        /// <summary>
        /// 補正率計算式の生成元リストを取得
        /// </summary>
        /// <param name="detail">明細</param>
        /// <param name="correctionTargetType">補正対象</param>
        /// <returns>補正率計算式の生成元リスト</returns>
        public static IEnumerable<CorrectionFormulaRecord> GetCorrectionFormulaSources(
            PriceTableSelectionEntity detail,
            CorrectionTargetType correctionTargetType)
        {
            // A null detail gives an empty sequence, as does a detail with no selected, valid
            // corrections for the target.
            if (detail == null) return Enumerable.Empty<CorrectionFormulaRecord>();
            if (detail.Corrections != null) {
                // Only corrections that match the requested target, are selected and are not
                // invalid feed the formula.
                var primaries = detail.PriceTableCorrections.Where(x =>
                    x.CorrectionTarget == correctionTargetType && x.IsSelected &&
                    !x.IsInvalid).ToArray();
                if (primaries.Any()) {
                    var result = new List<CorrectionFormulaRecord>();
                    // Corrections of market-unit-price origin are multiplied together and rounded
                    // with the construction's market coefficient setting. For example, inputs 1.1
                    // and 0.9 give the formula "1.1*0.9".
                    var roundTargets = primaries.Where(x => x.CorrectionOrigin.IsMarketUnitPriceOrigin()).ToArray();
                    if (roundTargets.Any()) {
                        var inputTotal = string.Join("*", roundTargets.Select(x => x.InputValue.ToString()));
                        var roundFormula = detail.PriceTableSelectionManager.Construction.RoundSetting.MarketUnitPrice.CoefficientRoundSetting.ToString();
                        result.Add(new CorrectionFormulaRecord(CoefficientRoundCalculationType.MarketUnitPrice, inputTotal, roundFormula));
                    }
                    // The remaining corrections form a second product that is left unrounded
                    // ("{0}"), so there is at most one record of each type.
                    var notRoundTargets = primaries.Except(roundTargets).ToArray();
                    if (notRoundTargets.Any()) {
                        var inputTotal = string.Join("*", notRoundTargets.Select(x => x.InputValue.ToString()));
                        result.Add(new CorrectionFormulaRecord(CoefficientRoundCalculationType.Normal, inputTotal, "{0}"));
                    }
                    // The records are ordered by type before being returned.
                    return result.OrderBy(x => x.Type).ToArray();
                }
            }

            return Enumerable.Empty<CorrectionFormulaRecord>();
        }
        /// <summary>
        /// 補正率計算式を取得
        /// </summary>
        /// <param name="correctionFormulaSources">補正率計算式の生成元リスト</param>
        /// <param name="getCorrectionFormulaRowNumber">補正率計算式のROW番号を返すメソッド</param>
        /// <returns>(補正率計算式, 補正率計算式のROW番号参照) 計算式を生成する過程で、計算式に含まれる子になる計算式がある場合は、計算式のリストになります。</returns>
        public static (IEnumerable<FormulaEntity>, string) GetCorrectionFormulas(IEnumerable<CorrectionFormulaRecord> correctionFormulaSources, Func<CoefficientRoundCalculationType, int> getCorrectionFormulaRowNumber)
        {
            var correctionFormulaReference = "";
            var results = new List<FormulaEntity>();
            if (correctionFormulaSources.Any()) {
                // The primary row number is requested only when there is at least one source. With
                // no sources, an empty list and an empty reference are returned, and
                // CreateCorrectedFormulaString then leaves formulas uncorrected.
                var primaryRowNumber = getCorrectionFormulaRowNumber(CoefficientRoundCalculationType.Primary);
                // SingleOrDefault relies on at most one record per type, which
                // GetCorrectionFormulaSources guarantees.
                var normal = correctionFormulaSources.SingleOrDefault(x =>
                    x.Type == CoefficientRoundCalculationType.Normal);
                var marketUnitPrice = correctionFormulaSources.SingleOrDefault(x =>
                    x.Type == CoefficientRoundCalculationType.MarketUnitPrice);
                // With both products, the primary row multiplies two child rows that are each
                // rounded on their own. For example, primary 100, normal 101 and market 102 give
                // rows "[101]*[102]", the normal product and the market product.
                if (normal != default(CorrectionFormulaRecord) && marketUnitPrice != default(CorrectionFormulaRecord)) {
                    var normalRowNumber = getCorrectionFormulaRowNumber(CoefficientRoundCalculationType.Normal);
                    var marketUnitPriceRowNumber = getCorrectionFormulaRowNumber(CoefficientRoundCalculationType.MarketUnitPrice);
                    var primaryFormula = $"[{normalRowNumber}]*[{marketUnitPriceRowNumber}]";
                    results.Add(CreateFormulaEntity(primaryRowNumber, primaryFormula, "{0}"));
                    results.Add(CreateFormulaEntity(normalRowNumber, normal.Formula, normal.RoundFormula));
                    results.Add(CreateFormulaEntity(marketUnitPriceRowNumber, marketUnitPrice.Formula, marketUnitPrice.RoundFormula));
                }
                else if(normal != default(CorrectionFormulaRecord)) {
                    results.Add(CreateFormulaEntity(primaryRowNumber, normal.Formula, normal.RoundFormula));
                }
                else if(marketUnitPrice != default(CorrectionFormulaRecord)) {
                    results.Add(CreateFormulaEntity(primaryRowNumber, marketUnitPrice.Formula, marketUnitPrice.RoundFormula));
                }
                else {
                    // Sources holding neither a Normal nor a MarketUnitPrice record cannot be
                    // turned into a formula.
                    throw new NotSupportedException();
                }
                // Callers multiply by this reference, for example "[100]", instead of repeating
                // the correction formulas.
                correctionFormulaReference = $"[{primaryRowNumber}]";
            }
            return (results.ToArray(), correctionFormulaReference);
        }

        /// <summary>
        /// 単価計算式を取得
        /// </summary>
        /// <param name="unitPriceFormula">単価計算式</param>
        /// <param name="unitPriceRoundFormula">単価端数処理式</param>
        /// <param name="unitPriceCommonRoundFormula">単価端数処理式(工事情報より参照して取得される共通の単価端数処理式)</param>
        /// <param name="getUnitPriceCorrectionFormulas">補正単価計算式を取得するメソッド</param>
        /// <param name="getRowNumber">ROW番号取得メソッド</param>
        /// <param name="getDetailAsBasicUnitPrice">基本単価明細</param>
        /// <returns>単価計算式と単価端数処理式のリスト</returns>
        public static IEnumerable<FormulaEntity> GetUnitPriceFormulas(string unitPriceFormula, string unitPriceRoundFormula,
            string unitPriceCommonRoundFormula, Func<(IEnumerable<FormulaEntity>, string)> getUnitPriceCorrectionFormulas,
            Func<PriceTableCalculationType, int> getRowNumber, Func<BasicUnitPricePriceTableSelectionEntity?> getDetailAsBasicUnitPrice)
        {
            var results = new List<FormulaEntity>();
            // The correction rows go into the list first, so the rows that refer to them are added
            // after them.
            var (correctionFormulas, correctionFormulaReference) = getUnitPriceCorrectionFormulas();
            results.AddRange(correctionFormulas);
            // Takes the pair returned by ResolveRoundFormulas. The first value rounds the item's
            // own rows, and the second is used only for the rounded basic-unit-price aggregate
            // row.
            var (unitPriceRoundFormulaResult, unitPriceCommonRoundFormulaResult) = Privizo.Common.Utility.Utility.ResolveRoundFormulas(unitPriceRoundFormula, unitPriceCommonRoundFormula);

            // Builds the corrected formula row. For example, formula "1200" with reference "[100]"
            // gives "(1200)*[100]" on the CorrectionAndDataRounded row.
            results.Add(CreateFormulaEntity(getRowNumber(PriceTableCalculationType.CorrectionAndDataRounded), 
                CreateCorrectedFormulaString(unitPriceFormula, correctionFormulaReference), EscapeRoundFormula(unitPriceRoundFormulaResult, unitPriceFormula)));
            // CorrectionAndRounded only refers to the corrected row, so it takes that row's result
            // and rounds it again.
            results.Add(CreateFormulaEntity(getRowNumber(PriceTableCalculationType.CorrectionAndRounded), $"[{getRowNumber(PriceTableCalculationType.CorrectionAndDataRounded)}]",
                EscapeRoundFormula(unitPriceRoundFormulaResult, unitPriceFormula)));
            // DataRounded holds the uncorrected formula; SetUnitPrice stores its result as the
            // source unit price.
            results.Add(CreateFormulaEntity(getRowNumber(PriceTableCalculationType.DataRounded), unitPriceFormula, EscapeRoundFormula(unitPriceRoundFormulaResult, unitPriceFormula)));
            var basicUnitPrice = getDetailAsBasicUnitPrice();
            // A basic unit price that has an input item takes its primary and aggregate rows from
            // the item's input unit price instead of the constitution formula.
            if (basicUnitPrice != null && TryGetInputItem(basicUnitPrice, out var inputItem)) {
                var expression = inputItem.InputTanka.ToString();
                results.Add(CreateFormulaEntity(getRowNumber(PriceTableCalculationType.Primary), CreateCorrectedFormulaString(expression, correctionFormulaReference), EscapeRoundFormula(unitPriceRoundFormulaResult, expression)));
                // The aggregate chain mirrors the main one: a corrected row, a row referring to it
                // that uses the common rounding, and a raw row with "{0}". SetUnitPrice reads the
                // raw row as source and the rounded row as the unit price.
                results.Add(CreateFormulaEntity(getRowNumber(PriceTableCalculationType.DataRoundedBasicUnitPriceAggregate), CreateCorrectedFormulaString(expression, correctionFormulaReference), EscapeRoundFormula(unitPriceRoundFormulaResult, expression)));
                results.Add(CreateFormulaEntity(getRowNumber(PriceTableCalculationType.RoundedBasicUnitPriceAggregate), $"[{getRowNumber(PriceTableCalculationType.DataRoundedBasicUnitPriceAggregate)}]", EscapeRoundFormula(unitPriceCommonRoundFormulaResult, expression)));
                results.Add(CreateFormulaEntity(getRowNumber(PriceTableCalculationType.NotRoundedBasicUnitPriceAggregate), expression, "{0}"));
            }
            else {
                // Without an input item, the primary row is the corrected unit price formula.
                results.Add(CreateFormulaEntity(getRowNumber(PriceTableCalculationType.Primary), CreateCorrectedFormulaString(unitPriceFormula, correctionFormulaReference), EscapeRoundFormula(unitPriceRoundFormulaResult, unitPriceFormula)));
            }
            return results.ToArray();
        }

        /// <summary>
        /// 基本単価エンティティから入力アイテムエンティティを取得します。
        /// </summary>
        /// <param name="basicUnitPrice">基本単価エンティティ</param>
        /// <param name="inputItem">入力アイテム</param>
        /// <returns>入力アイテムの取得結果。取得できその値を返す場合は、true, 取得できない場合は、false</returns>
        /// <exception cref="Exception">計算を実行する上での工事情報を参照できない場合に起こり得る例外です。</exception>
        public static bool TryGetInputItem(BasicUnitPricePriceTableSelectionEntity basicUnitPrice, out InputItem inputItem)
        {
            // Input items are keyed by the string form of an ItemGroupKey built from the basic
            // unit price. A missing manager leaves the dictionary null and leads to the exception
            // below.
            var dictionary = basicUnitPrice.PriceTableSelectionManager?.Construction.BasicUnitPriceAggregateEntity.ObInputItems;
            if (dictionary == null)
                throw new Exception("計算を実行する上での工事情報を参照できない");
            var groupKey = new ItemGroupKey(basicUnitPrice);
            // Returns false, with the default value in inputItem, when no input item has this key.
            return dictionary.TryGetValue(groupKey.KeyString, out inputItem);
        }

        /// <summary>
        /// Every PriceTableCalculationType value, read once when the class is first used.
        /// </summary>
        public static IEnumerable<PriceTableCalculationType> PriceTableCalculationTypes { get; } =
            Enum.GetValues(typeof(PriceTableCalculationType)) as IEnumerable<PriceTableCalculationType>;
    }
}
