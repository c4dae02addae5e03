/*
 * Computes prices for sundry-expense and rate-detail stacks from their sibling stacks, picks the
 * lowest free sundry-expense number under a parent, and rewrites classification summaries. The
 * sundry and rate-detail methods accept only sundry numbers 1 to 6, read siblings from either the
 * main or the PDF-floated stack tree, and write one model result into all four price fields. The
 * summary rewrite walks the classification tree from the root in stack order. It builds skip lists
 * of numbers already present in PDF summaries, then numbers or copies summaries and records each
 * change with UndoRedo.UndoRedo.AddUndo so it can be reverted.
 */
using Prism.Mvvm;
using Privizo.Core.Elements;
using Privizo.Core.UndoRedo;
using static Privizo.Core.UndoRedo.UndoRedoHistoryAction;
using Privizo.Core.Util;
using Privizo.Entities;
using Privizo.Common.Utility;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using Privizo.Core.Entities.Stack;
using Privizo.Common.Converter;
using Privizo.Core.CalculationModels.SundryExpense;
using Privizo.Core.Interfaces.Stack;
using Privizo.SQLite;
using Privizo.Core.CalculationModels.RateDetail;
using Privizo.Core.Entities.ClassificationSummary;
using Privizo.Common.Utility;

namespace Privizo.Core.Managers
{
    /// <summary>
    /// 積み上げを管理するクラスです。
    /// </summary>
    public sealed partial class StackManager : BaseManager
    {
        /// <summary>
        /// 単価数量計算設定から、雑費の階層を解決した時に計算対象かどうかを取得します。
        /// </summary>
        /// <param name="sundryExpenseNumber">雑費番号のエレメント。</param>
        /// <param name="systemUnitPriceRates">単価数量計算設定のコレクション。</param>
        /// <returns>単価数量計算設定上で、雑費の階層の雑費が対象かどうか。</returns>
        private bool GetIsSystemUnitPriceTarget(SundryExpenseNumberElement sundryExpenseNumber, IEnumerable<SystemUnitPriceStackEntity> systemUnitPriceRates)
        {
            // Each sundry number from 1 to 6 maps to its own flag on the settings. The result is
            // true when at least one setting has that flag set. An empty collection, or any number
            // outside 1 to 6, gives false.
            switch (sundryExpenseNumber.Value)
            {
                case 1:
                    return systemUnitPriceRates.Any(x => x.IsSundryExpenseTarget1.Value);
                case 2:
                    return systemUnitPriceRates.Any(x => x.IsSundryExpenseTarget2.Value);
                case 3:
                    return systemUnitPriceRates.Any(x => x.IsSundryExpenseTarget3.Value);
                case 4:
                    return systemUnitPriceRates.Any(x => x.IsSundryExpenseTarget4.Value);
                case 5:
                    return systemUnitPriceRates.Any(x => x.IsSundryExpenseTarget5.Value);
                case 6:
                    return systemUnitPriceRates.Any(x => x.IsSundryExpenseTarget6.Value);
                default:
                    return false;
            }
        }

        /// <summary>
        /// 親の積み上げの階層で、まだ使用されていない最小の雑費番号を取得します。
        /// </summary>
        /// <param name="parentStackId">親になる積み上げのID。</param>
        /// <param name="selfId">自身の積み上げのID。</param>
        /// <param name="isFloatStack">指定のスタック情報がPDF情報表示要素なら<see langword="true"/>。</param>
        /// <returns>親の積み上げの階層で、まだ使用されていない最小の雑費番号。</returns>
        public int GetUsableSundryExpenseNumber(StackIdElement parentStackId, StackIdElement selfId = null, bool isFloatStack = false)
        {
            // The stack given by selfId is left out, so a stack being renumbered does not block
            // its own current number. Only SystemUnitPriceCalculateStackEntity children are kept,
            // so other stack kinds never reserve a number.
            var calculationStacks = (isFloatStack ? Construction.PDFFloatedStackNodes : Construction.StackNodes).GetChildStacks(parentStackId)
                .Where(x => selfId == null || x.StackId.Value != selfId.Value)
                .ToArray()
                .OfType<SystemUnitPriceCalculateStackEntity>()
                .ToArray();

            // The search starts at 1 and stops at the first number that no kept child uses. For
            // example, used numbers {1, 2, 4} give 3, and no children gives 1. The loop always
            // ends, because a finite array cannot hold every integer.
            int result = 1;
            while (true)
            {
                if (calculationStacks.FirstOrDefault(x => x.SundryExpenseNumber.Value == result) == null) return result;
                result++;
            }
        }

