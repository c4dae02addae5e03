/*
 * Backs a settings page that shows a read-only summary of the current construction and edits its
 * detail fields through bindable reactive properties. InitializeInternal takes snapshot strings
 * from App.RpConstructionManager's construction, loads one property per editable field and wires
 * the copy command. Validate, IsUpdateTarget and Save all work from those properties: Validate
 * requires a name, IsUpdateTarget compares every property against the construction, and Save
 * records the edit as a redo/undo pair inside a single undo transaction. Save's before-values and
 * IsUpdateTarget's comparisons only make sense after InitializeInternal has loaded the properties
 * from the same construction. Copy joins the summary strings into one comma-separated line and
 * puts it on the clipboard.
 */
using Reactive.Bindings;
using Privizo.Core.Entities.Construction;
using Privizo.Core.UndoRedo;
using Privizo.Function.Common.ViewModel;
using Privizo.Properties;
using Privizo.Types;
using System;
using System.Linq;
using System.Text;
using System.Windows;

namespace Privizo.Function.StackSetting.ViewModel
{
    /// <summary>
    /// Page view model that overrides the base setting hooks; every field it reads or writes goes
    /// through the Construction property, so it always targets whichever construction
    /// App.RpConstructionManager currently holds.
    /// </summary>
    public class ConstructionInformationSettingViewModel : AbstractSettingViewModel
    {
        /// <summary>
        /// Fixed page caption returned to the base class; it does not depend on the construction.
        /// </summary>
        public override string Title => "基本情報";

        //コンストラクション情報
        private ConstructionEntity Construction => App.RpConstructionManager.Value.Construction;

        /// <summary>
        /// Set once in InitializeInternal by GetConstructionType; it is empty for construction
        /// types other than Normal and Merger, and Copy then leaves its slot blank.
        /// </summary>
        public string ConstructionType { get; private set; }
        /// <summary>
        /// Unlike the neighbouring summary strings, this reads the construction on every access
        /// instead of keeping a snapshot from initialization.
        /// </summary>
        public BusinessClassificationType BusinessClassificationType => Construction.BusinessClassificationType.Value;
        /// <summary>
        /// This and the next three strings are snapshots taken in InitializeInternal; nothing in
        /// this class refreshes them afterwards, so Copy reports the values as they were at load
        /// time.
        /// </summary>
        public string LicenseDistrictName { get; private set; }
        public string OrdererName { get; private set; }
        public string UnitPriceDistrictName { get; private set; }
        /// <summary>
        /// Holds the display text built by YearMonthRevisionListItemViewModel from the unit price
        /// year, month and revision.
        /// </summary>
        public string UnitPriceYear { get; private set; }

