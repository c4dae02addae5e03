/*
 * The correction (補正) master of an estimate: the correction codes, the corrections of its
 * unit price kind, their values to choose from, their rounding, and the codes of the standard
 * unit price corrections.
 */
using Privizo.Core.Elements;
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Entities.Master.Corrections
{
    /// <summary>A correction code of the master.</summary>
    public class CorrectionCodeMaster
    {
        /// <summary>
        /// The code that ties a master row to the per-code rows below, each of which carries it as
        /// a CorrectionCodeElement.
        /// </summary>
        public string CorrectionCode { get; }
        public string CorrectionName { get; }
        public string CorrectionIconFileName { get; }
        /// <summary>
        /// These are plain enums here, while Correction wraps the same values in
        /// CorrectionTypeElement and CorrectionTargetElement.
        /// </summary>
        public CorrectionType CorrectionType { get; }
        public CorrectionTargetType CorrectionTargetType { get; }
        public string Remarks { get; }
        public bool CanNotPDFMatching { get; }
        public string CorrectionNameRegex { get; }
        public int PriorityOrder { get; }

        /// <summary>
        /// Newtonsoft.Json uses this constructor, matching JSON properties to parameters by name,
        /// because the properties have no setters.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public CorrectionCodeMaster(string correctionCode, string correctionName, string correctionIconFileName, CorrectionType correctionType, CorrectionTargetType correctionTargetType, string remarks, bool canNotPDFMatching, string correctionNameRegex, int priorityOrder)
        {
            CorrectionCode = correctionCode;
            CorrectionName = correctionName;
            CorrectionIconFileName = correctionIconFileName;
            CorrectionType = correctionType;
            CorrectionTargetType = correctionTargetType;
            Remarks = remarks;
            CanNotPDFMatching = canNotPDFMatching;
            CorrectionNameRegex = correctionNameRegex;
            PriorityOrder = priorityOrder;
        }
    }

    /// <summary>A correction that rows of the estimate can take.</summary>
    public class Correction
    {
        /// <summary>
        /// Unlike CorrectionCodeMaster, every value here is wrapped in an element type, and the
        /// class adds a display order, an origin and an alternative flag to the master's fields.
        /// </summary>
        public CorrectionCodeElement CorrectionCode { get; }
        public CorrectionNameElement CorrectionName { get; }
        public CorrectionIconFileNameElement CorrectionIconFileName { get; }
        public CorrectionTypeElement CorrectionType { get; }
        public CorrectionTargetElement CorrectionTarget { get; }
        public RemarksElement Remarks { get; }
        public CanNotPDFMatchingElement CanNotPDFMatching { get; }
        public CorrectionNameRegexElement CorrectionNameRegex { get; }
        public PriorityElement Priority { get; }
        public DisplayOrderElement DisplayOrder { get; }
        /// <summary>
        /// GetSpecificOriginCorrections filters on this element's Value, so a Correction whose
        /// CorrectionOrigin is null makes that filter throw.
        /// </summary>
        public ReadOnlyElement<CorrectionOriginType> CorrectionOrigin { get; }
        public IsAlternativeCorrectionElement IsAlternativeCorrection { get; }
        public PriorityOrderElement PriorityOrder { get; }

        [Newtonsoft.Json.JsonConstructor]
        public Correction(CorrectionCodeElement correctionCode, CorrectionNameElement correctionName, CorrectionIconFileNameElement correctionIconFileName, CorrectionTypeElement correctionType, CorrectionTargetElement correctionTarget, RemarksElement remarks, CanNotPDFMatchingElement canNotPDFMatching, CorrectionNameRegexElement correctionNameRegex, PriorityElement priority, DisplayOrderElement displayOrder, ReadOnlyElement<CorrectionOriginType> correctionOrigin, IsAlternativeCorrectionElement isAlternativeCorrection, PriorityOrderElement priorityOrder)
        {
            CorrectionCode = correctionCode;
            CorrectionName = correctionName;
            CorrectionIconFileName = correctionIconFileName;
            CorrectionType = correctionType;
            CorrectionTarget = correctionTarget;
            Remarks = remarks;
            CanNotPDFMatching = canNotPDFMatching;
            CorrectionNameRegex = correctionNameRegex;
            Priority = priority;
            DisplayOrder = displayOrder;
            CorrectionOrigin = correctionOrigin;
            IsAlternativeCorrection = isAlternativeCorrection;
            PriorityOrder = priorityOrder;
        }
    }

    /// <summary>A basic unit price type a correction applies to.</summary>
    public class CorrectionTargetBasicUnitPriceTypeValue
    {
        /// <summary>
        /// Links the row to a correction by code; nothing here checks that the code exists among
        /// CorrectionCodes.
        /// </summary>
        public CorrectionCodeElement CorrectionCode { get; }
        public TargetBasicUnitPriceTypeSequenceElement TargetBasicUnitPriceTypeSequence { get; }
        /// <summary>
        /// An element over BasicUnitPriceType;
        /// CorrectionMasterData.CorrectionTargetBasicUnitPriceTypeValues gathers these rows for all
        /// corrections in a single list.
        /// </summary>
        public BasicUnitPriceTypeElement TargetBasicUnitPriceType { get; }

        [Newtonsoft.Json.JsonConstructor]
        public CorrectionTargetBasicUnitPriceTypeValue(CorrectionCodeElement correctionCode, TargetBasicUnitPriceTypeSequenceElement targetBasicUnitPriceTypeSequence, BasicUnitPriceTypeElement targetBasicUnitPriceType)
        {
            CorrectionCode = correctionCode;
            TargetBasicUnitPriceTypeSequence = targetBasicUnitPriceTypeSequence;
            TargetBasicUnitPriceType = targetBasicUnitPriceType;
        }
    }

    /// <summary>The codes of the standard unit price corrections (night, heavy snow, time constraint).</summary>
    public class StandardUnitPriceCorrectionCode
    {
        public ReadOnlyElement<string> NightCorrectionCode { get; }
        public ReadOnlyElement<string> SnowCorrectionCode { get; }
        public ReadOnlyElement<string> TimeConstraintCorrectionCode { get; }

        [Newtonsoft.Json.JsonConstructor]
        public StandardUnitPriceCorrectionCode(ReadOnlyElement<string> nightCorrectionCode, ReadOnlyElement<string> snowCorrectionCode, ReadOnlyElement<string> timeConstraintCorrectionCode)
        {
            // The three codes are stored as given; nothing here checks them against
            // CorrectionCodes.
            NightCorrectionCode = nightCorrectionCode;
            SnowCorrectionCode = snowCorrectionCode;
            TimeConstraintCorrectionCode = timeConstraintCorrectionCode;
        }
    }

    /// <summary>The fixed value of a constant correction.</summary>
    public class CorrectionConstantValue
    {
        public CorrectionCodeElement CorrectionCode { get; }
        public ConstantValueElement ConstantValue { get; }

        [Newtonsoft.Json.JsonConstructor]
        public CorrectionConstantValue(CorrectionCodeElement correctionCode, ConstantValueElement constantValue)
        {
            CorrectionCode = correctionCode;
            ConstantValue = constantValue;
        }
    }

    /// <summary>How an input correction is entered.</summary>
    public class CorrectionInputValue
    {
        public CorrectionCodeElement CorrectionCode { get; }
        public DefaultInputValueElement DefaultInputValue { get; }
        public PlaceHolderValueElement PlaceHolderValue { get; }
        public InputCheckFormulaElement InputCheckFormula { get; }

        [Newtonsoft.Json.JsonConstructor]
        public CorrectionInputValue(CorrectionCodeElement correctionCode, DefaultInputValueElement defaultInputValue, PlaceHolderValueElement placeHolderValue, InputCheckFormulaElement inputCheckFormula)
        {
            CorrectionCode = correctionCode;
            DefaultInputValue = defaultInputValue;
            PlaceHolderValue = placeHolderValue;
            InputCheckFormula = inputCheckFormula;
        }
    }

    /// <summary>A value a selection correction offers.</summary>
    public class CorrectionSelectionValue
    {
        public CorrectionCodeElement CorrectionCode { get; }
        /// <summary>
        /// SelectionSequence and DisplayOrder are held apart, so the order in which values are
        /// shown need not follow their sequence; nothing here sorts them.
        /// </summary>
        public SelectionSequenceElement SelectionSequence { get; }
        public SelectionValueElement SelectionValue { get; }
        public SelectionDisplayValueElement SelectionDisplayValue { get; }
        public SelectionIconFileNameElement SelectionIconFileName { get; }
        public DisplayOrderElement DisplayOrder { get; }

        [Newtonsoft.Json.JsonConstructor]
        public CorrectionSelectionValue(CorrectionCodeElement correctionCode, SelectionSequenceElement selectionSequence, SelectionValueElement selectionValue, SelectionDisplayValueElement selectionDisplayValue, SelectionIconFileNameElement selectionIconFileName, DisplayOrderElement displayOrder)
        {
            CorrectionCode = correctionCode;
            SelectionSequence = selectionSequence;
            SelectionValue = selectionValue;
            SelectionDisplayValue = selectionDisplayValue;
            SelectionIconFileName = selectionIconFileName;
            DisplayOrder = displayOrder;
        }
    }

    /// <summary>A cell of a table correction.</summary>
    public class CorrectionTableSelectionValue
    {
        public CorrectionCodeElement CorrectionCode { get; }
        /// <summary>
        /// One row per cell, linked to its correction by code; nothing here groups or orders the
        /// cells of a table.
        /// </summary>
        public CellElement Cell { get; }
        public CellTypeElement CellType { get; }
        public CellValueElement CellValue { get; }
        /// <summary>
        /// Shares SelectionIconFileNameElement with the icon of CorrectionSelectionValue.
        /// </summary>
        public SelectionIconFileNameElement CellIconFileName { get; }

        [Newtonsoft.Json.JsonConstructor]
        public CorrectionTableSelectionValue(CorrectionCodeElement correctionCode, CellElement cell, CellTypeElement cellType, CellValueElement cellValue, SelectionIconFileNameElement cellIconFileName)
        {
            CorrectionCode = correctionCode;
            Cell = cell;
            CellType = cellType;
            CellValue = cellValue;
            CellIconFileName = cellIconFileName;
        }
    }

    /// <summary>The rounding a correction imposes on the value it corrects.</summary>
    public class CorrectionRoundSetting
    {
        /// <summary>
        /// One rounding row per correction code; ToString reads the Value of each of the eight
        /// other elements, so all of them must be set before it is called, and
        /// PriceRoundSettingEntity.ToRoundFormula turns them into a round formula string.
        /// </summary>
        public CorrectionCodeElement CorrectionCode { get; }
        public IsYenStopElement IsYenStop { get; }
        /// <summary>
        /// Yen stop, significant digits and plain rounding each have a length and a method;
        /// ToString passes all three groups, together with the two flags, to ToRoundFormula in this
        /// order.
        /// </summary>
        public YenStopLengthElement YenStopLength { get; }
        public YenStopMethodElement YenStopMethod { get; }
        public IsSignificantDigitsElement IsSignificantDigits { get; }
        public SignificantDigitsLengthElement SignificantDigitsLength { get; }
        public SignificantDigitsMethodElement SignificantDigitsMethod { get; }
        public RoundLengthElement RoundLength { get; }
        public RoundMethodElement RoundMethod { get; }

        [Newtonsoft.Json.JsonConstructor]
        public CorrectionRoundSetting(CorrectionCodeElement correctionCode, IsYenStopElement isYenStop, YenStopLengthElement yenStopLength, YenStopMethodElement yenStopMethod, IsSignificantDigitsElement isSignificantDigits, SignificantDigitsLengthElement significantDigitsLength, SignificantDigitsMethodElement significantDigitsMethod, RoundLengthElement roundLength, RoundMethodElement roundMethod)
        {
            CorrectionCode = correctionCode;
            IsYenStop = isYenStop;
            YenStopLength = yenStopLength;
            YenStopMethod = yenStopMethod;
            IsSignificantDigits = isSignificantDigits;
            SignificantDigitsLength = significantDigitsLength;
            SignificantDigitsMethod = significantDigitsMethod;
            RoundLength = roundLength;
            RoundMethod = roundMethod;
        }

        /// <summary>The rounding as a round formula.</summary>
        public override string ToString() => PriceRoundSettingEntity.ToRoundFormula(IsYenStop.Value, YenStopLength.Value, YenStopMethod.Value,
            IsSignificantDigits.Value, SignificantDigitsLength.Value, SignificantDigitsMethod.Value, RoundLength.Value, RoundMethod.Value);
    }

    /// <summary>A site-closing correction of basic unit prices of one type.</summary>
    public class SiteClosingBasicUnitPriceCorrection
    {
        /// <summary>
        /// Plain values rather than elements, unlike the correction rows above.
        /// </summary>
        public short SiteClosingSection { get; }
        public short CorrectionKindSequence { get; }
        /// <summary>
        /// A BasicUnitPriceType used directly, where CorrectionTargetBasicUnitPriceTypeValue wraps
        /// the type in an element.
        /// </summary>
        public BasicUnitPriceType TargetBasicUnitPriceType { get; }
        public string CorrectionDisplayName { get; }
        public string CorrectionIconFileName { get; }
        /// <summary>
        /// Stored as the enum, although the constructor takes an int.
        /// </summary>
        public CorrectionTargetType CorrectionTarget { get; }
        /// <summary>
        /// A round formula kept as a single string, not split into elements as in
        /// CorrectionRoundSetting.
        /// </summary>
        public string UnitPriceRoundFormula { get; }
        public string CorrectionCode { get; }

        [Newtonsoft.Json.JsonConstructor]
        public SiteClosingBasicUnitPriceCorrection(short siteClosingSection, short correctionKindSequence, BasicUnitPriceType targetBasicUnitPriceType, string correctionDisplayName, string correctionIconFileName, int correctionTarget, string unitPriceRoundFormula, string correctionCode)
        {
            SiteClosingSection = siteClosingSection;
            CorrectionKindSequence = correctionKindSequence;
            TargetBasicUnitPriceType = targetBasicUnitPriceType;
            CorrectionDisplayName = correctionDisplayName;
            CorrectionIconFileName = correctionIconFileName;
            // The cast accepts any int without checking it against the enum's members: 2 becomes
            // (CorrectionTargetType)2 whether or not a member has that value.
            CorrectionTarget = (CorrectionTargetType)correctionTarget;
            UnitPriceRoundFormula = unitPriceRoundFormula;
            CorrectionCode = correctionCode;
        }
    }

    /// <summary>A site-closing correction of the expenses, as a formula parameter.</summary>
    public class SiteClosingExpenseCorrection
    {
        /// <summary>
        /// Section and kind sequence as in SiteClosingBasicUnitPriceCorrection, but the correction
        /// is carried as a formula parameter instead of a code.
        /// </summary>
        public short SiteClosingSection { get; }
        public short CorrectionKindSequence { get; }
        public string FormulaParameter { get; }

        [Newtonsoft.Json.JsonConstructor]
        public SiteClosingExpenseCorrection(short siteClosingSection, short correctionKindSequence, string formulaParameter)
        {
            SiteClosingSection = siteClosingSection;
            CorrectionKindSequence = correctionKindSequence;
            FormulaParameter = formulaParameter;
        }
    }

    /// <summary>
    /// Holds the correction lists of one estimate as they are set from outside; only some of them
    /// get a null-safe view.
    /// </summary>
    public class CorrectionMasterData
    {
        /// <summary>
        /// Can stay null; CorrectionCodes then yields an empty sequence, and it repeats the check
        /// on each read.
        /// </summary>
        public IEnumerable<CorrectionCodeMaster> SourceCorrectionCodes { get; set; }
        public IEnumerable<CorrectionCodeMaster> CorrectionCodes => SourceCorrectionCodes ?? Enumerable.Empty<CorrectionCodeMaster>();
        /// <summary>
        /// Starts empty, so reading it before it is set gives no rows, though null can still be
        /// assigned.
        /// </summary>
        public IEnumerable<CorrectionTargetBasicUnitPriceTypeValue> CorrectionTargetBasicUnitPriceTypeValues { get; set; } = Enumerable.Empty<CorrectionTargetBasicUnitPriceTypeValue>();
        public StandardUnitPriceCorrectionCode SourceStandardUnitPriceCorrectionCode { get; set; }
        /// <summary>
        /// Returns the source as it is, so it stays null until
        /// SourceStandardUnitPriceCorrectionCode is set.
        /// </summary>
        public StandardUnitPriceCorrectionCode StandardUnitPriceCorrectionCode => SourceStandardUnitPriceCorrectionCode;
        /// <summary>
        /// May be null: GetSpecificOriginCorrections treats a missing list as empty.
        /// </summary>
        public IEnumerable<Correction> Corrections { get; set; }
        /// <summary>
        /// This list and the four after it have no default and no fallback, so they read as null
        /// until set.
        /// </summary>
        public IEnumerable<CorrectionConstantValue> CorrectionConstantValues { get; set; }
        public IEnumerable<CorrectionInputValue> CorrectionInputValues { get; set; }
        public IEnumerable<CorrectionSelectionValue> CorrectionSelectionValues { get; set; }
        public IEnumerable<CorrectionTableSelectionValue> CorrectionTableSelectionValues { get; set; }
        public IEnumerable<CorrectionRoundSetting> CorrectionRoundSettings { get; set; }

        /// <summary>The corrections from the master itself.</summary>
        public IEnumerable<Correction> NormalTypeCorrections => GetSpecificOriginCorrections(CorrectionOriginType.Normal);

        /// <summary>The site-closing corrections of basic unit prices.</summary>
        public IEnumerable<Correction> NormalSiteClosingCorrections => GetSpecificOriginCorrections(CorrectionOriginType.SiteClosingCorrectionForBasicUnitPrice);

        /// <summary>
        /// Filters Corrections by origin, keeps their order, and returns a new array on every call,
        /// so NormalTypeCorrections and NormalSiteClosingCorrections are recomputed at each read;
        /// for origins Normal, SiteClosingCorrectionForBasicUnitPrice and Normal,
        /// NormalTypeCorrections returns the first and the third.
        /// </summary>
        public IEnumerable<Correction> GetSpecificOriginCorrections(CorrectionOriginType origin)
            => (Corrections ?? Enumerable.Empty<Correction>()).Where(x => x.CorrectionOrigin.Value == origin).ToArray();
    }
}