        /// <summary>
        /// 一式計算積み上げの計算を実行します。
        /// </summary>
        /// <param name="sundryExpenseStack">雑費積み上げ。</param>
        /// <param name="parentStackId">親の積み上げのID。</param>
        public void CalculateSundryExpense(SundryExpenseStackEntity sundryExpenseStack, StackIdElement parentStackId, bool isFloatStack = false)
        {
            // The valid range 1 to 6 matches the six sundry-target flags indexed below. For any
            // other number, all four price fields are cleared and nothing is computed.
            if (sundryExpenseStack.SundryExpenseNumber.Value < 1 || sundryExpenseStack.SundryExpenseNumber.Value > 6)
            {
                sundryExpenseStack.SourceUnitPrice.Value = string.Empty;
                sundryExpenseStack.UnitPrice.Value = string.Empty;
                sundryExpenseStack.SourcePrice.Value = string.Empty;
                sundryExpenseStack.Price.Value = string.Empty;
                return;
            }

            // The round settings turn the stack's own process type into the type that is actually
            // applied, and that type picks the branch below.
            var type = Construction.RoundSetting.Other.GetApplySundryExpenseProcessType(sundryExpenseStack.SundryExpenseProcessType.Value);
            // The node lookup and the sibling lookup must use the same tree. A stack held in the
            // PDF-floated tree is not found in StackNodes.
            var stackNodes = isFloatStack ? Construction.PDFFloatedStackNodes : Construction.StackNodes;
            var stackNode = stackNodes.GetStackNode(sundryExpenseStack.StackId);
            // Siblings are the children of the sundry stack's own parent node. In this method, the
            // parentStackId argument is used only to look up the rounding formulas further down.
            var siblingStacks = stackNodes.GetChildStacks(stackNode.ParentStackId);
            var targetStacks = new List<IStack>();
            foreach (var siblingStack in siblingStacks)
            {
                // When multi-sundry rounding is enabled and the type is Round or RateRound, the
                // loop stops at the sundry stack itself, so only siblings placed before it are
                // summed. Otherwise the loop only skips itself. With siblings A, B, S, C and S as
                // the sundry stack, the first case collects A and B, and the second collects A, B
                // and C.
                if (siblingStack.StackId.Value == sundryExpenseStack.StackId.Value && Construction.RoundSetting.Other.IsEnableMultiSundryExpenseRound.Value && (type == SundryExpenseProcessType.Round || type == SundryExpenseProcessType.RateRound))
                {
                    break;
                }

                // Every sibling must be a StackEntity. Any other IStack throws at this point.
                var targetSiblingStack = siblingStack as StackEntity ?? throw new Exception();
                if (targetSiblingStack.StackId.Value == sundryExpenseStack.StackId.Value) continue;
                // Supplied-goods stacks and adjustment-price stacks never count toward the base
                // sum.
                if (targetSiblingStack.IsSuppliedGoodsTarget) continue;
                if (targetSiblingStack is AdjustmentPriceStackEntity) continue;
                targetStacks.Add(targetSiblingStack);
            }

            var model = new SundryExpenseCalculationModel();
            switch (type)
            {
                // Rate sums the prices only of collected siblings whose target flag for this
                // sundry number is set. It passes the stack's rate, the stack's own rounding
                // formula and the parent's price rounding formula.
                case SundryExpenseProcessType.Rate:
                    model.CalculationRate(
                        targetStacks
                            .Where(x => x.IsSundryExpenseTargets[sundryExpenseStack.SundryExpenseNumber.Value].Value)
                            .Select(x => x.Price.ToDecimal())
                            .SumDecimal(),
                        sundryExpenseStack.Rate.ToDecimal(),
                        sundryExpenseStack.PriceRoundFormula.Value,
                        GetPriceRoundFormula(stackNodes.GetStack(parentStackId)));
                    break;
                // Round ignores the target flags and sums every collected sibling. It then rounds
                // by the parent's sundry round formula.
                case SundryExpenseProcessType.Round:
                    model.CalculationRound(
                        targetStacks
                            .Select(x => x.Price.ToDecimal())
                            .SumDecimal(),
                        GetSundryExpenseRoundRoundFormula(stackNodes.GetStack(parentStackId)));
                    break;
                // RateRound passes two totals: first the sum of all collected siblings, then the
                // sum of only the flagged siblings, along with the rate and the parent's
                // rate-round formula.
                case SundryExpenseProcessType.RateRound:
                    model.CalculationRateRound(
                        targetStacks
                            .Select(x => x.Price.ToDecimal())
                            .SumDecimal(),
                        targetStacks
                            .Where(x => x.IsSundryExpenseTargets[sundryExpenseStack.SundryExpenseNumber.Value].Value)
                            .Select(x => x.Price.ToDecimal())
                            .SumDecimal(),
                        sundryExpenseStack.Rate.ToDecimal(),
                        GetSundryExpenseRateRoundRoundFormula(stackNodes.GetStack(parentStackId)));
                    break;
                // Any process type other than Rate, Round and RateRound throws, and the price
                // fields are left unchanged.
                default:
                    throw new NotSupportedException();
            }
            // The same ResultPrice goes into the source and displayed unit price and into the
            // source and displayed price.
            sundryExpenseStack.SourceUnitPrice.Value = model.ResultPrice.ToString();
            sundryExpenseStack.UnitPrice.Value = model.ResultPrice.ToString();
            sundryExpenseStack.SourcePrice.Value = model.ResultPrice.ToString();
            sundryExpenseStack.Price.Value = model.ResultPrice.ToString();
        }