        protected override void InitializeInternal()
        {
            // Picks the type label. Normal constructions are split by how many expense target
            // areas they have: 0 or 1 gives "単独", while 2 or more gives "合算". Merger gives "合併".
            string GetConstructionType()
            {
                if (Construction.ConstructionType.Value == Privizo.Types.ConstructionType.Normal)
                {
                    // The test is "< 2", so a Normal construction with no expense target areas at
                    // all is also labelled as single.
                    if (Construction.Expense.ExpenseTargetAreas.Count < 2)
                    {
                        return "単独";
                    }
                    else
                    {
                        return "合算";
                    }
                }
                else if (Construction.ConstructionType.Value == Privizo.Types.ConstructionType.Merger)
                {
                    return "合併";
                }
                else
                {
                    // Any other construction type yields an empty string, which Copy treats as
                    // absent.
                    return "";
                }
            }

            ConstructionType = GetConstructionType();
            LicenseDistrictName = Construction.LicenseDistrictCode.LicenseDistrictName.Value;
            OrdererName = Construction.OrdererCode.OrdererName.Value;
            UnitPriceDistrictName = Construction.UnitPriceDistrictCode.UnitPriceDistrictName.Value;

            // The year, month and revision are passed to the list item view model only to reuse
            // its DisplayYears formatting for the summary.
            var yearMonthRevisionListItemViewModel = new YearMonthRevisionListItemViewModel(
                Construction.UnitPriceYear.UnitPriceKindYear.Value,
                Construction.UnitPriceYear.UnitPriceKindMonth.Value,
                Construction.UnitPriceYear.UnitPriceKindRevision.Value);
            UnitPriceYear = yearMonthRevisionListItemViewModel.DisplayYears;

            // Each execution of the copy command runs Copy.
            RcBasicInformationCopy.Subscribe(Copy);

            // Loading every editable property from the construction means IsUpdateTarget returns
            // false until the user changes something.
            RpConstructionName.Value = Construction.ConstructionName.Value;
            RpConstructionPlace.Value = Construction.ConstructionPlace.Value;
            RpConstructionDescription.Value = Construction.ConstructionDescription.Value;
            RpConstructionReason.Value = Construction.ConstructionReason.Value;
            // The detail-edit flag comes from user settings, not from the construction; Save
            // writes it back to Settings directly, outside the undo transaction.
            RpIsDetailEditConstructionInformation.Value = Settings.Default.IsConstructionInformationDetailSetting;
            RpPlannedConstructionPrice.Value = Construction.PlannedConstructionPrice.Value;
            RpConstructionCode.Value = Construction.ConstructionCode.Value;
            RpConstructionPlaceDetail.Value = Construction.ConstructionPlaceDetail.Value;
            RpPublicationYear.Value = Construction.PublicationYear.Value;
            RpFilingDate.Value = Construction.FilingDate.Value;
            RpHattyumoto1.Value = Construction.Hattyumoto1.Value;
            RpHattyumoto2.Value = Construction.Hattyumoto2.Value;
            RpSectionName.Value = Construction.SectionName.Value;
            RpContactName.Value = Construction.ContactName.Value;
            RpStaffs.Value = Construction.Staffs.Value;
            RpTelephoneNumber.Value = Construction.TelephoneNumber.Value;
            RpIsPerformancePeriod.Value = Construction.IsPerformancePeriod.Value;
            RpPerformancePeriodOrDeadlineContents.Value = Construction.PerformancePeriodOrDeadlineContents.Value;
            // The construction stores an unset date as DateTime.MinValue; it is mapped to null
            // here so the field shows empty. Save maps null back to DateTime.MinValue.
            RpConstructionPeriodStart.Value = Construction.ConstructionPeriodStart.Value == DateTime.MinValue ? default(DateTime?) : Construction.ConstructionPeriodStart.Value;
            RpConstructionPeriodEnd.Value = Construction.ConstructionPeriodEnd.Value == DateTime.MinValue ? default(DateTime?) : Construction.ConstructionPeriodEnd.Value;
            RpIsFixedContract.Value = Construction.IsFixedContract.Value;
            RpOtherSpecialProvisions.Value = Construction.OtherSpecialProvisions.Value;
            RpIsSiteExplanation.Value = Construction.IsSiteExplanation.Value;
            RpSiteExplanationContract.Value = Construction.SiteExplanationContract.Value;
            RpIsPrepaid.Value = Construction.IsPrepaid.Value;
            RpIsPartialPayment.Value = Construction.IsPartialPayment.Value;
            RpPartialPaymentDetails.Value = Construction.PartialPaymentDetails.Value;
            RpPartialPaymentCriteria.Value = Construction.PartialPaymentCriteria.Value;
            RpBusinessContent.Value = Construction.BusinessContent.Value;
        }

        /// <summary>
        /// Sets RpErrorMessage as a side effect and reports success when no message was set. Only a
        /// null or empty name fails; a name of only spaces passes because IsNullOrEmpty does not
        /// trim.
        /// </summary>
        public override bool Validate()
        {
            RpErrorMessage.Value = string.IsNullOrEmpty(RpConstructionName.Value) ? "工事名を入力してください。" : null;
            // A null message is the success signal, so any other check added here must leave the
            // message null when valid.
            return RpErrorMessage.Value == null;
        }

