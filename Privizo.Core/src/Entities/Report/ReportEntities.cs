/*
 * The rows of the estimate report: the overview of the construction, the expense areas, the rows
 * of the hierarchy (階層型) form, and the headings of the classification (分類別) form with their
 * grid rows. Each is built from the estimate as it stands; the report engine binds their
 * properties by name.
 */
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.PDFSource;
using Privizo.Core.Entities.Report.Setting;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.Core.Entities.Report
{
    /// <summary>
    /// Flattens a ConstructionEntity into plain strings, bools and decimals, reading each element's
    /// Value once in the constructor. Later edits to the construction don't reach an instance that
    /// is already built.
    /// </summary>
    public class ReportOverViewEntity
    {
        public string YearJapaneseCalendar { get; }
        public string FilingDate { get; }
        public string ConstructionPeriod { get; }
        public string CompanyName { get; }
        public string SectionName { get; }
        public string ContactName { get; }
        public string Staffs { get; }
        public string ConstructionName { get; }
        public string ConstructionPlace { get; }
        public string ConstructionDescription { get; }
        public string ConstructionReason { get; }
        public decimal? TotalDesignMoney { get; }
        public decimal? TotalConstructionPrice { get; }
        public bool IsPerformancePeriod { get; }
        public bool IsDeadline { get; }
        public string PerformancePeriodOrDeadlineContents { get; }
        public bool IsFixedContract { get; }
        public bool IsApproximateContract { get; }
        public string OtherSpecialProvisions { get; }
        public bool IsSiteExplanation { get; }
        public string SiteExplanationContract { get; }
        public bool IsPrepaid { get; }
        public bool IsPartialPayment { get; }
        public string PartialPaymentDetails { get; }
        public string PartialPaymentCriteria { get; }
        public string BusinessContent { get; }

        public ReportOverViewEntity(ConstructionEntity construction)
        {
            YearJapaneseCalendar = construction.PublicationYear.Value;
            FilingDate = construction.FilingDate.Value;
            // An unset start (DateTime.MinValue) leaves the period empty. Otherwise both ends
            // print as year/month/day joined by " - ", and the slash in the custom format is the
            // current culture's date separator.
            ConstructionPeriod = construction.ConstructionPeriodStart.Value == DateTime.MinValue
                ? string.Empty
                : $"{construction.ConstructionPeriodStart.Value:yyyy/MM/dd} - {construction.ConstructionPeriodEnd.Value:yyyy/MM/dd}";
            CompanyName = string.Empty;
            SectionName = construction.SectionName.Value;
            ContactName = construction.ContactName.Value;
            Staffs = construction.Staffs.Value;
            // Only this element is read through ?., so a null ConstructionName element gives a
            // null name rather than an exception.
            ConstructionName = construction.ConstructionName?.Value;
            ConstructionPlace = construction.ConstructionPlace.Value;
            ConstructionDescription = construction.ConstructionDescription.Value;
            ConstructionReason = construction.ConstructionReason.Value;
            // The report's total construction price is the construction's planned construction
            // price.
            TotalConstructionPrice = construction.PlannedConstructionPrice.Value;
            IsPerformancePeriod = construction.IsPerformancePeriod.Value;
            // Always the negation of IsPerformancePeriod, so exactly one of the two boxes is true.
            // IsFixedContract and IsApproximateContract below follow the same rule.
            IsDeadline = !construction.IsPerformancePeriod.Value;
            PerformancePeriodOrDeadlineContents = construction.PerformancePeriodOrDeadlineContents.Value;
            IsFixedContract = construction.IsFixedContract.Value;
            IsApproximateContract = !construction.IsFixedContract.Value;
            OtherSpecialProvisions = construction.OtherSpecialProvisions.Value;
            IsSiteExplanation = construction.IsSiteExplanation.Value;
            SiteExplanationContract = construction.SiteExplanationContract.Value;
            IsPrepaid = construction.IsPrepaid.Value;
            IsPartialPayment = construction.IsPartialPayment.Value;
            PartialPaymentDetails = construction.PartialPaymentDetails.Value;
            PartialPaymentCriteria = construction.PartialPaymentCriteria.Value;
            BusinessContent = construction.BusinessContent.Value;
        }
    }

    /// <summary>An expense area and its overhead lines.</summary>
    public class ReportExpenseInformationEntity
    {
        public int ExpenseTargetAreaId { get; }
        public string ExpenseTargetAreaName { get; }
        public bool IsMainArea { get; }
        public IEnumerable<ExpenseItemEntity> ExpenseItems { get; }

        public ReportExpenseInformationEntity(ExpenseTargetAreaEntity area, bool isMainArea)
        {
            ExpenseTargetAreaId = area.ExpenseTargetAreaId;
            ExpenseTargetAreaName = area.ExpenseTargetAreaName;
            IsMainArea = isMainArea;
            // The main area lists its combined items and any other area its single items. A null
            // list becomes an empty array, and ToArray makes a new array, so adding or removing
            // items on the area later doesn't change this entity.
            ExpenseItems = (isMainArea ? area.CombinedItems : area.SingleItems)?.ToArray() ?? new ExpenseItemEntity[0];
        }
    }

    /// <summary>A row of the hierarchy form: an estimate row at its level, or an overhead line.</summary>
    public class ReportHierarchicalTypeEntity
    {
        public string StackId { get; }
        public int Level { get; }
        public int StackType { get; }
        public string DisplayCode { get; }
        public string Name { get; }
        public string StandardName { get; }
        public decimal? Quantity { get; }
        public string Unit { get; }
        public decimal? UnitPrice { get; }
        public decimal Price { get; }
        public string Summary { get; }
        /// <summary>
        /// True only for rows from the overhead-line constructor, which is how the two kinds of row
        /// are told apart.
        /// </summary>
        public bool IsExpenseItem { get; }
        /// <summary>
        /// Only the overhead-line constructor sets this; stack rows leave it false.
        /// </summary>
        public bool IsMainArea { get; }

        /// <summary>
        /// Builds a row from an estimate stack. The level is taken as given, so the caller decides
        /// the depth.
        /// </summary>
        public ReportHierarchicalTypeEntity(int level, IStack stack, ConstructionEntity construction)
        {
            StackId = stack.StackId.ToString();
            Level = level;
            StackType = (int)stack.StackType.Value;
            // The notation code wins whenever it is non-empty, and the display code is only the
            // fallback; GetDisplayCode uses the same choice before adding its mark.
            DisplayCode = !string.IsNullOrEmpty(stack.NotationCode.Value) ? stack.NotationCode.Value : stack.DisplayCode.Value;
            Name = stack.Name.Value;
            StandardName = stack.StandardName.Value;
            // A branch stack (IBranchStack) reports its survey quantity, survey unit price and
            // total price instead of its own Quantity, UnitPrice and Price.
            Quantity = stack is IBranchStack branch ? branch.SurveyQuantity.ToDecimal() : stack.Quantity.ToDecimal();
            Unit = stack.Unit.Value;
            UnitPrice = stack is IBranchStack branchStack ? branchStack.SurveyUnitPrice.ToDecimal() : stack.UnitPrice.ToDecimal();
            Price = stack is IBranchStack totalStack ? totalStack.TotalPrice.ToDecimal() : stack.Price.ToDecimal();
            Summary = stack.Summary.Value;
        }

        /// <summary>
        /// Builds an overhead line row in which only the name, price and calculation remarks come
        /// from the item. DisplayCode, StandardName and Unit stay null, Quantity and UnitPrice stay
        /// null, StackType is 0, and StackId is empty when no stack is given.
        /// </summary>
        public ReportHierarchicalTypeEntity(bool isMainArea, int level, ExpenseItemEntity item, StackEntity expenseStack)
        {
            StackId = expenseStack?.StackId.ToString() ?? string.Empty;
            Level = level;
            Name = item.ExpenseKindItemName;
            Price = item.Price;
            Summary = item.CalculationRemarks;
            IsExpenseItem = true;
            IsMainArea = isMainArea;
        }
    }

    /// <summary>A row under a heading of the classification form.</summary>
    public class ReportClassificationTypeGridRowEntity
    {
        public string ClassificationTypeGridStackId { get; }
        public string ClassificationTypeGridDisplayCode { get; }
        public string ClassificationTypeGridName { get; }
        public string ClassificationTypeGridStandardName { get; }
        public decimal ClassificationTypeGridQuantity { get; }
        public string ClassificationTypeGridUnit { get; }
        public decimal ClassificationTypeGridUnitPrice { get; }
        public decimal ClassificationTypeGridPrice { get; }
        public string ClassificationTypeGridSummary { get; }
        public string ClassificationTypeGridExpenseKindAggregate1 { get; }
        public string ClassificationTypeGridExpenseKindAggregate2 { get; }
        public string ClassificationTypeGridExpenseKindAggregate3 { get; }
        public bool IsUnitPriceCorrection { get; }
        public decimal UnitPriceCorrectionValue { get; }
        public bool IsClassificationTypeGridSundryExpenseTarget1 { get; }
        public bool IsClassificationTypeGridSundryExpenseTarget2 { get; }
        public bool IsClassificationTypeGridSundryExpenseTarget3 { get; }
        public bool IsClassificationTypeGridSundryExpenseTarget4 { get; }
        public bool IsClassificationTypeGridSundryExpenseTarget5 { get; }
        public bool IsClassificationTypeGridSundryExpenseTarget6 { get; }

        /// <summary>The texts are made the way ReportDataManager compares them.</summary>
        public ReportClassificationTypeGridRowEntity(StackEntity stack, ConstructionEntity construction, ReportSettingConstructionEntity setting)
        {
            ClassificationTypeGridStackId = stack.StackId.ToString();
            // With isGridRow true, Item and Inbetween stacks also get the "*" mark when
            // IsOutputUniqueMark is on, which headings of those kinds don't.
            ClassificationTypeGridDisplayCode = ReportClassificationTypeEntity.GetDisplayCode(stack, setting, true);
            ClassificationTypeGridName = stack.Name.Value;
            ClassificationTypeGridStandardName = stack.StandardName.Value;
            if (stack is IPriceTableStack priceTable)
            {
                // PDF conditions win when IsOutputPDFSourcePriceTableCondition is on and the PDF
                // source has any condition. The non-empty ConditionValues are joined with commas,
                // so the values "A", "" and "B" give "A,B". If every value is null or empty the
                // result is an empty string, which still wins, since only null falls through to
                // the next choice.
                var pdfConditions = setting.IsOutputPDFSourcePriceTableCondition && priceTable.PDFSource is PriceTablePDFSourceEntity pdf && pdf.PDFConditions.Any()
                    ? string.Join(",", pdf.PDFConditions.Where(x => x != null && !string.IsNullOrEmpty(x.ConditionValue)).Select(x => x.ConditionValue))
                    : null;
                // Without PDF conditions, IsOutputPriceTableCondition together with a condition
                // set joins the titles of the selected conditions in their list order. Otherwise
                // the price table's own standard name is used.
                ClassificationTypeGridStandardName = pdfConditions
                    ?? (setting.IsOutputPriceTableCondition && priceTable.Condition != null
                        ? string.Join(",", priceTable.Condition.Conditions.Where(x => x.IsSelected.Value).Select(x => x.ConditionTitle.Value))
                        : priceTable.StandardName.Value);
            }
            // Unlike headings and branch rows of the hierarchy form, grid rows use the stack's own
            // quantity, unit price and price.
            ClassificationTypeGridQuantity = stack.Quantity.ToDecimal();
            ClassificationTypeGridUnit = stack.Unit.Value;
            ClassificationTypeGridUnitPrice = stack.UnitPrice.ToDecimal();
            ClassificationTypeGridPrice = stack.Price.ToDecimal();
            // AppendLine puts a line break after the summary, so the text always ends with one,
            // and any added line follows on a line of its own.
            var summary = new StringBuilder();
            summary.AppendLine(stack.Summary.Value);
            // The line 夜間 is added when HasNightCorrection holds and the summary doesn't already
            // contain 夜, so the mark is not written twice.
            if (ReportClassificationTypeEntity.HasNightCorrection(stack, construction) && !stack.Summary.Value.Contains("夜"))
            {
                summary.AppendLine("夜間");
            }
            ClassificationTypeGridSummary = summary.ToString();
            // Only selected aggregate codes count, in their list order and at most three. A slot
            // with no code gets an empty string, so two selected codes leave the third slot empty.
            var aggregates = stack.ExpenseKindAggregates.Where(x => x.IsSelected.Value).Select(x => x.ExpenseKindAggregateCode.Value).Take(3).ToArray();
            ClassificationTypeGridExpenseKindAggregate1 = aggregates.ElementAtOrDefault(0) ?? string.Empty;
            ClassificationTypeGridExpenseKindAggregate2 = aggregates.ElementAtOrDefault(1) ?? string.Empty;
            ClassificationTypeGridExpenseKindAggregate3 = aggregates.ElementAtOrDefault(2) ?? string.Empty;
            // The correction flag and value are copied as they are; the row applies no correction
            // itself.
            IsUnitPriceCorrection = stack.UnitPriceCorrection.IsSelected.Value;
            UnitPriceCorrectionValue = stack.UnitPriceCorrection.CorrectionValue.Value;
            // The six sundry expense flags are copied one to one.
            IsClassificationTypeGridSundryExpenseTarget1 = stack.IsSundryExpenseTarget1.Value;
            IsClassificationTypeGridSundryExpenseTarget2 = stack.IsSundryExpenseTarget2.Value;
            IsClassificationTypeGridSundryExpenseTarget3 = stack.IsSundryExpenseTarget3.Value;
            IsClassificationTypeGridSundryExpenseTarget4 = stack.IsSundryExpenseTarget4.Value;
            IsClassificationTypeGridSundryExpenseTarget5 = stack.IsSundryExpenseTarget5.Value;
            IsClassificationTypeGridSundryExpenseTarget6 = stack.IsSundryExpenseTarget6.Value;
        }
    }

    /// <summary>A heading of the classification form and the rows under it.</summary>
    public class ReportClassificationTypeEntity
    {
        public string StackId { get; }
        public int ClassificationTypeTitleStackType { get; }
        public string ClassificationTypeTitleDisplayCode { get; }
        public string ClassificationTypeTitleName { get; }
        public decimal ClassificationTypeTitleSurveyUnitPrice { get; }
        public decimal ClassificationTypeTitleSurveyQuantity { get; }
        public string ClassificationTypeTitleUnit { get; }
        public decimal ClassificationTypeTitleTotalPrice { get; }
        public string ClassificationTypeTitleCorrectedValue { get; }
        public bool ClassificationTypeIsLowerClassification { get; }
        /// <summary>The number in the heading's display code; null when it has none.</summary>
        public int? SortNumber { get; }
        /// <summary>The number of the heading above a lower heading.</summary>
        public int? SortNumberLowerClassificationUnit { get; }
        public IEnumerable<ReportClassificationTypeGridRowEntity> ReportClassificationTypeGridRows { get; }

        /// <summary>
        /// Builds one heading from a branch stack, then one grid row for each of its children. The
        /// setting decides the marks and the condition texts, and the construction supplies the
        /// stack tree and the correction master.
        /// </summary>
        public ReportClassificationTypeEntity(IBranchStack branch, ConstructionEntity construction, ReportSettingConstructionEntity setting)
        {
            StackId = branch.StackId.ToString();
            ClassificationTypeTitleStackType = (int)branch.StackType.Value;
            // isGridRow is false here, so a heading of kind Item or Inbetween gets no mark.
            ClassificationTypeTitleDisplayCode = GetDisplayCode(branch, setting, false);
            ClassificationTypeTitleName = branch.Name.Value;
            // Headings show the survey values and the total price, as branch rows do in the
            // hierarchy form.
            ClassificationTypeTitleSurveyUnitPrice = branch.SurveyUnitPrice.ToDecimal();
            ClassificationTypeTitleSurveyQuantity = branch.SurveyQuantity.ToDecimal();
            ClassificationTypeTitleUnit = branch.Unit.Value;
            ClassificationTypeTitleTotalPrice = branch.TotalPrice.ToDecimal();
            // Set to 夜間 when HasNightCorrection holds, else empty. Unlike a grid row, no existing
            // text is checked first.
            ClassificationTypeTitleCorrectedValue = HasNightCorrection(branch, construction) ? "夜間" : string.Empty;
            // Only an IClassificationStack can be a lower classification; any other branch is
            // never one.
            ClassificationTypeIsLowerClassification = branch is IClassificationStack classification && classification.IsLowerClassification.Value;
            // Computed from the marked display code. The "*" is not a digit, so the mark doesn't
            // change the number.
            SortNumber = ToNumber(ClassificationTypeTitleDisplayCode);
            // Set only for a lower classification whose parent is found; otherwise
            // SortNumberLowerClassificationUnit stays null.
            if (ClassificationTypeIsLowerClassification && construction.StackNodes.GetParentStack(branch.StackId) is IStack parent)
            {
                // The parent's code is made in heading mode, the same way the parent's own heading
                // makes its SortNumber.
                SortNumberLowerClassificationUnit = ToNumber(GetDisplayCode(parent, setting, false));
            }
            // OfType<StackEntity> drops children of any other type. ToArray builds every grid row
            // once, here, rather than each time the list is read.
            ReportClassificationTypeGridRows = construction.StackNodes.GetChildStacks(branch.StackId).OfType<StackEntity>()
                .Select(x => new ReportClassificationTypeGridRowEntity(x, construction, setting)).ToArray();
        }

        /// <summary>
        /// Prefers the notation code, then prefixes "*" when IsOutputUniqueMark is on and the stack
        /// is one of the six special kinds or, for a grid row only, an Item or Inbetween. A special
        /// item with the code "12" thus gives "*12", and "12" when the option is off.
        /// </summary>
        internal static string GetDisplayCode(IStack stack, ReportSettingConstructionEntity setting, bool isGridRow)
        {
            var displayCode = !string.IsNullOrEmpty(stack.NotationCode.Value) ? stack.NotationCode.Value : stack.DisplayCode.Value;
            var type = stack.StackType.Value;
            if (setting.IsOutputUniqueMark && (type == Privizo.Types.StackType.SpecialItems || type == Privizo.Types.StackType.FilterSpecial
                || type == Privizo.Types.StackType.FilterSpecialYardstick || type == Privizo.Types.StackType.SpecialYardstick
                || type == Privizo.Types.StackType.SpecialMachineSet || type == Privizo.Types.StackType.FilterSpecialMachineSet
                || (isGridRow && (type == Privizo.Types.StackType.Item || type == Privizo.Types.StackType.Inbetween))))
            {
                displayCode = "*" + displayCode;
            }
            return displayCode;
        }

        /// <summary>
        /// True when any correction of the stack that is selected and not invalid has its code in
        /// the construction's correction master with a non-empty name. A null code is compared as
        /// empty, and a missing master list gives false.
        /// </summary>
        internal static bool HasNightCorrection(IStack stack, ConstructionEntity construction)
            => stack.Corrections.Where(x => x.IsSelected.Value && !x.IsInvalid.Value).Any(correction =>
                !string.IsNullOrEmpty(construction.DynamicMasterData.CorrectionMasterData.Corrections?
                    .FirstOrDefault(x => x.CorrectionCode.Value == (correction.CorrectionCode.Value ?? string.Empty))?.CorrectionName.Value ?? string.Empty));

        /// <summary>
        /// Keeps only the digits and reads them as one number, so "*A-12" gives 12, "1-2" also
        /// gives 12, and a code with no digits gives null. Too many digits for an int, or digits
        /// that int.TryParse doesn't accept such as full-width ones, also give null.
        /// </summary>
        private static int? ToNumber(string displayCode)
        {
            var digits = new string((displayCode ?? string.Empty).Where(char.IsDigit).ToArray());
            return int.TryParse(digits, out var number) ? number : (int?)null;
        }
    }
}