        /// <summary>
        /// Recomputes a rate-detail stack from its siblings. Like the sundry calculation, it
        /// accepts only sundry numbers 1 to 6 and clears the four price fields otherwise.
        /// </summary>
        public void CalculateRateDetail(RateDetailStackEntity rateDetailStack, bool isFloatStack = false)
        {
            if (rateDetailStack.SundryExpenseNumber.Value < 1 || rateDetailStack.SundryExpenseNumber.Value > 6)
            {
                rateDetailStack.SourceUnitPrice.Value = string.Empty;
                rateDetailStack.UnitPrice.Value = string.Empty;
                rateDetailStack.SourcePrice.Value = string.Empty;
                rateDetailStack.Price.Value = string.Empty;
                return;
            }

            var stackNodes = isFloatStack ? Construction.PDFFloatedStackNodes : Construction.StackNodes;
            var stackNode = stackNodes.GetStackNode(rateDetailStack.StackId);
            // Each sibling node's Stack is cast to StackEntity, so a sibling of any other type
            // raises an InvalidCastException when the query is enumerated.
            var siblingStacks = stackNodes.GetChildStackNodes(stackNode.ParentStackId).Select(x => (StackEntity)x.Stack);
            // Unlike CalculateSundryExpense, this filter has no cut-off at the stack's own
            // position and does not exclude adjustment-price stacks. Every other sibling that is
            // flagged for this sundry number and is not supplied goods counts. The query is lazy
            // and runs once, in the sum on the next line.
            var targetStacks = siblingStacks.Where(x => x.StackId.Value != rateDetailStack.StackId.Value && x.IsSundryExpenseTargets[rateDetailStack.SundryExpenseNumber.Value].Value && !x.IsSuppliedGoodsTarget);
            var targetStackPriceSum = targetStacks.Select(x => x.Price.ToDecimal()).SumDecimal();
            // The model receives the stack, the rate-detail master entries, the sibling total and
            // the parent's rounding formula. It returns both a rate and a price.
            var model = new RateDetailCalculationModel(rateDetailStack, Construction.DynamicMasterData.RateDetailMasterData.RateDetails, targetStackPriceSum, GetPriceRoundFormula(stackNodes.GetStack(stackNode.ParentStackId)));
            // The computed rate is written back as well, so this stack's rate is overwritten on
            // every recalculation.
            rateDetailStack.Rate.Value = model.ResultRate.ToString();
            rateDetailStack.SourceUnitPrice.Value = model.ResultPrice.ToString();
            rateDetailStack.UnitPrice.Value = model.ResultPrice.ToString();
            rateDetailStack.SourcePrice.Value = model.ResultPrice.ToString();
            rateDetailStack.Price.Value = model.ResultPrice.ToString();
        }