        /// <summary>
        /// Reports whether any property differs from the construction or from the saved detail-edit
        /// setting. String terms use value equality, so a null field and an empty field count as
        /// different. The nullable price compares null with null as equal.
        /// </summary>
        public override bool IsUpdateTarget()
        {
            // One combined condition; the first differing term short-circuits the rest, so the
            // order of terms has no effect on the result.
            if (Construction.ConstructionName.Value != RpConstructionName.Value
                || Construction.ConstructionPlace.Value != RpConstructionPlace.Value
                || Construction.ConstructionDescription.Value != RpConstructionDescription.Value
                || Construction.ConstructionReason.Value != RpConstructionReason.Value
                || Settings.Default.IsConstructionInformationDetailSetting != RpIsDetailEditConstructionInformation.Value
                || Construction.PlannedConstructionPrice.Value != RpPlannedConstructionPrice.Value
                || Construction.ConstructionCode.Value != RpConstructionCode.Value
                || Construction.ConstructionPlaceDetail.Value != RpConstructionPlaceDetail.Value
                || Construction.PublicationYear.Value != RpPublicationYear.Value
                || Construction.FilingDate.Value != RpFilingDate.Value
                || Construction.Hattyumoto1.Value != RpHattyumoto1.Value
                || Construction.Hattyumoto2.Value != RpHattyumoto2.Value
                || Construction.SectionName.Value != RpSectionName.Value
                || Construction.ContactName.Value != RpContactName.Value
                || Construction.Staffs.Value != RpStaffs.Value
                || Construction.TelephoneNumber.Value != RpTelephoneNumber.Value
                || Construction.IsPerformancePeriod.Value != RpIsPerformancePeriod.Value
                || Construction.PerformancePeriodOrDeadlineContents.Value != RpPerformancePeriodOrDeadlineContents.Value
                || Construction.ConstructionPeriodStart.Value != (RpConstructionPeriodStart.Value ?? DateTime.MinValue)
                || Construction.ConstructionPeriodEnd.Value != (RpConstructionPeriodEnd.Value ?? DateTime.MinValue)
                || Construction.IsFixedContract.Value != RpIsFixedContract.Value
                || Construction.OtherSpecialProvisions.Value != RpOtherSpecialProvisions.Value
                || Construction.IsSiteExplanation.Value != RpIsSiteExplanation.Value
                || Construction.SiteExplanationContract.Value != RpSiteExplanationContract.Value
                || Construction.IsPrepaid.Value != RpIsPrepaid.Value
                || Construction.IsPartialPayment.Value != RpIsPartialPayment.Value
                || Construction.PartialPaymentDetails.Value != RpPartialPaymentDetails.Value
                || Construction.PartialPaymentCriteria.Value != RpPartialPaymentCriteria.Value
                || Construction.BusinessContent.Value != RpBusinessContent.Value) return true;
            // Reached only when every compared field matches.
            return false;
        }

