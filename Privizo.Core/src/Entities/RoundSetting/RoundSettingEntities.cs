/*
 * The estimate's rounding rules, read from the round setting master for the orderer: per row kind
 * (classification headings, yardsticks and machine operations per price table type, construction
 * package items), for market unit prices, unit price corrections, and a few switches.
 */
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.RoundSetting;
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Entities.RoundSetting
{
    /// <summary>
    /// Holds every rounding rule an estimate uses, one part per row kind. Each property starts with
    /// its own new instance, so a freshly made object gives default rules everywhere, and its three
    /// lists are empty until filled.
    /// </summary>
    public class RoundSettingEntity
    {
        public OtherRoundSettingEntity Other { get; set; } = new OtherRoundSettingEntity();
        public ClassificationRoundSettingEntity Classification { get; set; } = new ClassificationRoundSettingEntity();
        /// <summary>
        /// The two lookup methods take the first entry of a price table type, so a later entry with
        /// the same type is never reached through them.
        /// </summary>
        public List<YardstickRoundSettingEntity> Yardsticks { get; set; } = new List<YardstickRoundSettingEntity>();
        public List<MachineOperationRoundSettingEntity> MachineOperations { get; set; } = new List<MachineOperationRoundSettingEntity>();
        /// <summary>
        /// Unlike the other two lists, this one has no lookup method.
        /// ConstructionPackageStackEntity turns a list of these rules into one detail rule per
        /// entry, in the same order.
        /// </summary>
        public List<ConstructionPackageRoundSettingEntity> ConstructionPackages { get; set; } = new List<ConstructionPackageRoundSettingEntity>();
        public MarketUnitPriceRoundSettingEntity MarketUnitPrice { get; set; } = new MarketUnitPriceRoundSettingEntity();
        public UnitPriceCorrectionRoundSettingEntity UnitPriceCorrection { get; set; } = new UnitPriceCorrectionRoundSettingEntity();

        /// <summary>
        /// The yardstick rules of the price table type; the default type's when it has none.
        /// </summary>
        public YardstickRoundSettingEntity GetYardstickRoundSetting(PriceTableType priceTableType)
            => Yardsticks.FirstOrDefault(x => x.PriceTableType == priceTableType)
               ?? Yardsticks.FirstOrDefault(x => x.PriceTableType == PriceTableType.Default)
               ?? new YardstickRoundSettingEntity { PriceTableType = priceTableType };

        /// <summary>
        /// Uses the same three-step choice as for yardsticks. Example: if only a Default entry
        /// exists and another type is asked for, the Default entry comes back and its
        /// PriceTableType still reads Default. With an empty list, a new entry with the asked type
        /// and default rules is returned; it is not added to the list, so each such call gives a
        /// different object.
        /// </summary>
        public MachineOperationRoundSettingEntity GetMachineOperationRoundSetting(PriceTableType priceTableType)
            => MachineOperations.FirstOrDefault(x => x.PriceTableType == priceTableType)
               ?? MachineOperations.FirstOrDefault(x => x.PriceTableType == PriceTableType.Default)
               ?? new MachineOperationRoundSettingEntity { PriceTableType = priceTableType };
    }

    /// <summary>
    /// Holds switches that are not tied to one row kind. Both flags and the plain bool start off,
    /// and MinusRoundDirection starts at 0.
    /// </summary>
    public class OtherRoundSettingEntity
    {
        public IsAddUp1YenElement IsAddUp1Yen { get; set; } = new IsAddUp1YenElement(false);
        public IsRateOnlyCalculationElement IsRateOnlyCalculation { get; set; } = new IsRateOnlyCalculationElement(false);
        /// <summary>
        /// This is a plain Element&lt;bool&gt;, unlike its neighbours, which have their own element
        /// types; it starts false.
        /// </summary>
        public Element<bool> IsEnableMultiSundryExpenseRound { get; set; } = new Element<bool>(false);
        public MinusRoundDirectionElement MinusRoundDirection { get; set; } = new MinusRoundDirectionElement(0);

        /// <summary>
        /// The process a sundry expense row gets: with rate-only calculation, a rate with rounding
        /// is computed as a plain rate.
        /// </summary>
        public SundryExpenseProcessType GetApplySundryExpenseProcessType(SundryExpenseProcessType processType)
            => IsRateOnlyCalculation.Value && processType == SundryExpenseProcessType.RateRound ? SundryExpenseProcessType.Rate : processType;
    }

    /// <summary>The rules of heading rows and of the rows of a branch.</summary>
    public abstract class CommonBranchRoundSettingEntity : ICommonBranchRoundSetting
    {
        /// <summary>
        /// Each of the five rules is its own new PriceRoundSettingEntity, so changing one leaves
        /// the others as they are unless the same object is assigned to two of them. Three rules
        /// are for title rows (unit price, sundry expense round, sundry expense rate round) and two
        /// are for detail rows (unit price and price).
        /// </summary>
        public PriceRoundSettingEntity TitleUnitPriceRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public PriceRoundSettingEntity TitleSundryExpenseRoundRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public PriceRoundSettingEntity TitleSundryExpenseRateRoundRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public PriceRoundSettingEntity DetailsUnitPriceRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public PriceRoundSettingEntity DetailsPriceRoundSetting { get; set; } = new PriceRoundSettingEntity();
    }

    /// <summary>
    /// Adds a divide level for direct construction cost and another for common temporary cost. For
    /// each of the two, it also adds the three title rules twice: once for levels less than the
    /// divide level and once for levels greater than it, twelve extra rules in all.
    /// </summary>
    public class ClassificationRoundSettingEntity : CommonBranchRoundSettingEntity
    {
        /// <summary>
        /// The switch starts false and both divide levels start at 0.
        /// </summary>
        public IsDivideLevelElement IsDivideLevel { get; set; } = new IsDivideLevelElement(false);
        public DivideLevelElement DirectConstructionCostDivideLevel { get; set; } = new DivideLevelElement(0);
        public DivideLevelElement CommonTemporaryCostDivideLevel { get; set; } = new DivideLevelElement(0);
        public PriceRoundSettingEntity DirectConstructionCostTitleUnitPriceLessThanDivideLevelRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public PriceRoundSettingEntity DirectConstructionCostTitleSundryExpenseRoundLessThanDivideLevelRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public PriceRoundSettingEntity DirectConstructionCostTitleSundryExpenseRateRoundLessThanDivideLevelRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public PriceRoundSettingEntity DirectConstructionCostTitleUnitPriceGreaterThanDivideLevelRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public PriceRoundSettingEntity DirectConstructionCostTitleSundryExpenseRoundGreaterThanDivideLevelRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public PriceRoundSettingEntity DirectConstructionCostTitleSundryExpenseRateRoundGreaterThanDivideLevelRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public PriceRoundSettingEntity CommonTemporaryCostTitleUnitPriceLessThanDivideLevelRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public PriceRoundSettingEntity CommonTemporaryCostTitleSundryExpenseRoundLessThanDivideLevelRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public PriceRoundSettingEntity CommonTemporaryCostTitleSundryExpenseRateRoundLessThanDivideLevelRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public PriceRoundSettingEntity CommonTemporaryCostTitleUnitPriceGreaterThanDivideLevelRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public PriceRoundSettingEntity CommonTemporaryCostTitleSundryExpenseRoundGreaterThanDivideLevelRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public PriceRoundSettingEntity CommonTemporaryCostTitleSundryExpenseRateRoundGreaterThanDivideLevelRoundSetting { get; set; } = new PriceRoundSettingEntity();
    }

    /// <summary>
    /// Inherits the five common rules and is found by its PriceTableType through
    /// RoundSettingEntity.GetYardstickRoundSetting. A new entity has the enum's zero value as its
    /// type until it is set.
    /// </summary>
    public class YardstickRoundSettingEntity : CommonBranchRoundSettingEntity
    {
        public PriceTableType PriceTableType { get; set; }
        /// <summary>
        /// The detail quantity rule starts with the formula "{0}", the same starting text that
        /// BranchStackEntity gives SurveyUnitPriceRoundFormula.
        /// </summary>
        public QuantityRoundSettingEntity DetailsQuantityRoundSetting { get; set; } = new QuantityRoundSettingEntity("{0}");
    }

    /// <summary>
    /// Keyed by price table type like the yardstick rules and found through
    /// GetMachineOperationRoundSetting. Instead of one detail quantity rule it has four (loss,
    /// labor cost, wear cost, other), each starting with "{0}".
    /// </summary>
    public class MachineOperationRoundSettingEntity : CommonBranchRoundSettingEntity
    {
        public PriceTableType PriceTableType { get; set; }
        public QuantityRoundSettingEntity DetailsQuantityLossRoundSetting { get; set; } = new QuantityRoundSettingEntity("{0}");
        public QuantityRoundSettingEntity DetailsQuantityLaborCostRoundSetting { get; set; } = new QuantityRoundSettingEntity("{0}");
        public QuantityRoundSettingEntity DetailsQuantityWearCostRoundSetting { get; set; } = new QuantityRoundSettingEntity("{0}");
        public QuantityRoundSettingEntity DetailsQuantityOtherRoundSetting { get; set; } = new QuantityRoundSettingEntity("{0}");
    }

    /// <summary>
    /// Both rules are get-only and set once by a constructor. The parameterless constructor gives a
    /// new price rule and a coefficient rule that starts with "{0}".
    /// </summary>
    public class MarketUnitPriceRoundSettingEntity
    {
        public PriceRoundSettingEntity UnitPriceRoundSetting { get; }
        public QuantityRoundSettingEntity CoefficientRoundSetting { get; }

        public MarketUnitPriceRoundSettingEntity() : this(new PriceRoundSettingEntity(), new QuantityRoundSettingEntity("{0}")) { }

        /// <summary>
        /// Newtonsoft.Json builds the object through this constructor when reading, matching its
        /// parameters to the saved properties by name. A parameter with no saved value arrives as
        /// null, not as the default instance the parameterless constructor would give.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public MarketUnitPriceRoundSettingEntity(PriceRoundSettingEntity unitPriceRoundSetting, QuantityRoundSettingEntity coefficientRoundSetting)
        {
            UnitPriceRoundSetting = unitPriceRoundSetting;
            CoefficientRoundSetting = coefficientRoundSetting;
        }
    }

    /// <summary>
    /// Holds the one price rule for unit price corrections. Like MarketUnitPriceRoundSettingEntity,
    /// the rule is fixed once the object is built.
    /// </summary>
    public class UnitPriceCorrectionRoundSettingEntity
    {
        public PriceRoundSettingEntity UnitPriceCorrectionRoundSetting { get; }

        public UnitPriceCorrectionRoundSettingEntity() : this(new PriceRoundSettingEntity()) { }

        /// <summary>
        /// Newtonsoft.Json uses this constructor when reading. Whatever rule it is handed, null
        /// included, becomes UnitPriceCorrectionRoundSetting as it is.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public UnitPriceCorrectionRoundSettingEntity(PriceRoundSettingEntity priceRoundSetting)
        {
            UnitPriceCorrectionRoundSetting = priceRoundSetting;
        }
    }
}