        /// <summary>
        /// Calls the boolean overload twice, first with true and then with false, so both passes
        /// run in that order on every call.
        /// </summary>
        public void ResolveSundryExpenseNumbers()
        {
            UpdateSundryExpenseNumber(true);
            UpdateSundryExpenseNumber(false);
        }

        /// <summary>
        /// 分類種別の摘要を条件に従って設定します。
        /// </summary>
        /// <param name="conditions">条件。</param>
        public void SetClassificationToSummary(ClassificationSummaryConditionsEntity conditions)
        {
            /// <summary>
            /// 指定した積み上げの子の分類種別のコレクションを下層まで含めて積み上げ順で生成して取得します。
            /// </summary>
            /// <param name="parentStackId">親の積み上げのId。</param>
            /// <returns>下層まで含めた子の分類種別のコレクション。</returns>
            IEnumerable<ClassificationStackEntity> GetOrderdChildClassifications(StackIdElement parentStackId)
            {
                // The walk is depth-first and pre-order: each classification comes right before
                // its own descendants. For example, root children C1, which has child C1a, and C2
                // yield C1, C1a, C2. Lower classifications are skipped, and nothing beneath them
                // is visited.
                var result = new List<ClassificationStackEntity>();
                foreach (var childClassification in Construction.StackNodes.Where(x => x.ParentStackId.Value == parentStackId.Value).Select(x => x.Stack).OfType<ClassificationStackEntity>().Where(x => !x.IsLowerClassification.Value))
                {
                    result.Add(childClassification);
                    result.AddRange(GetOrderdChildClassifications(childClassification.StackId));
                }
                return result;
            }

            //一括摘要文字列作成
            void ChangeClassificationSummaries(IEnumerable<ClassificationStackEntity> updateSummaryClassifications, List<string> skipNumbers, ClassificationSummaryConditionsEntity targetConditions)
            {
                // In both PDF modes, every digit run in the PDF summaries is added to the skip
                // list, so generated numbers do not repeat them. For example, "No.12-3" splits on
                // each non-digit into empty pieces plus "12" and "3", and only those two remain.
                // Matching is by exact string, so "3" blocks the number 3 only when the padded
                // text is also "3".
                if (targetConditions.ClassificationReWriteSummaryType == ReWriteSummaryType.UsePDFSourceSummaryAndNumbering || targetConditions.ClassificationReWriteSummaryType == ReWriteSummaryType.UsePDFSourceSummary)
                {
                    var currentSkipNumbers = updateSummaryClassifications
                        .Select(x => PDFSourceUtility.GetPDFSummary(x.PDFSource))
                        .Where(x => x != null)
                        .SelectMany(x => Regex.Split(x, @"[^0-9]"))
                        .Where(x => !string.IsNullOrEmpty(x))
                        .OrderBy(x => x)
                        .ToList();
                    skipNumbers.AddRange(currentSkipNumbers);
                }
                // The format holds one more zero than the padding setting. Padding 2 gives "000",
                // so the number 7 is written as "007".
                var emptySummaryPaddingDigitString = new StringBuilder();
                for (int i = 0; i < targetConditions.ClassificationPaddingDigit + 1; i++)
                {
                    emptySummaryPaddingDigitString.Append("0");
                }
                // The counter starts at 1 on each call and is shared by all items in list order.
                // Each numbered item takes the next free value.
                int emptySummaryTargetNumber = 1;
                foreach (var updateSummaryClassification in updateSummaryClassifications)
                {
                    // An item is rewritten if IsBoundaryStack returns true for it at the current
                    // fix level. Outside Numbering mode, an item is also rewritten if it has a
                    // non-empty PDF summary. All other items keep their summaries. In Numbering
                    // mode, only the IsBoundaryStack items are touched.
                    if (IsBoundaryStack(updateSummaryClassification, Construction.StackFixLevel.Value, true) || (targetConditions.ClassificationReWriteSummaryType != ReWriteSummaryType.Numbering && updateSummaryClassification.PDFSource != null && !string.IsNullOrEmpty(PDFSourceUtility.GetPDFSummary(updateSummaryClassification.PDFSource))))
                    {
                        switch (targetConditions.ClassificationReWriteSummaryType)
                        {
                            case ReWriteSummaryType.UsePDFSourceSummaryAndNumbering:
                                {
                                    //PDFソースの摘要を使用、なかった場合採番対象
                                    var beforeSummaryUsePDFSourceSummaryAndNumbering = string.Copy(updateSummaryClassification.Summary.Value);
                                    // An item with a PDF source keeps that source's summary text.
                                    // An item without one falls into the numbering step below.
                                    string newSummaryUsePDFSourceSummaryAndNumbering = updateSummaryClassification.PDFSource != null ? PDFSourceUtility.GetPDFSummary(updateSummaryClassification.PDFSource) : null;
                                    if (updateSummaryClassification.PDFSource == null)
                                    {
                                        emptySummaryTargetNumber = GetNextIndex(skipNumbers, emptySummaryPaddingDigitString.ToString(), emptySummaryTargetNumber);
                                        newSummaryUsePDFSourceSummaryAndNumbering = targetConditions.ClassificationForwardSentence + emptySummaryTargetNumber.ToString(emptySummaryPaddingDigitString.ToString()) + targetConditions.ClassificationBackwardSentence;
                                        emptySummaryTargetNumber++;
                                    }
                                    // The old value is copied before the change. The registered
                                    // pair sets the new summary and restores the old one. The
                                    // shared reason type lets these entries be grouped as one
                                    // change.
                                    UndoRedo.UndoRedo.AddUndo(() => updateSummaryClassification.Summary.Value = newSummaryUsePDFSourceSummaryAndNumbering, () => updateSummaryClassification.Summary.Value = beforeSummaryUsePDFSourceSummaryAndNumbering, AddUndoStackReasonType.MergeBetweenClassificationSummary);
                                    break;
                                }
                            case ReWriteSummaryType.UsePDFSourceSummary:
                                {
                                    //PDFソースの摘要を使用、なかった場合空
                                    var beforeSummaryUsePDFSourceSummary = string.Copy(updateSummaryClassification.Summary.Value);
                                    string newSummaryUsePDFSourceSummary;
                                    // Without a PDF source, the summary becomes an empty string.
                                    // No number is generated in this mode.
                                    if (updateSummaryClassification.PDFSource != null)
                                    {
                                        newSummaryUsePDFSourceSummary = PDFSourceUtility.GetPDFSummary(updateSummaryClassification.PDFSource);
                                    }
                                    else
                                    {
                                        newSummaryUsePDFSourceSummary = string.Empty;
                                    }
                                    UndoRedo.UndoRedo.AddUndo(() => updateSummaryClassification.Summary.Value = newSummaryUsePDFSourceSummary, () => updateSummaryClassification.Summary.Value = beforeSummaryUsePDFSourceSummary, AddUndoStackReasonType.MergeBetweenClassificationSummary);
                                    break;
                                }
                            case ReWriteSummaryType.Numbering:
                                //採番
                                emptySummaryTargetNumber = GetNextIndex(skipNumbers, emptySummaryPaddingDigitString.ToString(), emptySummaryTargetNumber);
                                // The summary is the forward sentence, the padded number and the
                                // backward sentence. For example, forward "No.", padding 1 and
                                // number 4 give "No.04".
                                var newSummaryNumbering = targetConditions.ClassificationForwardSentence + emptySummaryTargetNumber.ToString(emptySummaryPaddingDigitString.ToString()) + targetConditions.ClassificationBackwardSentence;
                                var beforeSummaryNumbering = string.Copy(updateSummaryClassification.Summary.Value);
                                UndoRedo.UndoRedo.AddUndo(() => updateSummaryClassification.Summary.Value = newSummaryNumbering, () => updateSummaryClassification.Summary.Value = beforeSummaryNumbering, AddUndoStackReasonType.MergeBetweenClassificationSummary);
                                // The counter moves past the number just used, so the next item
                                // begins its search one higher. GetNextIndex then skips any
                                // blocked values.
                                emptySummaryTargetNumber++;
                                break;
                            // An unrecognized rewrite type throws. Changes already registered for
                            // earlier items stay registered.
                            default:
                                throw new NotSupportedException();
                        }
                    }
                }
            }

            // Works the same way for lower classifications but uses their own type, padding and
            // sentences, and reads their text through GetUpperClassification. Unlike the
            // classification version, it does not filter items first: every item in the list is
            // rewritten.
            void ChangeLowerClassificationSummaries(IEnumerable<ClassificationStackEntity> updateSummaryLowerClassifications, List<string> skipNumbers, ClassificationSummaryConditionsEntity targetConditions)
            {
                if (targetConditions.LowerClassificationReWriteSummaryType == ReWriteSummaryType.UsePDFSourceSummaryAndNumbering || targetConditions.LowerClassificationReWriteSummaryType == ReWriteSummaryType.UsePDFSourceSummary)
                {
                    var currentSkipNumbers = updateSummaryLowerClassifications
                        .Select(x => GetUpperClassification(x))
                        .Where(x => x != null)
                        .SelectMany(x => Regex.Split(x, @"[^0-9]"))
                        .Where(x => !string.IsNullOrEmpty(x))
                        .OrderBy(x => x)
                        .ToList();
                    skipNumbers.AddRange(currentSkipNumbers);
                }
                var emptySummaryPaddingDigitString = new StringBuilder();
                for (int i = 0; i < targetConditions.LowerClassificationPaddingDigit + 1; i++)
                {
                    emptySummaryPaddingDigitString.Append("0");
                }
                int emptySummaryTargetNumber = 1;
                foreach (var updateSummaryLowerClassification in updateSummaryLowerClassifications)
                {
                    switch (targetConditions.LowerClassificationReWriteSummaryType)
                    {
                        case ReWriteSummaryType.UsePDFSourceSummaryAndNumbering:
                            {
                                //PDFソースの摘要を使用、なかった場合採番対象
                                var beforeSummaryUsePDFSourceSummaryAndNumbering = string.Copy(updateSummaryLowerClassification.Summary.Value);
                                // An item that has a PDF source takes the helper's summary even
                                // when that summary is null or empty. Only items without any PDF
                                // source are numbered.
                                string newSummaryUsePDFSourceSummaryAndNumbering = updateSummaryLowerClassification.PDFSource != null ? GetUpperClassification(updateSummaryLowerClassification) : null;
                                if (updateSummaryLowerClassification.PDFSource == null)
                                {
                                    emptySummaryTargetNumber = GetNextIndex(skipNumbers, emptySummaryPaddingDigitString.ToString(), emptySummaryTargetNumber);
                                    newSummaryUsePDFSourceSummaryAndNumbering = targetConditions.LowerClassificationForwardSentence + emptySummaryTargetNumber.ToString(emptySummaryPaddingDigitString.ToString()) + targetConditions.LowerClassificationBackwardSentence;
                                    emptySummaryTargetNumber++;
                                }
                                UndoRedo.UndoRedo.AddUndo(() => updateSummaryLowerClassification.Summary.Value = newSummaryUsePDFSourceSummaryAndNumbering, () => updateSummaryLowerClassification.Summary.Value = beforeSummaryUsePDFSourceSummaryAndNumbering, AddUndoStackReasonType.MergeBetweenClassificationSummary);
                                break;
                            }
                        case ReWriteSummaryType.UsePDFSourceSummary:
                            {
                                //PDFソースの摘要を使用、なかった場合空
                                var beforeSummaryUsePDFSourceSummary = string.Copy(updateSummaryLowerClassification.Summary.Value);
                                string newSummaryUsePDFSourceSummary;
                                // With a PDF source, the helper's text is used. Without one, the
                                // summary is cleared.
                                if (updateSummaryLowerClassification.PDFSource != null)
                                {
                                    newSummaryUsePDFSourceSummary = GetUpperClassification(updateSummaryLowerClassification);
                                }
                                else
                                {
                                    newSummaryUsePDFSourceSummary = string.Empty;
                                }
                                UndoRedo.UndoRedo.AddUndo(() => updateSummaryLowerClassification.Summary.Value = newSummaryUsePDFSourceSummary, () => updateSummaryLowerClassification.Summary.Value = beforeSummaryUsePDFSourceSummary, AddUndoStackReasonType.MergeBetweenClassificationSummary);
                                break;
                            }
                        case ReWriteSummaryType.Numbering:
                            //採番
                            emptySummaryTargetNumber = GetNextIndex(skipNumbers, emptySummaryPaddingDigitString.ToString(), emptySummaryTargetNumber);
                            // The number is formatted with the lower-classification padding and
                            // wrapped in the lower-classification sentences, so it matches the
                            // skip entries only when their text is padded the same way.
                            var newSummaryNumbering = targetConditions.LowerClassificationForwardSentence + emptySummaryTargetNumber.ToString(emptySummaryPaddingDigitString.ToString()) + targetConditions.LowerClassificationBackwardSentence;
                            var beforeSummaryNumbering = string.Copy(updateSummaryLowerClassification.Summary.Value);
                            UndoRedo.UndoRedo.AddUndo(() => updateSummaryLowerClassification.Summary.Value = newSummaryNumbering, () => updateSummaryLowerClassification.Summary.Value = beforeSummaryNumbering, AddUndoStackReasonType.MergeBetweenClassificationSummary);
                            emptySummaryTargetNumber++;
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
            }

            // The search tries successive values until the formatted text is not in the skip list.
            // With skips {"01", "02"}, format "00" and a start of 1, it returns 3. Order and
            // duplicates in the list do not matter, because only Contains is used.
            int GetNextIndex(List<string> skipNumbers, string stringFormat, int currentIndex)
            {
                while (true)
                {
                    string checkString = currentIndex.ToString(stringFormat);
                    if (!skipNumbers.Contains(checkString)) break;
                    currentIndex++;
                }

                return currentIndex;
            }

            // Both passes start from the root of the main stack tree. Classifications are gathered
            // in tree order and passed to the sort rules, which supply the items to update and
            // their skip numbers. Lower classifications get their own rules from the same root.
            var useRootStackId = Construction.StackNodes.RootNode.Stack.StackId;
            //摘要の自動作成(分類)
            var changes = GetClassificationSummaryForStack(GetOrderdChildClassifications(useRootStackId), conditions);
            //摘要の自動作成(下位分類)
            var lowerChanges = GetClassificationSummaryForStackRecursively(useRootStackId, conditions);

            //一括摘要文字列作成
            ChangeClassificationSummaries(changes.skipClassificationProcesses, changes.resultSkipNumbers, conditions);
            // Classifications are rewritten before lower classifications. Each pass uses its own
            // skip list and counter, so numbers generated in one pass do not block the other.
            ChangeLowerClassificationSummaries(lowerChanges.skipClassificationProcesses, lowerChanges.resultSkipNumbers, conditions);
        }
    }
}