        /// <summary>
        /// Persists the detail-edit flag immediately, then captures the current construction values
        /// and registers a redo/undo pair between StartTransactionMode and ExitTransactionMode so
        /// the whole edit becomes one undo step.
        /// </summary>
        public override void Save()
        {
            // This setting is written before the transaction and is not in either action, so undo
            // does not restore it.
            Settings.Default.IsConstructionInformationDetailSetting = RpIsDetailEditConstructionInformation.Value;

            // The id returned here identifies the transaction and must be passed back to
            // ExitTransactionMode at the end of Save.
            var gid = UndoRedo.StartTransactionMode();
            // Before-values are captured into locals before AddUndo, and the undo lambda closes
            // over these locals. A null string is stored as string.Empty, so undoing a save over a
            // construction whose name was null sets the name to "" rather than null.
            var beforeConstructionNameValue = Construction.ConstructionName.Value == null ? string.Empty : string.Copy(Construction.ConstructionName.Value);
            var beforeConstructionPlaceValue = Construction.ConstructionPlace.Value == null ? string.Empty : string.Copy(Construction.ConstructionPlace.Value);
            var beforeConstructionDescriptionValue = Construction.ConstructionDescription.Value == null ? string.Empty : string.Copy(Construction.ConstructionDescription.Value);
            var beforeConstructionReasonValue = Construction.ConstructionReason.Value == null ? string.Empty : string.Copy(Construction.ConstructionReason.Value);
            // Unlike the strings, a null price stays null. A non-null price is read back through a
            // new Element wrapper before it is kept.
            var beforePlannedConstructionPriceValue = Construction.PlannedConstructionPrice.Value == null ? default(decimal?) : new Core.Elements.Element<decimal?>(Construction.PlannedConstructionPrice.Value).Value;
            var beforeConstructionCodeValue = Construction.ConstructionCode.Value == null ? string.Empty : string.Copy(Construction.ConstructionCode.Value);
            var beforeConstructionPlaceDetailValue = Construction.ConstructionPlaceDetail.Value == null ? string.Empty : string.Copy(Construction.ConstructionPlaceDetail.Value);
            var beforePublicationYearValue = Construction.PublicationYear.Value == null ? string.Empty : string.Copy(Construction.PublicationYear.Value);
            var beforeFilingDateValue = Construction.FilingDate.Value == null ? string.Empty : string.Copy(Construction.FilingDate.Value);
            var beforeHattyumoto1Value = Construction.Hattyumoto1.Value == null ? string.Empty : string.Copy(Construction.Hattyumoto1.Value);
            var beforeHattyumoto2Value = Construction.Hattyumoto2.Value == null ? string.Empty : string.Copy(Construction.Hattyumoto2.Value);
            var beforeSectionNameValue = Construction.SectionName.Value == null ? string.Empty : string.Copy(Construction.SectionName.Value);
            var beforeContactNameValue = Construction.ContactName.Value == null ? string.Empty : string.Copy(Construction.ContactName.Value);
            var beforeStaffsValue = Construction.Staffs.Value == null ? string.Empty : string.Copy(Construction.Staffs.Value);
            var beforeTelephoneNumberValue = Construction.TelephoneNumber.Value == null ? string.Empty : string.Copy(Construction.TelephoneNumber.Value);
            // Booleans are value types, so the current value is captured as is.
            var beforeIsPerformancePeriodValue = Construction.IsPerformancePeriod.Value;
            var beforePerformancePeriodOrDeadlineContentsValue = Construction.PerformancePeriodOrDeadlineContents.Value == null ? string.Empty : string.Copy(Construction.PerformancePeriodOrDeadlineContents.Value);
            // Dates are captured without mapping, so an unset date keeps its DateTime.MinValue and
            // undo restores the unset state exactly.
            var beforeConstructionPeriodStartValue = new Core.Elements.Element<DateTime>(Construction.ConstructionPeriodStart.Value).Value;
            var beforeConstructionPeriodEndValue = new Core.Elements.Element<DateTime>(Construction.ConstructionPeriodEnd.Value).Value;
            var beforeIsFixedContractValue = Construction.IsFixedContract.Value;
            var beforeOtherSpecialProvisionsValue = Construction.OtherSpecialProvisions.Value == null ? string.Empty : string.Copy(Construction.OtherSpecialProvisions.Value);
            var beforeIsSiteExplanationValue = Construction.IsSiteExplanation.Value;
            var beforeSiteExplanationContractValue = Construction.SiteExplanationContract.Value == null ? string.Empty : string.Copy(Construction.SiteExplanationContract.Value);
            var beforeIsPrepaidValue = Construction.IsPrepaid.Value;
            var beforeIsPartialPaymentValue = Construction.IsPartialPayment.Value;
            var beforePartialPaymentDetailsValue = Construction.PartialPaymentDetails.Value == null ? string.Empty : string.Copy(Construction.PartialPaymentDetails.Value);
            var beforePartialPaymentCriteriaValue = Construction.PartialPaymentCriteria.Value == null ? string.Empty : string.Copy(Construction.PartialPaymentCriteria.Value);
            var beforeBusinessContentValue = Construction.BusinessContent.Value == null ? string.Empty : string.Copy(Construction.BusinessContent.Value);

            // The first action writes the page's values into the construction and the second
            // writes the captured before-values back.
            UndoRedo.AddUndo(
                new UndoRedoHistoryAction.RecordableAction(
                    () =>
                    {
                        // The redo lambda reads each reactive property when it runs, not when Save
                        // is called, so it applies whatever the page holds at that moment.
                        Construction.ConstructionName.Value = RpConstructionName.Value;
                        Construction.ConstructionPlace.Value = RpConstructionPlace.Value;
                        Construction.ConstructionDescription.Value = RpConstructionDescription.Value;
                        Construction.ConstructionReason.Value = RpConstructionReason.Value;
                        Construction.PlannedConstructionPrice.Value = RpPlannedConstructionPrice.Value;
                        Construction.ConstructionCode.Value = RpConstructionCode.Value;
                        Construction.ConstructionPlaceDetail.Value = RpConstructionPlaceDetail.Value;
                        Construction.PublicationYear.Value = RpPublicationYear.Value;
                        Construction.FilingDate.Value = RpFilingDate.Value;
                        Construction.Hattyumoto1.Value = RpHattyumoto1.Value;
                        Construction.Hattyumoto2.Value = RpHattyumoto2.Value;
                        Construction.SectionName.Value = RpSectionName.Value;
                        Construction.ContactName.Value = RpContactName.Value;
                        Construction.Staffs.Value = RpStaffs.Value;
                        Construction.TelephoneNumber.Value = RpTelephoneNumber.Value;
                        Construction.IsPerformancePeriod.Value = RpIsPerformancePeriod.Value;
                        Construction.PerformancePeriodOrDeadlineContents.Value = RpPerformancePeriodOrDeadlineContents.Value;
                        // A cleared date is stored as DateTime.MinValue, which is the same unset
                        // marker InitializeInternal maps back to null.
                        Construction.ConstructionPeriodStart.Value = RpConstructionPeriodStart.Value.HasValue ? RpConstructionPeriodStart.Value.Value : DateTime.MinValue;
                        Construction.ConstructionPeriodEnd.Value = RpConstructionPeriodEnd.Value.HasValue ? RpConstructionPeriodEnd.Value.Value : DateTime.MinValue;
                        Construction.IsFixedContract.Value = RpIsFixedContract.Value;
                        Construction.OtherSpecialProvisions.Value = RpOtherSpecialProvisions.Value;
                        Construction.IsSiteExplanation.Value = RpIsSiteExplanation.Value;
                        Construction.SiteExplanationContract.Value = RpSiteExplanationContract.Value;
                        Construction.IsPrepaid.Value = RpIsPrepaid.Value;
                        Construction.IsPartialPayment.Value = RpIsPartialPayment.Value;
                        Construction.PartialPaymentDetails.Value = RpPartialPaymentDetails.Value;
                        Construction.PartialPaymentCriteria.Value = RpPartialPaymentCriteria.Value;
                        Construction.BusinessContent.Value = RpBusinessContent.Value;

                        // Keeps the document tab caption in step with the name just applied.
                        Privizo.Common.DocumentManager.UpdateDocumentTabTitle(RpConstructionName.Value);
                    }),
                new UndoRedoHistoryAction.RecordableAction(
                    () =>
                    {
                        // Every field written by the redo action is restored here from the locals
                        // captured before AddUndo, in the same order.
                        Construction.ConstructionName.Value = beforeConstructionNameValue;
                        Construction.ConstructionPlace.Value = beforeConstructionPlaceValue;
                        Construction.ConstructionDescription.Value = beforeConstructionDescriptionValue;
                        Construction.ConstructionReason.Value = beforeConstructionReasonValue;
                        Construction.PlannedConstructionPrice.Value = beforePlannedConstructionPriceValue;
                        Construction.ConstructionCode.Value = beforeConstructionCodeValue;
                        Construction.ConstructionPlaceDetail.Value = beforeConstructionPlaceDetailValue;
                        Construction.PublicationYear.Value = beforePublicationYearValue;
                        Construction.FilingDate.Value = beforeFilingDateValue;
                        Construction.Hattyumoto1.Value = beforeHattyumoto1Value;
                        Construction.Hattyumoto2.Value = beforeHattyumoto2Value;
                        Construction.SectionName.Value = beforeSectionNameValue;
                        Construction.ContactName.Value = beforeContactNameValue;
                        Construction.Staffs.Value = beforeStaffsValue;
                        Construction.TelephoneNumber.Value = beforeTelephoneNumberValue;
                        Construction.IsPerformancePeriod.Value = beforeIsPerformancePeriodValue;
                        Construction.PerformancePeriodOrDeadlineContents.Value = beforePerformancePeriodOrDeadlineContentsValue;
                        Construction.ConstructionPeriodStart.Value = beforeConstructionPeriodStartValue;
                        Construction.ConstructionPeriodEnd.Value = beforeConstructionPeriodEndValue;
                        Construction.IsFixedContract.Value = beforeIsFixedContractValue;
                        Construction.OtherSpecialProvisions.Value = beforeOtherSpecialProvisionsValue;
                        Construction.IsSiteExplanation.Value = beforeIsSiteExplanationValue;
                        Construction.SiteExplanationContract.Value = beforeSiteExplanationContractValue;
                        Construction.IsPrepaid.Value = beforeIsPrepaidValue;
                        Construction.IsPartialPayment.Value = beforeIsPartialPaymentValue;
                        Construction.PartialPaymentDetails.Value = beforePartialPaymentDetailsValue;
                        Construction.PartialPaymentCriteria.Value = beforePartialPaymentCriteriaValue;
                        Construction.BusinessContent.Value = beforeBusinessContentValue;

                        // Restores the tab caption from the captured name; a null original name
                        // shows as an empty caption because of the mapping at capture time.
                        Privizo.Common.DocumentManager.UpdateDocumentTabTitle(beforeConstructionNameValue);
                    })
                );
            // Closes the transaction opened under gid and tags it with the ConstructionInformation
            // reason. The stack view gets the document view type in its first two arguments and
            // null in the rest.
            UndoRedo.ExitTransactionMode(gid, AddUndoStackReasonType.ConstructionInformation, new UndoRedoStackView(Construction.DocumentViewType.DocumentViewType.Value, Construction.DocumentViewType.DocumentViewType.Value, null, null, null, null));
        }

