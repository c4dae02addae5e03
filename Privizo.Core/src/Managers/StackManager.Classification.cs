/*
 * Keeps classification codes, registered base unit price usage and sundry-expense numbers
 * consistent across the construction's stack tree. Free codes come from scanning top-level
 * classification summaries and stripping them to digits. Counting then starts at 1 and stops at
 * the first zero-padded number nobody uses; the lower-level variant wraps that number in the
 * configured forward and backward text. ChangeClassification registers a do/undo pair, and the two
 * actions share captured lists, so the undo action can only restore what the do action recorded.
 * Sundry-expense renumbering and the package-detail lookup work on either the main tree or the PDF
 * floated tree, chosen by isFloatStack.
 */
using Privizo.Core.UndoRedo;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.ClassificationSummary;
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Privizo.Core.Managers
{
    public sealed partial class StackManager : BaseManager
    {
        // NOTE: 未使用の最小の分類符号を元にして、次に使用する分類符号を取得する。
        public string GetMinClassificationSummaryNumber(int paddingDigit, StackIdElement stackId = null)
        {
            // The format string is paddingDigit + 1 zeros, so paddingDigit 2 gives "000" and count
            // 7 formats as "007"; a count wider than the format keeps all its digits, so 1000
            // stays "1000".
            var paddingFormatBuilder = new StringBuilder();

            for (int i = 0; i < paddingDigit + 1; i++) {
                paddingFormatBuilder.Append("0");
            }

            var count = 1;

            // Only top-level classification items count as taken, and the item identified by
            // stackId is left out so its own current code does not block it. Each summary is cut
            // down to its digits, so "A-003" is compared as "003", and summaries with no digits
            // drop out. The query is deferred and is re-run on every pass of the loop below.
            var orderedSummaries = Construction.StackNodes.Select(x => x.Stack)
                                    .OfType<ClassificationStackEntity>()
                                    .Where(x => !x.IsLowerClassification.Value && x.StackId != stackId)
                                    .Select(x => Regex.Replace(x.Summary.Value, @"[^0-9]", string.Empty))
                                    .Where(x => !string.IsNullOrEmpty(x))
                                    .OrderBy(x => x);

            // NOTE: 分類は別で分かれていないので存在するか順に検索
            while (true) {
                // Whole strings are compared, so padding must match: with format "000" a stored
                // "3" does not block "003". Example: taken "001", "002", "004" means counts 1 and
                // 2 are found, 3 is free, and "003" is returned.
                var same = orderedSummaries.FirstOrDefault(x => x.Equals(count.ToString(paddingFormatBuilder.ToString())));

                if (same == null) {
                    break;
                }

                count++;
            }

            return count.ToString(paddingFormatBuilder.ToString());
        }

        // NOTE: 基礎単価が変わった際に、変更後の基礎単価が使用済入力基礎単価になったかどうかを判断する。
        // この処理は基礎単価が未入力から入力に、あるいは入力から未入力に遷移した際に実行されることを想定している。
        // したがって、変更前後では使用済入力・未使用入力の分類が必ず変化するのを前提としている。
        private void UpdateUsedRegistrationBasicUnitPrice(bool isAdd, StackNodeEntity stackNode)
        {
            // Every code the stack refers to must have an entry in RegistrationBasicUnitPrices,
            // because First throws InvalidOperationException when none matches; on removal the
            // stack's id must also already be in that entry's Users.
            if (isAdd) {
                // NOTE: 入力基礎単価杭が追加された。使用済入力基礎単価を追加し、追加した杭が使用している基礎単価情報に追加する。
                if (stackNode.Stack.StackType.Value == StackType.RegistrationBasicUnitPrice) {
                    // A RegistrationBasicUnitPrice item registers itself as a user of the one
                    // registered price whose code equals its own BasicUnitPriceCode.
                    var stackedRegistrationBasicUnitPrice = stackNode.Stack as BasicUnitPriceStackEntity;
                    if (stackedRegistrationBasicUnitPrice != null) {
                        Construction.RegistrationBasicUnitPrices.First(x => x.UsedRegistrationBasicUnitPrice.BasicUnitPriceCode.Value == stackedRegistrationBasicUnitPrice.BasicUnitPriceCode.Value).Users.Add(stackNode.Stack.StackId);
                    }
                } else if (stackNode.Stack.StackType.Value == StackType.StackData) {
                    // A StackData item is handled only when it is a BasicUnitPriceStackEntity with
                    // a non-empty UsedRegistrationBasicUnitPriceCodes; its id is added to the
                    // Users of each listed code's registered price.
                    var dataStack = stackNode.Stack as BasicUnitPriceStackEntity;
                    if (dataStack != null && dataStack.UsedRegistrationBasicUnitPriceCodes != null && dataStack.UsedRegistrationBasicUnitPriceCodes.Any()) {
                        foreach (var usedRegistrationBasicUnitPriceCode in dataStack.UsedRegistrationBasicUnitPriceCodes) {
                            Construction.RegistrationBasicUnitPrices.First(x => x.UsedRegistrationBasicUnitPrice.BasicUnitPriceCode.Value == usedRegistrationBasicUnitPriceCode.Value).Users.Add(stackNode.Stack.StackId);
                        }
                    }
                }
            } else {
                // NOTE: 入力基礎単価杭が削除された。使用済入力基礎単価を削除し、追加した杭が使用している基礎単価情報から削除する。
                if (stackNode.Stack.StackType.Value == StackType.RegistrationBasicUnitPrice) {
                    var stackedRegistrationBasicUnitPrice = stackNode.Stack as BasicUnitPriceStackEntity;
                    if (stackedRegistrationBasicUnitPrice != null) {
                        var targetRegistrationBasicUnitPrice = Construction.RegistrationBasicUnitPrices.First(x => x.UsedRegistrationBasicUnitPrice.BasicUnitPriceCode.Value == stackedRegistrationBasicUnitPrice.BasicUnitPriceCode.Value);
                        // The stored id is found by comparing StackId values, and that found
                        // instance is what gets removed from Users.
                        var item = targetRegistrationBasicUnitPrice.Users.First(x => x.Value == stackNode.Stack.StackId.Value);

                        targetRegistrationBasicUnitPrice.Users.Remove(item);
                    }
                } else if (stackNode.Stack.StackType.Value == StackType.StackData) {
                    var dataStack = stackNode.Stack as BasicUnitPriceStackEntity;
                    if (dataStack != null && dataStack.UsedRegistrationBasicUnitPriceCodes != null && dataStack.UsedRegistrationBasicUnitPriceCodes.Any()) {
                        foreach (var usedRegistrationBasicUnitPriceCode in dataStack.UsedRegistrationBasicUnitPriceCodes) {
                            var targetRegistrationBasicUnitPrice = Construction.RegistrationBasicUnitPrices.First(x => x.UsedRegistrationBasicUnitPrice.BasicUnitPriceCode.Value == usedRegistrationBasicUnitPriceCode.Value);
                            // Mirrors the add branch code by code, so adding and then removing the
                            // same stack leaves each Users collection as it was.
                            var item = targetRegistrationBasicUnitPrice.Users.First(x => x.Value == stackNode.Stack.StackId.Value);

                            targetRegistrationBasicUnitPrice.Users.Remove(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves a classification item between the top and lower levels as one undoable step.
        /// stackEntity must be a ClassificationStackEntity, since both branches cast it. When
        /// conditions is null, only the level flags change and every code stays as it is.
        /// </summary>
        public void ChangeClassification(BaseStackEntity stackEntity, bool isSetLowerClassification, ClassificationSummaryConditionsEntity conditions)
        {
            // Both lambdas below capture these locals: the do action fills them and the undo
            // action reads them.
            IEnumerable<BaseStackEntity> lowerClassificationChildStackNodes = null;
            var beforeChangeSummaryDatas = new List<(StackIdElement StackId, string Summary)>();

            UndoRedo.UndoRedo.AddUndo(
                () => {
                    // Setting lower leaves stackEntity's own flag untouched. Instead, every
                    // classification descendant that is still top level is flagged lower and
                    // remembered for undo.
                    if (isSetLowerClassification) {
                        // NOTE: 子に設置されている分類杭をすべて下位分類フラグをtrueにする
                        lowerClassificationChildStackNodes = SetIsLowerClassificationToChildren(stackEntity.StackId);

                        // NOTE: 分解符号を変更
                        var changedOrderedSummaryDatas = GetLowerClassificationOrderedSummary(conditions, stackEntity.StackId);

                        // stackEntity's current summary is saved first, so undo restores it even
                        // when it is not among the reassigned items.
                        var beforeChangeSummaryData = (StackId : stackEntity.StackId, Summary : ((ClassificationStackEntity) stackEntity).Summary.Value);

                        beforeChangeSummaryDatas.Add(beforeChangeSummaryData);

                        // Each item's old summary is saved before its new code is written, so the
                        // recorded list always holds pre-change values.
                        foreach (var summaryData in changedOrderedSummaryDatas) {
                            var stack = Construction.StackNodes.GetStack(summaryData.StackId);

                            var beforeChangeSummaryData1 = (StackId : summaryData.StackId, Summary : ((ClassificationStackEntity) stack).Summary.Value);

                            beforeChangeSummaryDatas.Add(beforeChangeSummaryData1);

                            ((ClassificationStackEntity) stack).Summary.Value = summaryData.Summary;
                        }
                    } else {
                        // NOTE:　上位子分類杭を上位子分類杭にして、親が分類杭の場合親を下一級分類とする
                        ((ClassificationStackEntity)stackEntity).IsLowerClassification.Value = false;

                        // The parent node is dereferenced directly, so the item must be in the
                        // main tree and have a parent node; a classification parent is flagged
                        // lower.
                        if (Construction.StackNodes.GetParentStack(stackEntity.StackId) is ClassificationStackEntity) {
                            ((ClassificationStackEntity) Construction.StackNodes.GetParentStack(stackEntity.StackId)).IsLowerClassification.Value = true;
                        }

                        // NOTE: stackIdは同じになるので注意してください。
                        var changedOrderedSummaryDatas = GetLowerClassificationOrderedSummary(conditions, stackEntity.StackId);

                        // As in the other branch, the summary is read after the flags change but
                        // before any code is reassigned.
                        var beforeChangeSummaryData = (StackId : stackEntity.StackId, Summary : ((ClassificationStackEntity) stackEntity).Summary.Value);

                        beforeChangeSummaryDatas.Add(beforeChangeSummaryData);

                        foreach (var summaryData in changedOrderedSummaryDatas) {
                            var stack = Construction.StackNodes.GetStack(summaryData.StackId);

                            var beforeChangeSummaryData1 = (StackId : summaryData.StackId, Summary : ((ClassificationStackEntity) stack).Summary.Value);

                            beforeChangeSummaryDatas.Add(beforeChangeSummaryData1);

                            ((ClassificationStackEntity) stack).Summary.Value = summaryData.Summary;
                        }
                    }
                },
                () => {
                    // Resets exactly the descendants that SetIsLowerClassificationToChildren
                    // flipped. That list is still null if the do action never ran.
                    if (isSetLowerClassification) {
                        // NOTE: 子に設置されていた分類杭を下位分類杭から元に戻す
                        if (lowerClassificationChildStackNodes != null) {
                            foreach (var lowerClassificationChildStackNode in lowerClassificationChildStackNodes) {
                                ((ClassificationStackEntity) lowerClassificationChildStackNode).IsLowerClassification.Value = false;
                            }
                        }
                    } else {
                        // Applies the inverse of the do action's else branch: stackEntity goes
                        // back to lower and a classification parent back to top level.
                        ((ClassificationStackEntity)stackEntity).IsLowerClassification.Value = true;

                        if (Construction.StackNodes.GetParentStack(stackEntity.StackId) is ClassificationStackEntity) {
                            ((ClassificationStackEntity) Construction.StackNodes.GetParentStack(stackEntity.StackId)).IsLowerClassification.Value = false;
                        }
                    }

                    // NOTE: 分解符号を戻す
                    foreach (var a in beforeChangeSummaryDatas) {
                        ((ClassificationStackEntity)Construction.StackNodes.GetStack(a.StackId)).Summary.Value = a.Summary;
                    }
                },
                AddUndoStackReasonType.ChangeClassification,
                null
            );
        }

        /// <summary>
        /// Walks down depth first from stackId, flagging each child classification that is not yet
        /// lower and then recursing into it. A child that was already lower is neither changed nor
        /// descended into, so its subtree stays as it is. Returns every item it flipped, which is
        /// the set undo resets.
        /// </summary>
        private IEnumerable<BaseStackEntity> SetIsLowerClassificationToChildren(StackIdElement stackId)
        {
            var result = new List<BaseStackEntity>();

            // The filter runs through PLINQ without AsOrdered, so the returned order is not fixed;
            // the loop body itself runs on the calling thread.
            foreach (var stack in Construction.StackNodes.GetChildStacks(stackId).OfType<ClassificationStackEntity>().AsParallel().Where(stack => !stack.IsLowerClassification.Value)) {
                stack.IsLowerClassification.Value = true;

                result.Add(stack);

                result.AddRange(SetIsLowerClassificationToChildren(stack.StackId));
            }

            return result;
        }

        // NOTE: 親が下位分類の場合はtrueを返す
        public bool GetIsParentClassificationLower(StackIdElement parentStackId)
        {
            // A null id means there is no parent, reported as false.
            if (parentStackId == null) {
                return false;
            }

            // A parent that is not an IClassificationStack also gives false.
            var parentClassification = Construction.StackNodes.GetStackNode(parentStackId).Stack as IClassificationStack;

            return parentClassification != null && parentClassification.IsLowerClassification.Value;
        }

        // NOTE: 対象になった分類杭の最小の下位分類符号を元に、次に使用する下位分類符号を取得する。
        private IEnumerable<(StackIdElement StackId, string Summary)> GetLowerClassificationOrderedSummary(ClassificationSummaryConditionsEntity conditions, params StackIdElement[] changeLowerClassifications)
        {
            // Without conditions nothing can be formatted, so an empty list comes back and no code
            // changes.
            if (conditions == null) {
                return new List<(StackIdElement StackId, string Summary)>();
            }

            // Uses LowerClassificationPaddingDigit + 1 zeros, the same width rule as
            // GetMinClassificationSummaryNumber.
            var paddingFormatBuilder = new StringBuilder();

            for (int i = 0; i < conditions.LowerClassificationPaddingDigit + 1; i++) {
                paddingFormatBuilder.Append("0");
            }

            // Numbers already in use are the digits of every top-level classification summary
            // except the items being changed, whose own codes may be handed out again.
            var orderedSummaries = Construction.StackNodes.Select(x => x.Stack)
                                    .OfType<ClassificationStackEntity>()
                                    .Where(x => !x.IsLowerClassification.Value && !changeLowerClassifications.Contains(x.StackId))
                                    .Select(x => Regex.Replace(x.Summary.Value, @"[^0-9]", string.Empty))
                                    .Where(x => !string.IsNullOrEmpty(x));

            // Only direct children of the root are examined, in the order GetChildStacks returns
            // them.
            var targetIds = Construction.StackNodes.GetChildStacks(Construction.StackNodes.RootNode.Stack)
                            .Select(entity => entity.StackId);

            var result = new List<(StackIdElement StackId, string Summary)>();

            foreach (var id in targetIds) {
                var stack = Construction.StackNodes.GetStack(id) as ClassificationStackEntity;

                // An item gets a code only when it is one of the changed ids and its summary is
                // empty; items with existing summaries keep them.
                if (changeLowerClassifications.Contains(id) && string.IsNullOrEmpty(stack.Summary.Value)) {
                    // Codes handed out earlier in this loop join the taken set, so one call never
                    // gives two items the same number. Example: padding digit 1, taken "01" and
                    // "02", and two empty items: the first gets forward text + "03" + backward
                    // text, the second "04".
                    result.Add((stack.StackId,
                        conditions.LowerClassificationForwardSentence + GetMinLowerClassificationSummaryNumber(conditions,
                            orderedSummaries.Concat(result.Select(x => Regex.Replace(x.Summary, @"[^0-9]", string.Empty))))
                        + conditions.LowerClassificationBackwardSentence));
                }
            }

            return result;
        }

        /// <summary>
        /// Counts up from 1 and returns the first zero-padded number that equals no string in
        /// summaries, so gaps are filled before larger numbers are used. Callers pass digit-only
        /// strings, matching the stripped summaries. Returns an empty string when conditions is
        /// null.
        /// </summary>
        private string GetMinLowerClassificationSummaryNumber(ClassificationSummaryConditionsEntity conditions, IEnumerable<string> summaries)
        {
            if (conditions == null) {
                return string.Empty;
            }

            var count = 1;

            var paddingFormat = new StringBuilder();

            for (int i = 0; i < conditions.LowerClassificationPaddingDigit + 1; i++) {
                paddingFormat.Append("0");
            }

            while (true) {
                // summaries is enumerated again on every pass, so a deferred query means one full
                // scan per candidate number.
                var same = summaries.Where(x => x.Equals(count.ToString(paddingFormat.ToString()))).FirstOrDefault();

                if (same == null) {
                    break;
                }

                count++;
            }

            return count.ToString(paddingFormat.ToString());
        }

        /// <summary>
        /// The error-check wrappers pass straight through to StackErrorManager; only the id
        /// overload of the upper check carries isFloatStack.
        /// </summary>
        public void EvaluateUpperErrors(StackIdElement stackId, bool isForceEvaluateUpper = false, bool isFloatStack = false)
        {
            StackErrorManager.EvaluateUpper(stackId, isForceEvaluateUpper, isFloatStack);
        }

        public void EvaluateUpperErrors(BaseStackEntity baseStack, bool isForceEvaluateUpper = false)
        {
            StackErrorManager.EvaluateUpper(baseStack, isForceEvaluateUpper);
        }

        public void EvaluateLowerErrors(StackIdElement stackId)
        {
            StackErrorManager.EvaluateLower(stackId);
        }

        public void EvaluateLowerErrors(BaseStackEntity baseStack)
        {
            StackErrorManager.EvaluateLower(baseStack);
        }

        /// <summary>
        /// Raises RefreshStackNodeViewModelsEvent with null event arguments; nothing happens when
        /// no handler is attached.
        /// </summary>
        public void RefreshStackNodeViewModels()
        {
            if (RefreshStackNodeViewModelsEvent != null) {
                RefreshStackNodeViewModelsEvent(this, null);
            }
        }

        /// <summary>
        /// True only for the root and for classification items.
        /// </summary>
        internal static bool IsRootOrClassificationStack(IBaseStack stack)
        {
            return stack is RootStackEntity || stack is ClassificationStackEntity;
        }

        internal static bool IsSelectedValidCorrection(CorrectionEntity correction)
        {
            // A correction counts only when it is present, selected and not invalid.
            return correction != null && correction.IsSelected.Value && !correction.IsInvalid.Value;
        }

        /// <summary>
        /// Starts at the stack's parent, not the stack itself, and climbs one level per recursive
        /// call until it meets an IConstructionPackageDetailStack. Reaching the root or a missing
        /// parent returns null. isFloatStack selects the PDF floated tree and stays the same
        /// through the recursion.
        /// </summary>
        private IConstructionPackageDetailStack GetConstructionPackageDetailStack(StackIdElement stackId, bool isFloatStack)
        {
            var parentStack = isFloatStack ? Construction.PDFFloatedStackNodes.GetParentStack(stackId) : Construction.StackNodes.GetParentStack(stackId);

            if (parentStack == null || parentStack is RootStackEntity) {
                return null;
            }

            if (parentStack is IConstructionPackageDetailStack) {
                return parentStack as IConstructionPackageDetailStack;
            } else {
                return GetConstructionPackageDetailStack(parentStack.StackId, isFloatStack);
            }
        }

        /// <summary>
        /// Works group by group, where a group is the ISystemUnitPriceCalculateStack items sharing
        /// the parent code of their BasicUnitPriceCode.
        /// </summary>
        private void UpdateSundryExpenseNumber(bool isFloatStack)
        {
            var stackNodes = isFloatStack ? Construction.PDFFloatedStackNodes : Construction.StackNodes;

            // The groups are materialized with ToArray before the loop, so the set of groups is
            // fixed while numbers inside them change.
            foreach (var changeStackGroup in stackNodes.Select(x => x.Stack).OfType<ISystemUnitPriceCalculateStack>()
                .GroupBy(x => stackNodes.GetParentStackId(x.StackId).Value).ToArray()) {

                // 入力基礎単価の親の数値を取得する。
                var parentRegistrationBasicUnitPriceCode = stackNodes.GetParentStackId(changeStackGroup.First().StackId);

                if (parentRegistrationBasicUnitPriceCode == null) {
                    continue;
                }

                // 兄妹杭を取得
                var siblingStacks = stackNodes.GetSiblings(changeStackGroup.First().StackId);

                // Nothing happens unless the group has at least two items and at least two of them
                // share a sundry-expense number.
                if (changeStackGroup.Count() > 1) {
                    // 再割当て必要
                    if (changeStackGroup.GroupBy(x => x.SundryExpenseNumber.Value).Max(x => x.Count()) > 1) {
                        // The inner GroupBy buffers its groups when the loop starts, so
                        // renumbering inside it does not move items between groups. In each set
                        // of items sharing a number, the first keeps its number, and each later
                        // one gets a value from GetUsableSundryExpenseNumber.
                        foreach (var changeStacks in changeStackGroup.GroupBy(x => x.SundryExpenseNumber.Value).Where(x => x.Count() > 1)) {
                            for (int i = 0; i < changeStacks.Count(); i++) {
                                if (i != 0) {
                                    // The old number is read before it is overwritten, because
                                    // sibling flags are matched against it.
                                    var srcSundryExpenseNumber = changeStacks.ToArray()[i].SundryExpenseNumber.Value;

                                    // どの雑兵数値を割り当てるべきかを取得する。
                                    var newSundryExpenseNumber = GetUsableSundryExpenseNumber(parentRegistrationBasicUnitPriceCode, changeStacks.ToArray()[i].StackId, isFloatStack);

                                    // どの雑兵数値を割り当てるか
                                    changeStacks.ToArray()[i].SundryExpenseNumber.Value = newSundryExpenseNumber;

                                    // Siblings of type StackEntity that carry the flag for the old
                                    // number also get the flag for the new one; the old flag stays
                                    // set.
                                    foreach (var targetEntity in siblingStacks.OfType<StackEntity>()) {
                                        switch (srcSundryExpenseNumber) {
                                        case 1:
                                            if (targetEntity.IsSundryExpenseTarget1.Value) {
                                                UpdateSundryExpenseNumber(targetEntity, newSundryExpenseNumber);
                                            }
                                            break;
                                        case 2:
                                            if (targetEntity.IsSundryExpenseTarget2.Value) {
                                                UpdateSundryExpenseNumber(targetEntity, newSundryExpenseNumber);
                                            }
                                            break;
                                        case 3:
                                            if (targetEntity.IsSundryExpenseTarget3.Value) {
                                                UpdateSundryExpenseNumber(targetEntity, newSundryExpenseNumber);
                                            }
                                            break;
                                        case 4:
                                            if (targetEntity.IsSundryExpenseTarget4.Value) {
                                                UpdateSundryExpenseNumber(targetEntity, newSundryExpenseNumber);
                                            }
                                            break;
                                        case 5:
                                            if (targetEntity.IsSundryExpenseTarget5.Value) {
                                                UpdateSundryExpenseNumber(targetEntity, newSundryExpenseNumber);
                                            }
                                            break;
                                        case 6:
                                            if (targetEntity.IsSundryExpenseTarget6.Value) {
                                                UpdateSundryExpenseNumber(targetEntity, newSundryExpenseNumber);
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the flag for a number from 1 to 6 and leaves every other flag as it is; any other
        /// value, including 0, throws NotSupportedException.
        /// </summary>
        internal static void UpdateSundryExpenseNumber(StackEntity targetEntity, int newSundryExpenseNumber)
        {
            switch (newSundryExpenseNumber) {
            case 1:
                targetEntity.IsSundryExpenseTarget1.Value = true;
                break;
            case 2:
                targetEntity.IsSundryExpenseTarget2.Value = true;
                break;
            case 3:
                targetEntity.IsSundryExpenseTarget3.Value = true;
                break;
            case 4:
                targetEntity.IsSundryExpenseTarget4.Value = true;
                break;
            case 5:
                targetEntity.IsSundryExpenseTarget5.Value = true;
                break;
            case 6:
                targetEntity.IsSundryExpenseTarget6.Value = true;
                break;
            default:
                throw new NotSupportedException();
            }
        }
    }
}
