/*
 * Keeps the estimate tree's calculated values current and moves rows while keeping undo and redo
 * correct. Every calculation method can work on either the main tree (Construction.StackNodes) or
 * the PDF floated tree (Construction.PDFFloatedStackNodes), chosen by its isFloatStack flag. Unit
 * price, price, total price, survey unit price and adjustment amount are each written back as
 * strings on the row entities, so later steps read what earlier steps stored. CalculateUpper walks
 * from a row up to the root, and CalculateLower walks children before parents. Both raise
 * Calculated once the walk ends. Standard unit prices are picked from master data by the row's
 * night, snow and time corrections and by the current site-closing accomplish code.
 */
using Microsoft.VisualBasic.FileIO;
using Privizo.Common.Utility;
using Privizo.Core.CalculationModels;
using Privizo.Core.CalculationModels.Correction;
using Privizo.Core.CalculationModels.Price;
using Privizo.Core.CalculationModels.SundryExpense;
using Privizo.Core.CalculationModels.SurveyUnitPrice;
using Privizo.Core.CalculationModels.UnitPrice;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Correction;
using Privizo.Core.Entities.Master;
using Privizo.Core.Entities.Master.SiteClosingCorrections;
using Privizo.Core.Entities.Master.StandardUnitPrices;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using static Privizo.Core.UndoRedo.UndoRedoHistoryAction;
using Privizo.Entities;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Managers {
    public sealed partial class StackManager : BaseManager {
        /// <summary>
        /// Moves rows and registers two undo entries with a pair of actions each: one before the
        /// move and one after it. When the multi sundry-expense rounding setting is on, these
        /// recalculate upward from the rows' old parent and from their new parent. A recalculation
        /// runs only if that parent has a SundryExpenseStackEntity child of the Multi or
        /// MultiGeneralAdmAndProfit type. Only the first id's parent is consulted.
        /// </summary>
        public StackIdElement[] CommonProcessSameDepthMove(
            IEnumerable<StackIdElement> moveIds, StackIdElement destinationId) {
            // Copied to an array so the ids the first entry's closure reads are fixed before Move
            // runs.
            var beforeMoveIds = moveIds.ToArray();

            // The parent is looked up when the action runs, not at registration, so it reflects
            // the tree as it then stands.
            UndoRedo.UndoRedo.AddUndo(() => { }, () => {
                if (beforeMoveIds.Any() && Construction.RoundSetting.Other.IsEnableMultiSundryExpenseRound.Value) {
                    var beforeParentStackId = Construction.StackNodes.GetParentStackId(beforeMoveIds.First());
                    if (beforeParentStackId != null) {
                        if (Construction.StackNodes.GetChildStacks(beforeParentStackId).Any(x =>
                            x is SundryExpenseStackEntity sundryExpenseStack && (sundryExpenseStack.SundryExpenseProcessType.Value == SundryExpenseProcessType.Multi || sundryExpenseStack.SundryExpenseProcessType.Value == SundryExpenseProcessType.MultiGeneralAdmAndProfit))) {
                            CalculateUpper(beforeParentStackId);
                        }
                    }
                }
            }, AddUndoStackReasonType.Move);
            
            // The second entry is registered only after Move, so its closure can capture the ids
            // Move returned.
            StackIdElement[] resultIds = Move(moveIds, destinationId);
            UndoRedo.UndoRedo.AddUndo(() => {
                if (resultIds.Any() && Construction.RoundSetting.Other.IsEnableMultiSundryExpenseRound.Value) {
                    var resultParentStackId = Construction.StackNodes.GetParentStackId(resultIds.First());
                    if (resultParentStackId != null) {
                        if (Construction.StackNodes.GetChildStacks(resultParentStackId).Any(x =>
                            x is SundryExpenseStackEntity sundryExpenseStack && (sundryExpenseStack.SundryExpenseProcessType.Value == SundryExpenseProcessType.Multi || sundryExpenseStack.SundryExpenseProcessType.Value == SundryExpenseProcessType.MultiGeneralAdmAndProfit))) {
                            CalculateUpper(resultParentStackId);
                        }
                    }
                }
            }, () => { }, AddUndoStackReasonType.Move);

            return resultIds;
        }

        /// <summary>
        /// Only the main tree is searched; the floated PDF tree is not.
        /// </summary>
        public bool IsExists(StackIdElement stackId) {
            switch (Construction.StackNodes.Where(x => x.Stack.StackId.Value == stackId.Value).Count()) {
                case 0: return false;
                case 1: return true;
                // Two or more nodes sharing one id breaks the tree's uniqueness rule, so this is
                // reported as invalid data instead of returning true.
                default: throw new System.IO.InvalidDataException();
            }
        }

        /// <summary>
        /// Recalculates the given row, then recurses to its parent, so every ancestor is
        /// recalculated bottom-up. For a row at depth 3 this makes four RecalculationSelf calls.
        /// Calculated fires only once, at the root, carrying the root's StackType.
        /// </summary>
        public void CalculateUpper(StackIdElement stackId, bool isFloatStack = false) {
            RecalculationSelf(stackId, isFloatStack);
            var stackNode = isFloatStack ? Construction.PDFFloatedStackNodes.GetStackNode(stackId) : Construction.StackNodes.GetStackNode(stackId);
            // The root is the stopping point of the recursion; its parent is never looked up.
            if (stackNode.Stack is RootStackEntity) {
                Calculated?.Invoke(this, new CalculatedEventArgs(stackNode.Stack.StackType.Value));
                return;
            }
            CalculateUpper(stackNode.ParentStackId, isFloatStack);
        }

        /// <summary>
        /// Post-order walk: each row is recalculated only after all its descendants, so parents
        /// aggregate values that are already current. Calculated fires once, with the starting
        /// row's StackType.
        /// </summary>
        public void CalculateLower(StackIdElement stackId, bool isFloatStack = false) {
            void Calculate(IBaseStack baseStack, bool isFloat) {
                foreach (var child in (isFloat ? Construction.PDFFloatedStackNodes : Construction.StackNodes).GetChildStacks(baseStack.StackId)) {
                    Calculate(child, isFloat);
                }
                RecalculationSelf(baseStack.StackId, isFloat);
            }
            var stack = isFloatStack ? Construction.PDFFloatedStackNodes.GetStack(stackId) : Construction.StackNodes.GetStack(stackId);
            Calculate(stack, isFloatStack);
            Calculated?.Invoke(this, new CalculatedEventArgs(stack.StackType.Value));
        }

        /// <summary>
        /// Returns false for a row with no children. Otherwise it is true only if every
        /// PriceTableStackEntity child has detail in turn, so a price table counts only when all
        /// its nested price tables end in some child row. Children of other types do not affect the
        /// result.
        /// </summary>
        public bool HasDetail(PriceTableStackEntity priceTableStack) {
            var childStacks = Construction.StackNodes.GetChildStacks(priceTableStack.StackId);
            if (!childStacks.Any()) {
                return false;
            }
            foreach (var child in childStacks.OfType<PriceTableStackEntity>()) {
                if (!HasDetail(child)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Recalculates each child's subtree bottom-up, then the row itself and its ancestors.
        /// </summary>
        public void CalculateLowerAndUpper(StackIdElement stackId, bool isFloatStack = false) {
            foreach (var child in (isFloatStack ? Construction.PDFFloatedStackNodes : Construction.StackNodes).GetChildStacks(stackId)) {
                CalculateLower(child.StackId, isFloatStack);
            }
            CalculateUpper(stackId, isFloatStack);
        }

        /// <summary>
        /// Stores a quantity round setting derived from the parent row and the row's calculation
        /// target type. Rows that are not StackEntity are left unchanged. The parent must exist, so
        /// this is not meant for the root.
        /// </summary>
        public void CalculateQuantity(StackIdElement stackId, bool isFloatStack) {
            var stackNodes = isFloatStack ? Construction.PDFFloatedStackNodes : Construction.StackNodes;
            var stackNode = stackNodes.GetStackNode(stackId);
            var parentStack = stackNodes.GetStack(stackNode.ParentStackId);
            var stack = stackNode.Stack;
            if (stack is StackEntity quantityStack) {
                quantityStack.QuantityRoundSetting = new QuantityRoundSettingEntity(GetQuantityRoundSetting(parentStack, ConvertToQuantityCalculationTargetStack(stack)));
            }
        }

        /// <summary>
        /// Resolves the unit price rounding formula, refreshes standard unit price sources, and
        /// runs UnitPriceCalculationModel. It then stores the rounded unit price and, for basic
        /// unit price rows, the rounded base unit price.
        /// </summary>
        public void CalculateUnitPrice(StackIdElement stackId, bool isFloatStack = false) {
            var stackNodes = isFloatStack ? Construction.PDFFloatedStackNodes : Construction.StackNodes;
            // Order of precedence: an active, selected, valid site-closing correction with its own
            // formula wins. Without such a correction, market unit prices and standard unit prices
            // use the market unit price setting. Everything else, including a site-closing formula
            // that is empty or equal to "{1}", falls back to the parent row's formula.
            string GetResolvedUnitPriceRoundFormula(StackEntity targetStack, StackIdElement parentStackId, bool isFloat) {
                if (targetStack is IBasicUnitPriceCore basicUnitPriceCoreStack) {
                    if (basicUnitPriceCoreStack.Corrections != null && basicUnitPriceCoreStack.Corrections.Any(x => x.CorrectionOrigin.Value == CorrectionOriginType.SiteClosing && x.IsSelected.Value && !x.IsInvalid.Value)) {
                        var setting = Construction.SiteClosingCorrectionAccesser.GetUnitPriceRoundFormula(basicUnitPriceCoreStack.BasicUnitPriceType);
                        if (!string.IsNullOrEmpty(setting) && setting != "{1}") {
                            return setting;
                        }
                    }
                    else {
                        if (basicUnitPriceCoreStack.IsMarketUnitPrice.Value) {
                            return Construction.RoundSetting.MarketUnitPrice.UnitPriceRoundSetting.ToString();
                        }
                        if (targetStack is IBasicUnitPriceStack basicUnitPriceStack && basicUnitPriceStack.IsStandardUnitPrice.Value) {
                            return Construction.RoundSetting.MarketUnitPrice.UnitPriceRoundSetting.ToString();
                        }
                    }
                }
                return GetUnitPriceRoundFormula(stackNodes.GetStack(parentStackId));
            }
            var stackNode = stackNodes.GetStackNode(stackId);
            var stack = GetStackEntity(stackId, isFloatStack);
            string unitPriceRoundFormula = GetResolvedUnitPriceRoundFormula(stack, stackNode.ParentStackId, isFloatStack);

            // Must run before the model is built, because it may replace SourceUnitPrice and
            // SourceBaseUnitPrice, which the calculation reads from the row.
            SetCurrentStandardUnitPrice(stack);

            var unitPriceCalculations = new UnitPriceCalculationModel(
                stack,
                unitPriceRoundFormula, Construction.RoundSetting.MarketUnitPrice.CoefficientRoundSetting.ToString(),
                Construction.RoundSetting.UnitPriceCorrection.UnitPriceCorrectionRoundSetting.ToString());
            stack.UnitPrice.Value = unitPriceCalculations.UnitPriceResult.RoundedValue.ToString();
            if (stack is IBasicUnitPriceCore basicUnitPriceCoreStack2) {
                basicUnitPriceCoreStack2.BaseUnitPrice.Value = unitPriceCalculations.BaseUnitPriceResult.RoundedValue.ToString();
            }
        }

        /// <summary>
        /// Reads the UnitPrice already stored on the row, so CalculateUnitPrice has to run first
        /// for the price to be current. Both the unrounded and the rounded result are kept.
        /// </summary>
        public void CalculatePrice(StackIdElement stackId, bool isFloatStack = false) {
            var stackNodes = isFloatStack ? Construction.PDFFloatedStackNodes : Construction.StackNodes;
            var stackNode = stackNodes.GetStackNode(stackId);
            var stack = GetStackEntity(stackId, isFloatStack);

            var calculator = new PriceCalculationModel(stack, stack.UnitPrice.ToDecimal(), GetPriceRoundFormula(stackNodes.GetStack(stackNode.ParentStackId)), Construction.RoundSetting.Other.MinusRoundDirection.Value);
            calculator.Execute();
            stack.SourcePrice.Value = calculator.Result.SourceValue.ToString();
            stack.Price.Value = calculator.Result.RoundedValue.ToString();

            //経費区分別集計
            if (!isFloatStack) {
                ExpenseKindAggregateManager.SetStackExpenseKindAggregateItems(stackId);
            }
        }

        /// <summary>
        /// Usually derives the survey unit price from TotalPrice and SurveyQuantity. When the user
        /// entered the unit price, the stored SourceSurveyUnitPrice is passed with a quantity of
        /// one, so only the rounding is applied to the user's value.
        /// </summary>
        public void CalculateSurveyUnitPrice(StackIdElement stackId, bool isFloatStack = false) {
            var branchStack = GetBranchStackEntity(stackId, isFloatStack);

            decimal sourcePrice, 数量;
            if (!branchStack.IsUserInputUnitPrice.Value) {
                sourcePrice = branchStack.TotalPrice.ToDecimal();
                数量 = branchStack.SurveyQuantity.ToDecimal();
            }
            else {
                sourcePrice = branchStack.SourceSurveyUnitPrice.ToDecimal();
                数量 = decimal.One;
            }

            var calculator = new SurveyUnitPriceCalculationModel(
                totalPrice: sourcePrice,
                surveyQuantity: 数量,
                roundFormula: branchStack.SurveyUnitPriceRoundFormula.Value,
                commonRoundFormula: GetSurveyUnitPriceRoundFormula(branchStack),
                isAddUp1Yen: Construction.RoundSetting.Other.IsAddUp1Yen.Value
            );
            calculator.Execute();
            branchStack.SourceSurveyUnitPrice.Value = calculator.Result.SourceValue.ToString();
            branchStack.SurveyUnitPrice.Value = calculator.Result.RoundedValue.ToString();
        }

        /// <summary>
        /// Sums the Price of the direct StackEntity children, leaving out supplied-goods targets.
        /// Adjustment rows are left out unless isContainAdjustmentPrice is true. Children that are
        /// not StackEntity never count.
        /// </summary>
        public void CalculateTotalPrice(StackIdElement stackId, bool isFloatStack, bool isContainAdjustmentPrice = false) {
            var branchStack = GetBranchStackEntity(stackId, isFloatStack);
            var stackNodes = isFloatStack ? Construction.PDFFloatedStackNodes : Construction.StackNodes;
            var childStacks = isContainAdjustmentPrice ?
                stackNodes.GetChildStacks(stackId).OfType<StackEntity>().ToArray()
                :
                stackNodes.GetChildStacks(stackId).OfType<StackEntity>().Where(x => !(x is AdjustmentPriceStackEntity)).ToArray();

            // With children priced 1000 and 2500 plus one supplied-goods row, TotalPrice becomes
            // 3500.
            branchStack.TotalPrice.Value = Utility.SumDecimalToString(childStacks.Where(x => !x.IsSuppliedGoodsTarget).Select(x => x.Price.ToDecimal()));
        }

        /// <summary>
        /// Keeps at most one adjustment row under a branch, so that the branch total matches 調査単価 ×
        /// 数量 when the unit price was user-entered. For branches without a user-entered unit price,
        /// nothing changes, not even the total.
        /// </summary>
        public void CalculateAdjustmentPrice(StackIdElement branchStackId, bool isFloatStack) {
            var adjustmentPriceStacks = (isFloatStack ?
                Construction.PDFFloatedStackNodes
                :
                Construction.StackNodes
            ).GetChildStacks(branchStackId).OfType<AdjustmentPriceStackEntity>().ToArray();
            // More than one adjustment row breaks the one-row rule this method keeps, so it throws
            // before changing anything.
            if (adjustmentPriceStacks.Count() > 1) {
                throw new Exception("調整金額行が複数ある");
            }

            var branchStack = GetBranchStackEntity(branchStackId, isFloatStack);
            if (!branchStack.IsUserInputUnitPrice.Value) {
                return;
            }

            decimal 調査単価 = branchStack.SurveyUnitPrice.ToDecimal();
            decimal 数量 = branchStack.SurveyQuantity.ToDecimal();
            decimal 計 = branchStack.TotalPrice.ToDecimal();
            // Example: 調査単価 1200, 数量 3 and 計 3500 give 3600 − 3500 = 100 as 調整金額. 計 was computed
            // without the adjustment row, so the difference is measured against the ordinary rows
            // alone.
            decimal 調整金額 = Utility.SubtractDecimal(Utility.MultiplyDecimal(調査単価, 数量), 計);

            var adjustmentPrice = adjustmentPriceStacks.FirstOrDefault();
            // A zero difference removes any existing adjustment row rather than keeping a
            // zero-priced one.
            if (調整金額 == decimal.Zero) {
                if (adjustmentPrice != null) {
                    Remove(adjustmentPrice.StackId);
                }
            }
            else {
                if (adjustmentPrice == null) {
                    adjustmentPrice = new AdjustmentPriceStackEntity();
                    // The row is attached before its price is set; the Price assignment below
                    // covers both new and existing rows.
                    Add(branchStack.StackId, adjustmentPrice);
                }
                adjustmentPrice.Price.Value = 調整金額.ToString();
            }

            // Recomputes the total including the adjustment row. In the example, 3500 + 100 makes
            // TotalPrice 3600, equal to 1200 × 3.
            CalculateTotalPrice(branchStackId, isFloatStack, true);
        }

        /// <summary>
        /// Copies the survey unit price, unchanged and unrounded, into both the source and the
        /// displayed fields. Free-loan machine targets receive it as the general unit price; other
        /// rows receive it as the unit price.
        /// </summary>
        public void SetUnitPrice(StackIdElement stackId, bool isFloatStack = false) {
            var branchStack = GetBranchStackEntity(stackId, isFloatStack);

            if (branchStack.IsFreeLoanMachineTarget) {
                branchStack.SourceGeneralUnitPrice.Value = branchStack.SurveyUnitPrice.Value;
                branchStack.GeneralUnitPrice.Value = branchStack.SurveyUnitPrice.Value;
            }
            else {
                branchStack.SourceUnitPrice.Value = branchStack.SurveyUnitPrice.Value;
                branchStack.UnitPrice.Value = branchStack.SurveyUnitPrice.Value;
            }
        }

        /// <summary>
        /// Replaces a standard unit price row's source prices and document with the master-data
        /// entry matching its current corrections. Rows that are not standard, have no corrections,
        /// or are free-loan machine targets are left unchanged.
        /// </summary>
        private void SetCurrentStandardUnitPrice(StackEntity stack, bool turnOffSiteClosingCorrection = false) {
            if (!(stack is IBasicUnitPriceStack standardUnitPriceStack)) {
                return;
            }
            if (!standardUnitPriceStack.IsStandardUnitPrice.Value || standardUnitPriceStack.Corrections == null || !standardUnitPriceStack.Corrections.Any()) {
                return;
            }
            if (standardUnitPriceStack.IsFreeLoanMachineTarget) {
                return;
            }

            var standardUnitPrices = Construction.DynamicMasterData.StandardUnitPriceMasterData.Get(standardUnitPriceStack);

            var (nightCode, snowCode, timeCode) = Construction.SiteClosingCorrectionAccesser.GetStandardUnitPriceCorrectionCodes();

            // SingleOrDefault throws if two corrections share the same code, so each correction
            // code may appear at most once per row.
            var createNightCorrection = standardUnitPriceStack.Corrections.SingleOrDefault(x => x.CorrectionCode.Value == nightCode);
            // Night and snow are encoded as 0 when absent and 1 when present. Time uses the
            // correction's SelectionSequence, or 0 when absent.
            short nightState = (short)(createNightCorrection == null ? 0 : 1);
            var snowCorrection = standardUnitPriceStack.Corrections.SingleOrDefault(x => x.CorrectionCode.Value == snowCode);
            short snowState = (short)(snowCorrection == null ? 0 : 1);
            var timeCorrection = standardUnitPriceStack.Corrections.SingleOrDefault(x => x.CorrectionCode.Value == timeCode) as CorrectionSelectionEntity;
            short timeState = (short)(timeCorrection == null ? 0 : timeCorrection.SelectionSequence.Value);

            var accomplishCode = string.Empty;
            // The accomplish code is used only when the master data has an entry for it; otherwise
            // the lookup falls back to entries whose AccomplishCode equals string.Empty. Passing
            // turnOffSiteClosingCorrection always takes that fallback.
            if (!turnOffSiteClosingCorrection) {
                var accomplish = Construction.SiteClosingCorrectionAccesser.GetCurrentAccomplish();
                if (accomplish != null) {
                    if (standardUnitPrices.Any(x => x.AccomplishCode == accomplish.AccomplishCode)) {
                        accomplishCode = accomplish.AccomplishCode;
                    }
                }
            }

            // Example: night present, snow absent and time with SelectionSequence 2 match the
            // entry with states 1, 0, 2. Single throws if no entry or more than one entry matches
            // the state combination.
            var standardUnitPrice = standardUnitPrices.Single(x =>
              x.NightCorrectionState == nightState &&
              x.SnowCorrectionState == snowState &&
              x.TimeConstraintCorrectionState == timeState &&
              x.AccomplishCode == accomplishCode
            );
            // A user-entered InputUnitPrice keeps its SourceUnitPrice. SourceBaseUnitPrice and
            // Document are always refreshed.
            if (standardUnitPriceStack.InputUnitPrice.Value == null) {
                standardUnitPriceStack.SourceUnitPrice.Value = standardUnitPrice.UnitPrice.ToString();
            }
            standardUnitPriceStack.SourceBaseUnitPrice.Value = standardUnitPrice.UnitPrice.ToString();
            standardUnitPriceStack.Document.Value = standardUnitPrice.Document;
        }

        /// <summary>
        /// Refreshes the standard unit price while ignoring the current accomplish code. No
        /// recalculation follows, so the caller must recalculate the row.
        /// </summary>
        public void SetStandardUnitPriceSiteClosingOff(BasicUnitPriceStackEntity basicUnitPrice) {
            SetCurrentStandardUnitPrice(basicUnitPrice, true);
        }

        public void CalculateCorrection(StackIdElement stackId) {
            RecalculationSelf(stackId);
        }

        /// <summary>
        /// The section and accomplish order are stored first, so the correction pass below reads
        /// the new state.
        /// </summary>
        public void SetAndCalculateSiteClosingCorrection(bool isTarget, short siteClosingSection, short accomplishOrder) {
            Construction.SiteClosingCorrectionState.CurrentSiteClosingSection.Value = siteClosingSection;
            Construction.SiteClosingCorrectionState.CurrentAccomlishOrder.Value = accomplishOrder;
            SetAndCalculateSiteClosingCorrection(isTarget);
        }

        /// <summary>
        /// Sets the target flag, re-resolves site-closing corrections on every row, and
        /// recalculates the whole tree when any of them changed.
        /// </summary>
        public void SetAndCalculateSiteClosingCorrection(bool isTarget) {
            Construction.SiteClosingCorrectionState.IsTarget.Value = isTarget;
            ChangeAndCalculateLowerSiteClosingCorrection(true);
        }

        /// <summary>
        /// Same pass as above with the target flag forced on, but it only updates corrections and
        /// leaves recalculation to the caller.
        /// </summary>
        public void SetSiteClosingCorrection() {
            Construction.SiteClosingCorrectionState.IsTarget.Value = true;
            ChangeAndCalculateLowerSiteClosingCorrection(false);
        }

        /// <summary>
        /// Walks the main tree from the root, resolving each child's site-closing correction after
        /// its own descendants. The whole tree is recalculated only once, at the end, and only when
        /// calculate is true and at least one row changed.
        /// </summary>
        private void ChangeAndCalculateLowerSiteClosingCorrection(bool calculate) {
            var rootStack = Construction.StackNodes.RootNode.Stack as RootStackEntity ?? throw new Exception();
            var isEstimateAreaEnabled = Construction.SiteClosingCorrectionState.EstimateAreaEnabled.Value;
            bool anyChanged = false;
            void RecursiveChangeLower(IBaseStack stack) {
                // With the estimate area disabled, construction package subtrees are neither
                // walked nor resolved.
                if (stack is IConstructionPackageStackCore && !isEstimateAreaEnabled) {
                    return;
                }
                foreach (var child in Construction.StackNodes.GetChildStacks(stack.StackId).AsParallel()) {
                    RecursiveChangeLower(child);
                    if (ResolveStackSiteClosingCorrection(child)) {
                        anyChanged = true;
                    }
                }
            }
            RecursiveChangeLower(rootStack);
            if (anyChanged && calculate) {
                CalculateLower(rootStack.StackId);
            }
        }

        /// <summary>
        /// Only basic unit price rows are resolved. With the estimate area disabled, rows whose
        /// parent or any ancestor is a construction package are left as they are. The result is the
        /// single-argument overload's result, which the tree pass treats as "changed".
        /// </summary>
        public bool ResolveStackSiteClosingCorrection(IBaseStack baseStack, IBaseStack parentStack) {
            if (!(baseStack is IBasicUnitPriceCore)) {
                return false;
            }
            if (!Construction.SiteClosingCorrectionState.EstimateAreaEnabled.Value) {
                var ancestors = Construction.StackNodes.GetAncestors(parentStack).ToArray();
                if (parentStack is IConstructionPackageStackCore || ancestors.Any(x => x is IConstructionPackageStackCore)) {
                    return false;
                }
            }
            return ResolveStackSiteClosingCorrection(baseStack);
        }

        /// <summary>
        /// Looks up the parent in the main tree and throws if it is missing, so this overload does
        /// not serve floated PDF rows.
        /// </summary>
        public bool ResolveStackSiteClosingCorrection(IBaseStack baseStack, StackIdElement parentStackId) {
            var parentStack = Construction.StackNodes.GetStack(parentStackId) ?? throw new Exception();
            return ResolveStackSiteClosingCorrection(baseStack, parentStack);
        }
    }
}