        /// <summary>
        /// Editable bindings follow; their initial values only matter before InitializeInternal
        /// overwrites them from the construction and settings.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsDetailEditConstructionInformation { get; private set; } = new ReactivePropertySlim<bool>(false);
        /// <summary>
        /// Nullable so that an empty price field is null, which IsUpdateTarget treats as equal to a
        /// null construction price.
        /// </summary>
        public ReactivePropertySlim<decimal?> RpPlannedConstructionPrice { get; } = new ReactivePropertySlim<decimal?>();
        public ReactivePropertySlim<string> RpConstructionCode { get; private set; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpConstructionName { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpConstructionPlace { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpConstructionPlaceDetail { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpConstructionDescription { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpConstructionReason { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpPublicationYear { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpFilingDate { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpHattyumoto1 { get; private set; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpHattyumoto2 { get; private set; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpSectionName { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpContactName { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpStaffs { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpTelephoneNumber { get; } = new ReactivePropertySlim<string>();
        /// <summary>
        /// Starts as true, like RpIsFixedContract below, but the loaded construction value replaces
        /// it during initialization.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsPerformancePeriod { get; } = new ReactivePropertySlim<bool>(true);
        public ReactivePropertySlim<string> RpPerformancePeriodOrDeadlineContents { get; } = new ReactivePropertySlim<string>();
        /// <summary>
        /// Null means no date entered, standing in for the construction's DateTime.MinValue marker;
        /// Save and InitializeInternal convert between the two.
        /// </summary>
        public ReactivePropertySlim<DateTime?> RpConstructionPeriodStart { get; private set; } = new ReactivePropertySlim<DateTime?>();
        public ReactivePropertySlim<DateTime?> RpConstructionPeriodEnd { get; private set; } = new ReactivePropertySlim<DateTime?>();
        public ReactivePropertySlim<bool> RpIsFixedContract { get; } = new ReactivePropertySlim<bool>(true);
        public ReactivePropertySlim<string> RpOtherSpecialProvisions { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<bool> RpIsSiteExplanation { get; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<string> RpSiteExplanationContract { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<bool> RpIsPrepaid { get; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> RpIsPartialPayment { get; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<string> RpPartialPaymentDetails { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpPartialPaymentCriteria { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpBusinessContent { get; } = new ReactivePropertySlim<string>();
        /// <summary>
        /// Bound from the view; its subscription to Copy is made in InitializeInternal, so
        /// executing it before then does nothing.
        /// </summary>
        public ReactiveCommand RcBasicInformationCopy { get; } = new ReactiveCommand();
        /// <summary>
        /// Written only by Validate: null when the name is present, otherwise the prompt text for
        /// the view to show.
        /// </summary>
        public ReactiveProperty<string> RpErrorMessage { get; } = new ReactiveProperty<string>();

        /// <summary>
        /// Builds the summary line in a fixed order: type, business classification, license
        /// district, orderer, unit price district, unit price year. Separators are always appended,
        /// so an empty value leaves a blank slot and every later value keeps its position. For
        /// example, with type "A", classification "B", district "C", no orderer, unit district "D"
        /// and year "E", the result is "A ,  B , C ,  , D , E" without the doubled first space,
        /// that is "A , B , C ,  , D , E".
        /// </summary>
        private void Copy()
        {
            StringBuilder builder = new StringBuilder();
            if (!string.IsNullOrEmpty(ConstructionType))
            {
                builder.Append(ConstructionType);
            }
            builder.Append(" , ");
            // The business classification is appended without an emptiness check, so this slot
            // always holds its display name.
            builder.Append(BusinessClassificationType.GetDisplayName());
            builder.Append(" , ");
            if (!string.IsNullOrEmpty(LicenseDistrictName))
            {
                builder.Append(LicenseDistrictName);
            }
            builder.Append(" , ");
            if (!string.IsNullOrEmpty(OrdererName))
            {
                builder.Append(OrdererName);
            }
            builder.Append(" , ");
            if (!string.IsNullOrEmpty(UnitPriceDistrictName))
            {
                builder.Append(UnitPriceDistrictName);
            }
            builder.Append(" , ");
            if (!string.IsNullOrEmpty(UnitPriceYear))
            {
                builder.Append(UnitPriceYear);
            }
            // Puts the line on the clipboard as plain text, replacing the clipboard's current
            // contents.
            Clipboard.SetData(DataFormats.Text, builder.ToString());
        }
    }
}
