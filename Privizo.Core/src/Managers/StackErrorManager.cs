/*
 * Validates the nodes of a construction's stack tree and stores on each node a deduplicated list
 * of error and warning statuses. Each stack type gets its own field checks, and Evaluate merges
 * them with one summary status taken from the node's direct children, so problems surface level by
 * level as a lower-level error or warning. Callers either walk upward from a changed node,
 * re-evaluating parents while statuses exist or when forced, or walk downward, evaluating children
 * before their parents. Results are pushed to the shared error aggregation singleton when it
 * tracks the same construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common;
using Privizo.Common.Utility;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;

using Privizo.Core.Errors;
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;

namespace Privizo.Core.Managers
{
    /// <summary>
    /// Holds no status state of its own: every result lives in the Status lists of the stack
    /// entities it is given, so repeated evaluations of a node replace its statuses rather than
    /// accumulate them.
    /// </summary>
    public sealed class StackErrorManager : BaseManager
    {
        /// <summary>
        /// Error codes; statuses built from these have type Error. ERR_LOWER marks a node whose
        /// direct children carry at least one error.
        /// </summary>
        private const string ERR_LOWER = "C00001";
        /// <summary>
        /// These two are set from outside through the Get...Status methods and carried forward by
        /// the sundry expense and rate detail checks instead of being recomputed.
        /// </summary>
        private const string ERR_SUNDRYEXPENSE_MULTI_ROUNDING_ROWS = "C00013";
        private const string ERR_SUNDRYEXPENSE_CIRCULATE_CALCULATION = "C00014";
        private const string ERR_NAME_EMPTY = "C00019";
        private const string ERR_CLASSIFICATION_EMPTY = "C00020";
        private const string ERR_PRICETABLE_EMPTY = "C00021";
        private const string ERR_SURVEYQUANTITY_ZERO = "C00022";
        /// <summary>
        /// Given to every node of type Unknown, whatever its fields hold.
        /// </summary>
        private const string ERR_UNKNOWN = "C00030";

        /// <summary>
        /// Warning codes. WRN_LOWER marks a node whose children carry warnings but no errors. Each
        /// checked field has a pair: ZERO when the value normalises to "0", EMPTY when the element
        /// is null or its text is empty.
        /// </summary>
        private const string WRN_LOWER = "C01001";
        private const string WRN_QUANTITY_ZERO = "C01002";
        private const string WRN_QUANTITY_EMPTY = "C01003";
        private const string WRN_UNITPRICE_ZERO = "C01004";
        private const string WRN_UNITPRICE_EMPTY = "C01005";
        private const string WRN_PRICE_ZERO = "C01006";
        private const string WRN_PRICE_EMPTY = "C01007";
        private const string WRN_STANDARDUNITPRICE_ZERO = "C01008";
        private const string WRN_STANDARDUNITPRICE_EMPTY = "C01009";
        private const string WRN_ESTIMATEUNITPRICE_ZERO = "C01010";
        private const string WRN_ESTIMATEUNITPRICE_EMPTY = "C01011";
        private const string WRN_UNIT_EMPTY = "C01012";
        private const string WRN_SUNDRYEXPENSE_RATE_ZERO = "C01013";
        private const string WRN_SUNDRYEXPENSE_RATE_EMPTY = "C01014";

        /// <summary>
        /// Lookups in the public entry points and in the child summary go through
        /// StackManager.Construction, while the downward walk, the child counts and the aggregation
        /// check use Construction.
        /// </summary>
        private StackManager StackManager { get; set; }
        private ConstructionEntity Construction { get; set; }

        /// <summary>
        /// True only while a node taken from the PDF floated nodes is being evaluated on an upward
        /// walk, so its children are read from the same collection.
        /// </summary>
        private bool isEvaluatingFloatStack;

        public StackErrorManager(StackManager stackManager, ConstructionEntity construction)
        {
            // Both dependencies are required; ArgumentNullException is thrown without a parameter
            // name.
            StackManager = stackManager ?? throw new ArgumentNullException();
            Construction = construction ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// Starts an upward walk from the node with this id, taken from the PDF floated nodes when
        /// isFloatStack is set and from the regular stack nodes otherwise; parents are then looked
        /// up in the same collection.
        /// </summary>
        public void EvaluateUpper(StackIdElement stackId, bool isForceEvaluateUpper, bool isFloatStack)
        {
            if (stackId is null)
            {
                throw new ArgumentNullException();
            }

            var baseStack = isFloatStack ? StackManager.Construction.PDFFloatedStackNodes.GetStack(stackId) : StackManager.Construction.StackNodes.GetStack(stackId);
            EvaluateToUpper(baseStack, isForceEvaluateUpper, isFloatStack);
        }

        /// <summary>
        /// Upward walk over the regular stack nodes only. Unless forced, the walk stops at the
        /// first node that had no status before and has none after its evaluation.
        /// </summary>
        public void EvaluateUpper(BaseStackEntity baseStack, bool isForceEvaluateUpper = false)
        {
            if (baseStack is null)
            {
                throw new ArgumentNullException();
            }

            EvaluateToUpper(baseStack, isForceEvaluateUpper);
        }

        /// <summary>
        /// Re-evaluates every descendant of the node, children before parents, but not the node
        /// itself; callers that also need the node and its ancestors updated must follow with
        /// EvaluateUpper.
        /// </summary>
        public void EvaluateLower(StackIdElement stackId)
        {
            if (stackId is null)
            {
                throw new ArgumentNullException();
            }

            foreach (var childStack in StackManager.Construction.StackNodes.GetChildStacks(stackId))
            {
                EvaluateToLower(childStack);
            }
        }

        public void EvaluateLower(BaseStackEntity baseStack)
        {
            if (baseStack is null)
            {
                throw new ArgumentNullException();
            }

            EvaluateLower(baseStack.StackId);
        }

        /// <summary>
        /// Returns a new status on each call. Once placed in a sundry expense's Status list it
        /// survives later evaluations, because EvaluateSundryExpense copies it forward.
        /// </summary>
        public StatusEntity GetSundryExpenseMultiRoundingRowsStatus()
        {
            return CreateStatus(StatusType.EnumStatusType.Error, ERR_SUNDRYEXPENSE_MULTI_ROUNDING_ROWS);
        }

        /// <summary>
        /// Carried forward for both sundry expense and rate detail nodes, unlike the multi rounding
        /// rows status.
        /// </summary>
        public StatusEntity GetCirculateCalculationStatus()
        {
            return CreateStatus(StatusType.EnumStatusType.Error, ERR_SUNDRYEXPENSE_CIRCULATE_CALCULATION);
        }

        /// <summary>
        /// Clears the two externally set calculation errors from a sundry expense or rate detail
        /// and then re-evaluates it and all its ancestors. Removal must come first, since Evaluate
        /// would otherwise copy them back in. Other stack types are ignored.
        /// </summary>
        public void RemoveSystemUnitPriceCalculationErrors(BaseStackEntity baseStack)
        {
            if (baseStack.StackType.Value != StackType.SundryExpense && baseStack.StackType.Value != StackType.RateDetail)
            {
                return;
            }

            // Both accepted stack types must be SystemUnitPriceStackEntity instances; any other
            // class throws here.
            var stack = baseStack as SystemUnitPriceStackEntity ?? throw new InvalidCastException();

            // With no statuses there is nothing to remove, so the forced upward pass is skipped as
            // well.
            if (stack.Status is null || stack.Status.Count() == 0)
            {
                return;
            }

            // Only the first match is removed; Evaluate deduplicates by type and code, so at most
            // one copy is present after an evaluation.
            var status1 = stack.Status.FirstOrDefault(x => x.StatusCode.Value == ERR_SUNDRYEXPENSE_MULTI_ROUNDING_ROWS);
            if (status1 != null)
            {
                stack.Status.Remove(status1);
            }

            var status2 = stack.Status.FirstOrDefault(x => x.StatusCode.Value == ERR_SUNDRYEXPENSE_CIRCULATE_CALCULATION);
            if (status2 != null)
            {
                stack.Status.Remove(status2);
            }

            // Forced, so the walk reaches the top even through ancestors that had and still have
            // no statuses.
            EvaluateToUpper(stack, true);
        }

        /// <summary>
        /// Recursive upward walk. The node is re-evaluated, and its parent follows when the node
        /// had or now has any status, or when forced. Example: a leaf whose single warning is
        /// cleared goes from 1 status to 0, Evaluate returns true and the parent is re-evaluated so
        /// its WRN_LOWER can disappear; a leaf with 0 before and 0 after stops the walk.
        /// </summary>
        private void EvaluateToUpper(BaseStackEntity baseStack, bool isForceEvaluateUpper, bool isFloatStack = false)
        {
            // Root and Folder nodes end the walk and are never evaluated on the way up; a null
            // parent ends it at the top of the tree.
            if (baseStack is null || baseStack.StackType.Value == StackType.Root || baseStack.StackType.Value == StackType.Folder)
            {
                return;
            }

            // Evaluation comes before the parent lookup so the parent's summary reads this node's
            // fresh statuses.
            bool isChanged;
            isEvaluatingFloatStack = isFloatStack;
            try
            {
                isChanged = Evaluate(baseStack);
            }
            finally
            {
                isEvaluatingFloatStack = false;
            }
            if (isChanged || isForceEvaluateUpper)
            {
                var parentStack = isFloatStack ? StackManager.Construction.PDFFloatedStackNodes.GetParentStack(baseStack.StackId) : StackManager.Construction.StackNodes.GetParentStack(baseStack.StackId);
                EvaluateToUpper(parentStack, isForceEvaluateUpper, isFloatStack);
            }
        }

        /// <summary>
        /// Replaces the node's statuses with its own field checks plus one summary of its direct
        /// children, and returns true when the node had statuses before or has any now, which is
        /// what drives the upward walk.
        /// </summary>
        private bool Evaluate(BaseStackEntity baseStack)
        {
            // Counted before anything runs, since Status is cleared below and EvaluateTargetStack
            // may read it.
            var originalStatusesCount = baseStack.Status is null ? 0 : baseStack.Status.Count();

            // Must run before the children are read: the construction package detail check strips
            // statuses from its first child, and the summary below has to see the stripped list.
            var targetStackStatuses = EvaluateTargetStack(baseStack);

            var lowerStatuses = new List<StatusEntity>();
            GetOneLowerStatuses(baseStack, lowerStatuses);

            var resultStatuses = CreateStatusSummary(targetStackStatuses, lowerStatuses);

            // The existing list is cleared and refilled in place, so anything holding a reference
            // to it sees the new contents.
            baseStack.Status.Clear();
            baseStack.Status.AddRange(resultStatuses);

            // Reference comparison: only the manager whose construction is the one the shared
            // overview currently tracks pushes updates into it.
            if (ErrorAggregationSingleton.Instance.ConstructionEntity == Construction)
            {
                ErrorAggregationSingleton.Instance.UpdateStatus(baseStack);
            }

            var resultStatusesCount = baseStack.Status.Count();

            // Not a comparison of old and new lists: a node that keeps the same single warning
            // still returns true.
            return originalStatusesCount > 0 || resultStatusesCount > 0;
        }

        /// <summary>
        /// Builds at most one lower summary, with error taking precedence over warning, then adds
        /// the node's own statuses and collapses duplicates by type and code. Example: a branch
        /// whose survey unit price and unit price are both "0" yields WRN_UNITPRICE_ZERO twice,
        /// which comes out as one status.
        /// </summary>
        private IEnumerable<StatusEntity> CreateStatusSummary(IEnumerable<StatusEntity> targetStackStatuses, IEnumerable<StatusEntity> lowerStatuses)
        {
            var statuses = new List<StatusEntity>();

            if (lowerStatuses.Any(x => x.StatusType.Value == StatusType.EnumStatusType.Error))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Error, ERR_LOWER));
            }
            else if (lowerStatuses.Any(x => x.StatusType.Value == StatusType.EnumStatusType.Warning))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_LOWER));
            }

            statuses.AddRange(targetStackStatuses);

            var tuples = new List<Tuple<StatusType.EnumStatusType, string>>();
            // A foreach over a parallel query runs its body on the calling thread; arrival order
            // isn't guaranteed, and the grouping below makes order irrelevant.
            foreach (var x in statuses.AsParallel())
            {
                tuples.Add(Tuple.Create(x.StatusType.Value, x.StatusCode.Value));
            }

            // Each group becomes a freshly created status holding only type and code, so statuses
            // carried forward from earlier evaluations are rebuilt too. The Select is deferred and
            // runs when Evaluate's AddRange enumerates it, reading only the tuples list.
            return tuples
                .GroupBy(x => new { Item1 = x.Item1, Item2 = x.Item2 })
                .Select(x => CreateStatus(x.Key.Item1, x.Key.Item2));
        }

        /// <summary>
        /// Collects the statuses of direct children only; deeper problems still arrive because each
        /// child already holds its own ERR_LOWER or WRN_LOWER summary.
        /// </summary>
        private void GetOneLowerStatuses(BaseStackEntity baseStack, List<StatusEntity> statuses)
        {
            var childStacks = isEvaluatingFloatStack ? StackManager.Construction.PDFFloatedStackNodes.GetChildStacks(baseStack.StackId) : StackManager.Construction.StackNodes.GetChildStacks(baseStack.StackId);
            foreach (var childStack in childStacks.AsParallel())
            {
                if (childStack.Status != null)
                {
                    statuses.AddRange(childStack.Status);
                }
            }
        }

        /// <summary>
        /// Post-order walk: children first, so each parent's summary reads its children's new
        /// statuses. Evaluate's return value is ignored, so every node below is re-evaluated.
        /// </summary>
        private void EvaluateToLower(BaseStackEntity baseStack)
        {
            foreach (var childStack in Construction.StackNodes.GetChildStacks(baseStack.StackId))
            {
                EvaluateToLower(childStack);
            }

            Evaluate(baseStack);
        }

        /// <summary>
        /// Dispatches on stack type. Types not listed, such as Root and Folder, get no statuses of
        /// their own but still receive a lower summary when evaluated.
        /// </summary>
        private IEnumerable<StatusEntity> EvaluateTargetStack(BaseStackEntity baseStack)
        {
            switch (baseStack.StackType.Value)
            {
                case StackType.Classification:
                    return EvaluateClassification(baseStack);
                case StackType.Break:
                case StackType.ItemBreak:
                case StackType.PriceTable:
                case StackType.SystemUnitPriceResource:
                case StackType.FolderSystemUnitPriceResource:
                case StackType.SystemUnitPrice:
                    // These types share the branch checks; each must implement IBranchStack or the
                    // cast throws.
                    return EvaluatePriceTable(baseStack);
                case StackType.ConstructionPackage:
                case StackType.FolderConstructionPackage:
                case StackType.FolderConstructionPackageReturned:
                    return EvaluateConstructionPackage(baseStack);
                case StackType.ConstructionPackageDetail:
                case StackType.ConstructionPackageDetailReturned:
                    return EvaluateConstructionPackageDetail(baseStack);
                case StackType.NormalUnitPrice:
                case StackType.AnalysisUnitPrice:
                case StackType.ExternalRate:
                case StackType.ExternalSystemUnitPrice:
                    return EvaluateBasicUnitPrice(baseStack);
                case StackType.SundryExpense:
                    return EvaluateSundryExpense(baseStack);
                case StackType.RateDetail:
                    return EvaluateRateDetail(baseStack);
                case StackType.Memo:
                    return EvaluateMemo(baseStack);
                case StackType.Unknown:
                    return EvaluateUnknown(baseStack);
                default:
                    var statuses = new List<StatusEntity>();
                    return statuses.ToArray();
            }
        }

        /// <summary>
        /// Checks shared by classification and price table branches. Name, children and survey
        /// quantity problems are errors; the rest are warnings. A ZERO check needs a non-null
        /// element and an EMPTY check fires on a null element or empty text, so a null element
        /// gives only EMPTY.
        /// </summary>
        private void EvaluateCommonBranch(IBranchStack target, List<StatusEntity> statuses)
        {
            if (string.IsNullOrEmpty(target.Name.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Error, ERR_NAME_EMPTY));
            }

            // Any branch with no children at all, not only a classification, reports
            // ERR_CLASSIFICATION_EMPTY here.
            if ((isEvaluatingFloatStack ? Construction.PDFFloatedStackNodes : Construction.StackNodes).GetChildStacks(target.StackId).Count() == 0)
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Error, ERR_CLASSIFICATION_EMPTY));
            }

            // Stricter than the other fields: a missing element, text that decimal.TryParse
            // rejects, or a value that normalises to "0" is an error. For example "abc" and "0.00"
            // both report it, while text "5" passes.
            if (target.SurveyQuantity is null || !IsNumeric(target.SurveyQuantity.Value) || TrimZero(target.SurveyQuantity.Value) == "0")
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Error, ERR_SURVEYQUANTITY_ZERO));
            }

            // Survey unit price and unit price share the codes WRN_UNITPRICE_ZERO and
            // WRN_UNITPRICE_EMPTY, so the status alone doesn't tell which of the two triggered it.
            if (target.SurveyUnitPrice != null &&
                TrimZero(target.SurveyUnitPrice.Value) == "0")
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_UNITPRICE_ZERO));
            }

            if (target.SurveyUnitPrice is null ||
                string.IsNullOrEmpty(target.SurveyUnitPrice.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_UNITPRICE_EMPTY));
            }

            if (target.SourceQuantity != null &&
                TrimZero(target.SourceQuantity.Value) == "0")
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_QUANTITY_ZERO));
            }

            if (target.SourceQuantity is null ||
                string.IsNullOrEmpty(target.SourceQuantity.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_QUANTITY_EMPTY));
            }

            if (target.UnitPrice != null &&
                TrimZero(target.UnitPrice.Value) == "0")
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_UNITPRICE_ZERO));
            }

            if (target.UnitPrice is null ||
                string.IsNullOrEmpty(target.UnitPrice.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_UNITPRICE_EMPTY));
            }

            if (target.Price != null &&
                TrimZero(target.Price.Value) == "0")
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_PRICE_ZERO));
            }

            if (target.Price is null ||
                string.IsNullOrEmpty(target.Price.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_PRICE_EMPTY));
            }

            if (target.Unit is null || string.IsNullOrEmpty(target.Unit.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_UNIT_EMPTY));
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException for a Classification node that doesn't implement
        /// IClassificationStack; the checks themselves are those of EvaluateCommonBranch.
        /// </summary>
        private IEnumerable<StatusEntity> EvaluateClassification(BaseStackEntity baseStack)
        {
            var statuses = new List<StatusEntity>();
            var target = baseStack as IClassificationStack ?? throw new InvalidCastException();

            EvaluateCommonBranch(target, statuses);

            return statuses.ToArray();
        }

        private IEnumerable<StatusEntity> EvaluatePriceTable(BaseStackEntity baseStack)
        {
            var statuses = new List<StatusEntity>();
            var target = baseStack as IBranchStack ?? throw new InvalidCastException();

            EvaluateCommonBranch(target, statuses);

            return statuses.ToArray();
        }

        /// <summary>
        /// Package checks differ from EvaluateCommonBranch: a childless package reports
        /// ERR_PRICETABLE_EMPTY, there is no survey quantity error, and only the survey unit price
        /// feeds the unit price warnings.
        /// </summary>
        private IEnumerable<StatusEntity> EvaluateConstructionPackage(BaseStackEntity baseStack)
        {
            var statuses = new List<StatusEntity>();
            var target = baseStack as IBranchStack ?? throw new InvalidCastException();

            if (string.IsNullOrEmpty(target.Name.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Error, ERR_NAME_EMPTY));
            }

            if ((isEvaluatingFloatStack ? Construction.PDFFloatedStackNodes : Construction.StackNodes).GetChildStacks(target.StackId).Count() == 0)
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Error, ERR_PRICETABLE_EMPTY));
            }

            if (target.SourceQuantity != null &&
                TrimZero(target.SourceQuantity.Value) == "0")
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_QUANTITY_ZERO));
            }

            if (target.SourceQuantity is null ||
                string.IsNullOrEmpty(target.SourceQuantity.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_QUANTITY_EMPTY));
            }

            if (target.SurveyUnitPrice != null &&
                TrimZero(target.SurveyUnitPrice.Value) == "0")
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_UNITPRICE_ZERO));
            }

            if (target.SurveyUnitPrice is null ||
                string.IsNullOrEmpty(target.SurveyUnitPrice.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_UNITPRICE_EMPTY));
            }

            if (target.Price != null &&
                TrimZero(target.Price.Value) == "0")
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_PRICE_ZERO));
            }

            if (target.Price is null ||
                string.IsNullOrEmpty(target.Price.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_PRICE_EMPTY));
            }

            if (target.Unit is null ||
                string.IsNullOrEmpty(target.Unit.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_UNIT_EMPTY));
            }

            return statuses.ToArray();
        }

        /// <summary>
        /// Only the estimate-area variant of a package detail is checked; other details return no
        /// statuses. The name check is made on the detail's first child, the area unit price checks
        /// on the detail itself, and as a side effect the child's own statuses are trimmed.
        /// </summary>
        private IEnumerable<StatusEntity> EvaluateConstructionPackageDetail(BaseStackEntity baseStack)
        {
            var statuses = new List<StatusEntity>();

            // Ensures that only package detail nodes are handled here; anything else throws.
            if (!(baseStack is IConstructionPackageDetailStack))
            {
                throw new InvalidCastException();
            }

            if (!(baseStack is IConstructionPackageDetailEstimateAreaUnitPriceStack parentStack))
            {
                return statuses.ToArray();
            }

            // Only the first child is considered; further children are neither checked nor
            // trimmed.
            var childStack = (isEvaluatingFloatStack ? Construction.PDFFloatedStackNodes : Construction.StackNodes).GetChildStacks(parentStack.StackId).FirstOrDefault();

            if (childStack == null || !(childStack is IStack target))
            {
                return statuses.ToArray();
            }

            // An empty name on the child is reported on the detail, not on the child.
            if (string.IsNullOrEmpty(target.Name.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Error, ERR_NAME_EMPTY));
            }


            if (parentStack.StandardAreaUnitPrice != null &&
                TrimZero(parentStack.StandardAreaUnitPrice.Value) == "0")
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_STANDARDUNITPRICE_ZERO));
            }

            if (parentStack.StandardAreaUnitPrice is null ||
                string.IsNullOrEmpty(parentStack.StandardAreaUnitPrice.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_STANDARDUNITPRICE_EMPTY));
            }

            if (parentStack.EstimateAreaUnitPrice != null &&
                TrimZero(parentStack.EstimateAreaUnitPrice.Value) == "0")
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_ESTIMATEUNITPRICE_ZERO));
            }

            if (parentStack.EstimateAreaUnitPrice is null ||
                string.IsNullOrEmpty(parentStack.EstimateAreaUnitPrice.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_ESTIMATEUNITPRICE_EMPTY));
            }

            // Rewrites the child's Status in place. Because Evaluate reads children only after
            // this check, the detail's lower summary ignores whatever is removed here.
            switch (target.StackType.Value)
            {
                case StackType.NormalUnitPrice:
                case StackType.AnalysisUnitPrice:
                case StackType.ExternalRate:
                case StackType.ExternalSystemUnitPrice:
                    // Unit price children lose all their statuses, including ERR_NAME_EMPTY, which
                    // is reported on the detail above instead.
                    if (target.Status != null)
                    {
                        target.Status.Clear();
                    }
                    break;
                case StackType.SystemUnitPriceResource:
                case StackType.FolderSystemUnitPriceResource:
                case StackType.SystemUnitPrice:
                case StackType.PriceTable:
                case StackType.Break:
                case StackType.ItemBreak:
                case StackType.ConstructionPackage:
                case StackType.FolderConstructionPackage:
                case StackType.FolderConstructionPackageReturned:
                    // Branch-type children keep their name, children, survey and unit price
                    // statuses and lose only the quantity and price warnings.
                    var branch = target as IBranchStack ?? throw new InvalidCastException();
                    ExcludePriceTableErrorsAsEstimateAreaChild(branch);
                    break;
            }

            return statuses.ToArray();
        }

        /// <summary>
        /// Removes one status of each of four codes; each code appears at most once because
        /// Evaluate deduplicates. They come back when the child itself is evaluated again.
        /// </summary>
        private void ExcludePriceTableErrorsAsEstimateAreaChild(IBranchStack branch)
        {
            if (branch.Status is null)
            {
                return;
            }

            var statusSourceQuantityZero = branch.Status.FirstOrDefault(x => x.StatusCode.Value == WRN_QUANTITY_ZERO);
            if (statusSourceQuantityZero != null)
            {
                branch.Status.Remove(statusSourceQuantityZero);
            }

            var statusSourceQuantityEmpty = branch.Status.FirstOrDefault(x => x.StatusCode.Value == WRN_QUANTITY_EMPTY);
            if (statusSourceQuantityEmpty != null)
            {
                branch.Status.Remove(statusSourceQuantityEmpty);
            }

            var statusPriceZero = branch.Status.FirstOrDefault(x => x.StatusCode.Value == WRN_PRICE_ZERO);
            if (statusPriceZero != null)
            {
                branch.Status.Remove(statusPriceZero);
            }

            var statusPriceEmpty = branch.Status.FirstOrDefault(x => x.StatusCode.Value == WRN_PRICE_EMPTY);
            if (statusPriceEmpty != null)
            {
                branch.Status.Remove(statusPriceEmpty);
            }
        }

        /// <summary>
        /// Leaf unit price nodes: only an empty name is an error; quantity, unit price, price and
        /// unit give warnings. No child or survey checks are made.
        /// </summary>
        private IEnumerable<StatusEntity> EvaluateBasicUnitPrice(BaseStackEntity baseStack)
        {
            var statuses = new List<StatusEntity>();
            var target = baseStack as IStack ?? throw new InvalidCastException();

            if (string.IsNullOrEmpty(target.Name.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Error, ERR_NAME_EMPTY));
            }

            if (target.SourceQuantity != null &&
                TrimZero(target.SourceQuantity.Value) == "0")
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_QUANTITY_ZERO));
            }

            if (target.SourceQuantity is null ||
                string.IsNullOrEmpty(target.SourceQuantity.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_QUANTITY_EMPTY));
            }

            if (target.UnitPrice != null &&
                TrimZero(target.UnitPrice.Value) == "0")
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_UNITPRICE_ZERO));
            }

            if (target.UnitPrice is null ||
                string.IsNullOrEmpty(target.UnitPrice.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_UNITPRICE_EMPTY));
            }

            if (target.Price != null &&
                TrimZero(target.Price.Value) == "0")
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_PRICE_ZERO));
            }

            if (target.Price is null ||
                string.IsNullOrEmpty(target.Price.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_PRICE_EMPTY));
            }

            if (target.Unit is null ||
                string.IsNullOrEmpty(target.Unit.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_UNIT_EMPTY));
            }

            return statuses.ToArray();
        }

        /// <summary>
        /// Besides the field checks, the two calculation errors already on the node are copied into
        /// the new result, since Evaluate clears Status and nothing here recomputes them. They are
        /// removed only through RemoveSystemUnitPriceCalculationErrors.
        /// </summary>
        private IEnumerable<StatusEntity> EvaluateSundryExpense(BaseStackEntity baseStack)
        {
            var statuses = new List<StatusEntity>();
            var target = baseStack as SundryExpenseStackEntity ?? throw new InvalidCastException();

            if (string.IsNullOrEmpty(target.Name.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Error, ERR_NAME_EMPTY));
            }

            if (target.Status != null)
            {
                var statusMultiRoundingRows = target.Status.FirstOrDefault(x => x.StatusCode.Value == ERR_SUNDRYEXPENSE_MULTI_ROUNDING_ROWS);
                if (statusMultiRoundingRows != null)
                {
                    statuses.Add(new StatusEntity(statusMultiRoundingRows));
                }

                var statusCirculteCalculation = target.Status.FirstOrDefault(x => x.StatusCode.Value == ERR_SUNDRYEXPENSE_CIRCULATE_CALCULATION);
                if (statusCirculteCalculation != null)
                {
                    statuses.Add(new StatusEntity(statusCirculteCalculation));
                }
            }

            if (target.SourceQuantity != null &&
                TrimZero(target.SourceQuantity.Value) == "0")
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_QUANTITY_ZERO));
            }

            if (target.SourceQuantity is null ||
                string.IsNullOrEmpty(target.SourceQuantity.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_QUANTITY_EMPTY));
            }

            if (target.Unit is null ||
                string.IsNullOrEmpty(target.Unit.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_UNIT_EMPTY));
            }

            // Rate checks apply only to material and equipment rate processing; other process
            // types may leave Rate empty without a warning.
            if (target.SundryExpenseProcessType.Value == SundryExpenseProcessType.MaterialRate ||
                target.SundryExpenseProcessType.Value == SundryExpenseProcessType.EquipmentRate
                )
            {
                if (target.Rate != null &&
                    TrimZero(target.Rate.Value) == "0")
                {
                    statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_SUNDRYEXPENSE_RATE_ZERO));
                }

                if (target.Rate is null ||
                    string.IsNullOrEmpty(target.Rate.Value))
                {
                    statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_SUNDRYEXPENSE_RATE_EMPTY));
                }
            }

            return statuses.ToArray();
        }

        /// <summary>
        /// Like the sundry expense check, but only the circular calculation error is carried
        /// forward, so a multi rounding rows status on a rate detail is dropped at its next
        /// evaluation.
        /// </summary>
        private IEnumerable<StatusEntity> EvaluateRateDetail(BaseStackEntity baseStack)
        {
            var statuses = new List<StatusEntity>();
            var target = baseStack as RateDetailStackEntity ?? throw new InvalidCastException();

            if (string.IsNullOrEmpty(target.Name.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Error, ERR_NAME_EMPTY));
            }

            if (target.Status != null)
            {
                var statusCirculteCalculation = target.Status.FirstOrDefault(x => x.StatusCode.Value == ERR_SUNDRYEXPENSE_CIRCULATE_CALCULATION);
                if (statusCirculteCalculation != null)
                {
                    statuses.Add(new StatusEntity(statusCirculteCalculation));
                }
            }

            if (target.SourceQuantity != null &&
                TrimZero(target.SourceQuantity.Value) == "0")
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_QUANTITY_ZERO));
            }

            if (target.SourceQuantity is null ||
                string.IsNullOrEmpty(target.SourceQuantity.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_QUANTITY_EMPTY));
            }

            if (target.Unit is null ||
                string.IsNullOrEmpty(target.Unit.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Warning, WRN_UNIT_EMPTY));
            }

            return statuses.ToArray();
        }

        /// <summary>
        /// Memos are checked only for a name.
        /// </summary>
        private IEnumerable<StatusEntity> EvaluateMemo(BaseStackEntity baseStack)
        {
            var statuses = new List<StatusEntity>();
            var target = baseStack as MemoStackEntity ?? throw new InvalidCastException();

            if (string.IsNullOrEmpty(target.Name.Value))
            {
                statuses.Add(CreateStatus(StatusType.EnumStatusType.Error, ERR_NAME_EMPTY));
            }

            return statuses.ToArray();
        }

        /// <summary>
        /// Always exactly one error, so an Unknown node always gives its parent ERR_LOWER.
        /// </summary>
        private IEnumerable<StatusEntity> EvaluateUnknown(BaseStackEntity baseStack)
        {
            var statuses = new List<StatusEntity>()
            {
                CreateStatus(StatusType.EnumStatusType.Error, ERR_UNKNOWN)
            };

            return statuses.ToArray();
        }



        /// <summary>
        /// Uses decimal.TryParse with the current culture and default number styles; only the
        /// survey quantity error depends on it.
        /// </summary>
        private static bool IsNumeric(string value)
        {
            if (!decimal.TryParse(value, out _))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Normalises a number for the zero checks. When Utility.TryParseRoundDecimal succeeds, the
        /// value is formatted with up to 14 decimals and no trailing zeros, so "0.000" becomes "0";
        /// when it fails, the input comes back unchanged and is compared as text.
        /// </summary>
        private static string TrimZero(string value)
        {
            if (!Utility.TryParseRoundDecimal(value, out var decimalValue))
            {
                return value;
            }

            return decimalValue.ToString("0." + new string('#', 14));
        }

        /// <summary>
        /// Every status built in this class carries only a type and a code.
        /// </summary>
        private static StatusEntity CreateStatus(StatusType.EnumStatusType statusType, string statusValue)
        {
            return new StatusEntity(new StatusTypeElement(statusType), new StatusCodeElement(statusValue));
        }
    }
}
