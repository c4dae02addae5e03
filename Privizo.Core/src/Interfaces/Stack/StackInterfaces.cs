/*
 * The surfaces of the estimate's rows, implemented by the stack entities here and by the client's
 * price table selection entities.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Location;
using Privizo.Core.Entities.StackRoundSetting;
using Privizo.Core.Interfaces.PDFSource;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Privizo.Core.Interfaces.Stack
{
    public interface IBaseStack
    {
        /// <summary>
        /// ErrorAggregationSingleton.UpdateStatus compares StackId.Value to decide which listed
        /// errors belong to a row. Two rows sharing an id would therefore replace each other's
        /// entries in the panel's list.
        /// </summary>
        StackIdElement StackId { get; }
        StackTypeElement StackType { get; }
        /// <summary>
        /// UpdateStatus adds one ErrorItem per entry here. The panel's list holds those items, not
        /// this collection, so a change here shows in the panel only after UpdateStatus runs for
        /// the row again.
        /// </summary>
        ObservableCollection<StatusEntity> Status { get; }
    }

    /// <summary>
    /// Pairs a row with a ParentStackId of the same element type as StackId. This interface does
    /// not extend IBaseStack.
    /// </summary>
    public interface IStackNode
    {
        IBaseStack Stack { get; }
        StackIdElement ParentStackId { get; }
    }

    /// <summary>
    /// RegistrationInheritence copies corrections and aggregates only between IStack rows. A source
    /// or target of any other kind inherits nothing.
    /// </summary>
    public interface IStack : IBaseStack
    {
        DisplayCodeElement DisplayCode { get; }
        DisplayCodeElement DisplaySubCode { get; }
        NotationCodeElement NotationCode { get; }
        NameElement Name { get; }
        StandardNameElement StandardName { get; }
        UnitPriceElement SourceGeneralUnitPrice { get; }
        UnitPriceElement GeneralUnitPrice { get; }
        UnitPriceElement SourceUnitPrice { get; }
        UnitPriceElement UnitPrice { get; }
        IsTargetElement IsUserInputUnitPrice { get; }
        Element<string> UnitPriceRoundFormula { get; }
        QuantityElement SourceQuantity { get; }
        QuantityElement Quantity { get; }
        UnitElement Unit { get; }
        PriceElement SourcePrice { get; }
        PriceElement Price { get; }
        Element<string> PriceRoundFormula { get; }
        SummaryElement Summary { get; }
        RemarksElement Remarks { get; }
        MemoElement Memo { get; }
        UnitPriceCorrectionEntity UnitPriceCorrection { get; set; }
        /// <summary>
        /// Corrections are paired across rows by CorrectionCode. RegistrationInheritence selects
        /// each target correction whose code matches a selected source correction, and takes over
        /// that correction's value. CorrectionExtraction casts the entries to the selection, input
        /// selection and table selection kinds to reach their sequence or cell.
        /// </summary>
        ObservableCollection<CorrectionEntity> Corrections { get; }
        /// <summary>
        /// This collection is settable and can be null; InheritExpenseKindAggregates returns at
        /// once for a null target collection. Aggregates are paired across rows by
        /// ExpenseKindAggregateCode, and only IsSelected is copied.
        /// </summary>
        IEnumerable<ExpenseKindAggregateEntity> ExpenseKindAggregates { get; set; }
        IsTargetElementDictionary IsSundryExpenseTargets { get; }
        IsTargetElement IsSundryExpenseTarget1 { get; }
        IsTargetElement IsSundryExpenseTarget2 { get; }
        IsTargetElement IsSundryExpenseTarget3 { get; }
        IsTargetElement IsSundryExpenseTarget4 { get; }
        IsTargetElement IsSundryExpenseTarget5 { get; }
        IsTargetElement IsSundryExpenseTarget6 { get; }
        IEnumerable<StackExpenseKindAggregateItemEntity> StackExpenseKindAggregateItems { get; set; }
        Element<short> ConstitutionSequence { get; }
        IsVisibleElement IsVisibleLatestUpdateIcon { get; }
        IsVisibleElement IsVisibleConditionLinkIcon { get; }
        bool IsSuppliedGoodsTarget { get; }
        bool IsFreeLoanMachineTarget { get; }
        decimal GetCorrectionsTotalCorrectionValue();
    }

    /// <summary>
    /// Adds survey quantity, survey unit price and the total and deduction-included prices to
    /// IStack. Classification rows and price table rows build on it.
    /// </summary>
    public interface IBranchStack : IStack
    {
        QuantityElement SurveyQuantity { get; }
        UnitPriceElement SourceSurveyUnitPrice { get; }
        UnitPriceElement SurveyUnitPrice { get; }
        Element<string> SurveyUnitPriceRoundFormula { get; }
        PriceElement TotalPrice { get; }
        PriceElement DeductionIncludedPrice { get; }
        PriceElement DeductionIncludedSurveyUnitPrice { get; }
        PriceElement DeductionIncludedTotalPrice { get; }
    }

    /// <summary>A basic unit price row as the unit price calculation and the aggregation see it.</summary>
    public interface IBasicUnitPriceCore : IStack
    {
        BasicUnitPriceCodeElement BasicUnitPriceCode { get; }
        UnitPriceTypeElement UnitPriceType { get; }
        /// <summary>
        /// This is a plain settable enum rather than an element. ISystemUnitPriceStack exposes a
        /// BasicUnitPriceTypeElement under the same name, and the two interfaces share nothing
        /// beyond IStack.
        /// </summary>
        Privizo.Types.BasicUnitPriceType BasicUnitPriceType { get; set; }
        AggregateCategoryCodeElement AggregateCategoryCode { get; }
        /// <summary>
        /// This is the only nullable unit price element among these rows; the other prices use
        /// UnitPriceElement.
        /// </summary>
        UnitPriceNullableElement InputUnitPrice { get; }
        UnitPriceElement BaseUnitPrice { get; }
        UnitPriceElement SourceBaseUnitPrice { get; }
        Element<bool> IsMarketUnitPrice { get; }
        Element<bool> IsStandardUnitPrice { get; }
        Element<bool> IsNotSiteClosingCorrectionTarget { get; }
        BasicUnitPriceStackRoundSettingEntity RoundSetting { get; }
    }

    /// <summary>
    /// Extends the core with year, month, revision, category code, document, update date, locations
    /// and market site-closing coefficients.
    /// </summary>
    public interface IBasicUnitPriceStack : IBasicUnitPriceCore
    {
        BasicUnitPriceYearElement BasicUnitPriceYear { get; }
        BasicUnitPriceMonthElement BasicUnitPriceMonth { get; }
        BasicUnitPriceRevisionElement BasicUnitPriceRevision { get; }
        BasicUnitPriceCategoryCodeElement BasicUnitPriceCategoryCode { get; }
        DocumentElement Document { get; }
        UpdateDateElement UpdateDate { get; }
        BasicUnitPriceLocationEntity Locations { get; set; }
        IEnumerable<MarketUnitPriceSiteClosingCoefficientEntity> MarketUnitPriceSiteClosingCoefficients { get; }
        Element<bool> HasConvertibleUnits { get; }
    }

    public interface IClassificationStack : IBranchStack
    {
        IsLowerClassificationElement IsLowerClassification { get; }
        /// <summary>
        /// PDFSource is declared separately here, on IPriceTableStack, on
        /// IConstructionPackageDetailStack and on IUnknownStack, but not on IBaseStack. Code
        /// reading it from an arbitrary row has to test for each of these interfaces.
        /// </summary>
        IPDFSource PDFSource { get; }
    }

    public interface IPriceTableStack : IBranchStack
    {
        ConditionTree Condition { get; }
        IPDFSource PDFSource { get; }
        IsRootPriceTableElement IsRootPriceTable { get; }
        UpdateDateElement UpdateDate { get; }
        PriceTableLocationEntity Locations { get; }
        DocumentElement Document { get; }
        /// <summary>
        /// Holds a StackIdElement, the same element type as IBaseStack.StackId.
        /// </summary>
        StackIdElement ConditionLinkStackId { get; }
        IsConditionLinkSourceElement IsConditionLinkSource { get; }
    }

    /// <summary>
    /// Keeps the yardstick members apart from IPriceTableStack, so they can be implemented by
    /// something that is not a row. IMachineOperationStackCore has the same shape with its own
    /// round setting type.
    /// </summary>
    public interface IYardstickStackCore
    {
        PriceTableTypeElement PriceTableType { get; }
        YardstickStackRoundSettingEntity RoundSetting { get; }
    }

    /// <summary>
    /// Combines a price table row with the yardstick core and adds year, month, revision, the two
    /// category codes and the yardstick code.
    /// </summary>
    public interface IYardstickStack : IPriceTableStack, IYardstickStackCore
    {
        YardstickYearElement YardstickYear { get; }
        YardstickMonthElement YardstickMonth { get; }
        YardstickRevisionElement YardstickRevision { get; }
        YardstickOrdererCategoryCodeElement YardstickOrdererCategoryCode { get; }
        YardstickStandardCategoryCodeElement YardstickStandardCategoryCode { get; }
        YardstickCodeElement YardstickCode { get; }
    }

    public interface IMachineOperationStackCore
    {
        PriceTableTypeElement PriceTableType { get; }
        MachineOperationStackRoundSettingEntity RoundSetting { get; }
    }

    public interface IMachineOperationStack : IPriceTableStack, IMachineOperationStackCore
    {
        MachineOperationYearElement MachineOperationYear { get; }
        MachineOperationMonthElement MachineOperationMonth { get; }
        MachineOperationRevisionElement MachineOperationRevision { get; }
        MachineOperationOrdererCategoryCodeElement MachineOperationOrdererCategoryCode { get; }
        MachineOperationStandardCategoryCodeElement MachineOperationStandardCategoryCode { get; }
        MachineOperationCodeElement MachineOperationCode { get; }
    }

    /// <summary>
    /// Unlike the yardstick and machine operation cores, this core has a sequence of round setting
    /// entities and a formula address, and no PriceTableType.
    /// </summary>
    public interface IConstructionPackageStackCore
    {
        IEnumerable<ConstructionPackageDetailsStackRoundSettingEntity> RoundSettings { get; }
        Privizo.Core.Entities.Master.ConstructionPackages.ConstructionPackageFormulaAddressEntity ConstructionPackageFormulaAddress { get; }
    }

    public interface IConstructionPackageStack : IPriceTableStack, IConstructionPackageStackCore
    {
        ConstructionPackageYearElement ConstructionPackageYear { get; }
        ConstructionPackageMonthElement ConstructionPackageMonth { get; }
        ConstructionPackageRevisionElement ConstructionPackageRevision { get; }
        ConstructionPackageOrdererCategoryCodeElement ConstructionPackageOrdererCategoryCode { get; }
        ConstructionPackageStandardCategoryCodeElement ConstructionPackageStandardCategoryCode { get; }
        ConstructionPackageCodeElement ConstructionPackageCode { get; }
    }

    /// <summary>
    /// Extends IBaseStack only, not IStack. RegistrationInheritence therefore passes over these
    /// rows, and the members below are reachable only through these interfaces.
    /// </summary>
    public interface IConstructionPackageDetailStack : IBaseStack
    {
        ConstructionPackageDetailTypeElement ConstructionPackageDetailType { get; }
        IPDFSource PDFSource { get; }
    }

    public interface IConstructionPackageDetailStandardUnitPriceStack : IConstructionPackageDetailStack
    {
        UnitPriceElement StandardUnitPrice { get; }
        RemarksElement Remarks { get; }
    }

    public interface IConstructionPackageDetailRateStack : IConstructionPackageDetailStack
    {
        RateElement ConstitutionRate { get; }
    }

    /// <summary>
    /// Redeclares DisplayCode, IsSuppliedGoodsTarget and ExpenseKindAggregates, which IStack also
    /// has. Because this interface does not extend IStack, code working through IStack never sees
    /// these members.
    /// </summary>
    public interface IConstructionPackageDetailEstimateAreaUnitPriceStack : IConstructionPackageDetailStack
    {
        DisplayCodeElement DisplayCode { get; }
        RateElement ConstitutionRate { get; }
        UnitPriceElement SourceStandardAreaUnitPrice { get; }
        UnitPriceElement StandardAreaUnitPrice { get; }
        UnitPriceElement SourceEstimateAreaUnitPrice { get; }
        UnitPriceElement EstimateAreaUnitPrice { get; }
        /// <summary>
        /// Called StackExpenseKindAggregates here, while IStack calls the same element type
        /// StackExpenseKindAggregateItems.
        /// </summary>
        IEnumerable<StackExpenseKindAggregateItemEntity> StackExpenseKindAggregates { get; set; }
        IEnumerable<ExpenseKindAggregateEntity> ExpenseKindAggregates { get; set; }
        bool IsSuppliedGoodsTarget { get; }
        FormulaElement FreeLoanMachineDisplayFormula { get; }
    }

    /// <summary>
    /// Uses the basic unit price element types for year, month, revision, category and code, but is
    /// not an IBasicUnitPriceStack.
    /// </summary>
    public interface ISystemUnitPriceStack : IStack
    {
        BasicUnitPriceYearElement BasicUnitPriceYear { get; }
        BasicUnitPriceMonthElement BasicUnitPriceMonth { get; }
        BasicUnitPriceRevisionElement BasicUnitPriceRevision { get; }
        BasicUnitPriceCategoryCodeElement BasicUnitPriceCategoryCode { get; }
        BasicUnitPriceCodeElement BasicUnitPriceCode { get; }
        BasicUnitPriceTypeElement BasicUnitPriceType { get; }
        UpdateDateElement UpdateDate { get; }
    }

    public interface ISystemUnitPriceCalculateStack : ISystemUnitPriceStack
    {
        SundryExpenseNumberElement SundryExpenseNumber { get; }
        RateElement Rate { get; }
    }

    /// <summary>
    /// Adds no members, so these rows can only be told apart from other
    /// ISystemUnitPriceCalculateStack rows by their type.
    /// </summary>
    public interface ISundryExpenseStack : ISystemUnitPriceCalculateStack
    {
    }

    public interface IUnknownStack : IStack
    {
        /// <summary>
        /// The candidates are IStack rows, while the unknown row is itself an IStack.
        /// </summary>
        IEnumerable<IStack> CandidateStacks { get; }
        IPDFSource PDFSource { get; }
    }

    /// <summary>
    /// Has a single member, None.
    /// </summary>
    public enum EnumPriceTableType
    {
        None,
    }
}
