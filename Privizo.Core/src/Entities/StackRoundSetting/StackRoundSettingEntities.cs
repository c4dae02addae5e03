/*
 * A row's own copies of the estimate's rounding rules. Each copy starts from the estimate's rule,
 * may be changed for the row alone, and is used when its IsIndividual flag is set.
 */
using Newtonsoft.Json;
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Interfaces.StackRoundSetting;

namespace Privizo.Core.Entities.StackRoundSetting
{
    /// <summary>
    /// Shared part of the classification, yardstick and machine operation row settings. It holds
    /// five price rules, each with its own IsIndividual flag, so each rule can follow either the
    /// estimate or the row on its own.
    /// </summary>
    public abstract class CommonBranchStackRoundSettingEntity : ICommonBranchStackRoundSetting
    {
        /// <summary>
        /// Each rule and flag starts as a fresh default object. A JSON read through the
        /// parameterless constructor only replaces what the data holds, so a missing property keeps
        /// this default.
        /// </summary>
        public PriceRoundSettingEntity TitleUnitPriceRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public PriceRoundSettingEntity TitleSundryExpenseRoundRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public PriceRoundSettingEntity TitleSundryExpenseRateRoundRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public PriceRoundSettingEntity DetailsUnitPriceRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public PriceRoundSettingEntity DetailsPriceRoundSetting { get; set; } = new PriceRoundSettingEntity();
        public IsIndividualRoundSettingElement IsIndividualRoundSettingTitleSundryExpenseRound { get; set; } = new IsIndividualRoundSettingElement(false);
        public IsIndividualRoundSettingElement IsIndividualRoundSettingTitleSundryExpenseRateRound { get; set; } = new IsIndividualRoundSettingElement(false);
        public IsIndividualRoundSettingElement IsIndividualRoundSettingDetailsUnitPrice { get; set; } = new IsIndividualRoundSettingElement(false);
        public IsIndividualRoundSettingElement IsIndividualRoundSettingDetailsPrice { get; set; } = new IsIndividualRoundSettingElement(false);
        public IsIndividualRoundSettingElement IsIndividualRoundSettingTitleUnitPrice { get; set; } = new IsIndividualRoundSettingElement(false);

        /// <summary>
        /// Used by the JSON constructors of the subclasses; every rule and flag keeps its default.
        /// </summary>
        protected CommonBranchStackRoundSettingEntity() { }

        /// <summary>
        /// Builds a row's copy from either the estimate's rule set or another row's copy. The five
        /// rules always go through Clone, but the flags are copied only when the source is itself a
        /// row setting.
        /// </summary>
        protected CommonBranchStackRoundSettingEntity(Privizo.Core.Interfaces.RoundSetting.ICommonBranchRoundSetting source)
        {
            TitleUnitPriceRoundSetting = source.TitleUnitPriceRoundSetting.Clone();
            TitleSundryExpenseRoundRoundSetting = source.TitleSundryExpenseRoundRoundSetting.Clone();
            TitleSundryExpenseRateRoundRoundSetting = source.TitleSundryExpenseRateRoundRoundSetting.Clone();
            DetailsUnitPriceRoundSetting = source.DetailsUnitPriceRoundSetting.Clone();
            DetailsPriceRoundSetting = source.DetailsPriceRoundSetting.Clone();
            // An estimate-level source has no flags, so they stay false and a new row follows the
            // estimate on every rule. A row-level source, which is the Clone path of the
            // subclasses, passes its flags on.
            if (source is ICommonBranchStackRoundSetting stackSource)
            {
                IsIndividualRoundSettingTitleSundryExpenseRound = stackSource.IsIndividualRoundSettingTitleSundryExpenseRound.Clone();
                IsIndividualRoundSettingTitleSundryExpenseRateRound = stackSource.IsIndividualRoundSettingTitleSundryExpenseRateRound.Clone();
                IsIndividualRoundSettingDetailsUnitPrice = stackSource.IsIndividualRoundSettingDetailsUnitPrice.Clone();
                IsIndividualRoundSettingDetailsPrice = stackSource.IsIndividualRoundSettingDetailsPrice.Clone();
                IsIndividualRoundSettingTitleUnitPrice = stackSource.IsIndividualRoundSettingTitleUnitPrice.Clone();
            }
        }
    }

    /// <summary>
    /// Adds nothing to the shared part; its settings are exactly the five common rules and flags.
    /// </summary>
    public class ClassificationStackRoundSettingEntity : CommonBranchStackRoundSettingEntity, ICloneable<ClassificationStackRoundSettingEntity>
    {
        [JsonConstructor]
        public ClassificationStackRoundSettingEntity() { }
        public ClassificationStackRoundSettingEntity(Privizo.Core.Interfaces.RoundSetting.ICommonBranchRoundSetting source) : base(source) { }
        /// <summary>
        /// Passing this takes the row-setting branch of the base constructor, so the copy keeps the
        /// flags as well as the rules.
        /// </summary>
        public ClassificationStackRoundSettingEntity Clone() => new ClassificationStackRoundSettingEntity(this);
    }

    public class YardstickStackRoundSettingEntity : CommonBranchStackRoundSettingEntity, ICloneable<YardstickStackRoundSettingEntity>
    {
        /// <summary>
        /// Quantity rule for details rows, with its own flag. The base constructor neither reads
        /// nor writes either of them, so the constructors below set them themselves.
        /// </summary>
        public QuantityRoundSettingEntity DetailsQuantityRoundSetting { get; set; } = new QuantityRoundSettingEntity("{0}");
        public IsIndividualRoundSettingElement IsIndividualRoundSettingDetailsQuantity { get; set; } = new IsIndividualRoundSettingElement(false);

        [JsonConstructor]
        public YardstickStackRoundSettingEntity() { }

        /// <summary>
        /// From the estimate's yardstick rules. The base copies the five common rules, then the
        /// quantity rule is cloned here, and IsIndividualRoundSettingDetailsQuantity keeps its
        /// false default.
        /// </summary>
        public YardstickStackRoundSettingEntity(YardstickRoundSettingEntity source) : base(source)
        {
            DetailsQuantityRoundSetting = source.DetailsQuantityRoundSetting.Clone();
        }

        /// <summary>
        /// Copy constructor behind Clone. The base copies only the five common flags, so the
        /// quantity flag is copied here, or a clone would lose it.
        /// </summary>
        private YardstickStackRoundSettingEntity(YardstickStackRoundSettingEntity source) : base(source)
        {
            DetailsQuantityRoundSetting = source.DetailsQuantityRoundSetting.Clone();
            IsIndividualRoundSettingDetailsQuantity = source.IsIndividualRoundSettingDetailsQuantity.Clone();
        }

        public YardstickStackRoundSettingEntity Clone() => new YardstickStackRoundSettingEntity(this);
    }

    public class MachineOperationStackRoundSettingEntity : CommonBranchStackRoundSettingEntity, ICloneable<MachineOperationStackRoundSettingEntity>
    {
        /// <summary>
        /// The four quantity rules share the single IsIndividualRoundSettingDetailsQuantity flag
        /// below, so they switch between estimate and row together.
        /// </summary>
        public QuantityRoundSettingEntity DetailsQuantityLossRoundSetting { get; set; } = new QuantityRoundSettingEntity("{0}");
        public QuantityRoundSettingEntity DetailsQuantityLaborCostRoundSetting { get; set; } = new QuantityRoundSettingEntity("{0}");
        public QuantityRoundSettingEntity DetailsQuantityWearCostRoundSetting { get; set; } = new QuantityRoundSettingEntity("{0}");
        public QuantityRoundSettingEntity DetailsQuantityOtherRoundSetting { get; set; } = new QuantityRoundSettingEntity("{0}");
        public IsIndividualRoundSettingElement IsIndividualRoundSettingDetailsQuantity { get; set; } = new IsIndividualRoundSettingElement(false);

        [JsonConstructor]
        public MachineOperationStackRoundSettingEntity() { }

        /// <summary>
        /// From the estimate's machine operation rules. The four quantity rules are cloned and the
        /// shared quantity flag stays false.
        /// </summary>
        public MachineOperationStackRoundSettingEntity(MachineOperationRoundSettingEntity source) : base(source)
        {
            DetailsQuantityLossRoundSetting = source.DetailsQuantityLossRoundSetting.Clone();
            DetailsQuantityLaborCostRoundSetting = source.DetailsQuantityLaborCostRoundSetting.Clone();
            DetailsQuantityWearCostRoundSetting = source.DetailsQuantityWearCostRoundSetting.Clone();
            DetailsQuantityOtherRoundSetting = source.DetailsQuantityOtherRoundSetting.Clone();
        }

        /// <summary>
        /// Copy constructor behind Clone. Besides the four rules it carries the shared quantity
        /// flag, which the base constructor doesn't touch.
        /// </summary>
        private MachineOperationStackRoundSettingEntity(MachineOperationStackRoundSettingEntity source) : base(source)
        {
            DetailsQuantityLossRoundSetting = source.DetailsQuantityLossRoundSetting.Clone();
            DetailsQuantityLaborCostRoundSetting = source.DetailsQuantityLaborCostRoundSetting.Clone();
            DetailsQuantityWearCostRoundSetting = source.DetailsQuantityWearCostRoundSetting.Clone();
            DetailsQuantityOtherRoundSetting = source.DetailsQuantityOtherRoundSetting.Clone();
            IsIndividualRoundSettingDetailsQuantity = source.IsIndividualRoundSettingDetailsQuantity.Clone();
        }

        public MachineOperationStackRoundSettingEntity Clone() => new MachineOperationStackRoundSettingEntity(this);
    }

    /// <summary>A basic unit price's own unit price rounding, from its master row.</summary>
    public class BasicUnitPriceStackRoundSettingEntity : ICloneable<BasicUnitPriceStackRoundSettingEntity>
    {
        /// <summary>
        /// Unlike the classes above, this one has no common base; it holds a single unit price rule
        /// and its flag.
        /// </summary>
        public IsIndividualRoundSettingElement IsIndividualRoundSettingUnitPrice { get; set; } = new IsIndividualRoundSettingElement(false);
        public PriceRoundSettingEntity UnitPriceRoundSetting { get; set; }

        /// <summary>
        /// Null arguments, such as a JSON read without these properties gives, become a false flag
        /// and a default rule. Neither property is null after construction.
        /// </summary>
        [JsonConstructor]
        private BasicUnitPriceStackRoundSettingEntity(IsIndividualRoundSettingElement isIndividualRoundSettingUnitPrice, PriceRoundSettingEntity unitPriceRoundSetting)
        {
            IsIndividualRoundSettingUnitPrice = isIndividualRoundSettingUnitPrice ?? new IsIndividualRoundSettingElement(false);
            UnitPriceRoundSetting = unitPriceRoundSetting ?? new PriceRoundSettingEntity();
        }

        /// <summary>
        /// Builds the rule from nullable integer columns of the master row, and each null becomes 0
        /// before it is wrapped. For example, isYenStop null and roundLength 2 give
        /// IsYenStopElement(0) and RoundLengthElement(2). Passing null for the flag makes it false.
        /// </summary>
        public BasicUnitPriceStackRoundSettingEntity(int? isYenStop, int? yenStopLength, int? yenStopMethod, int? isSignificantDigits, int? significantDigitsLength, int? significantDigitsMethod, int? roundLength, int? roundMethod)
            : this(null, new PriceRoundSettingEntity(new IsYenStopElement(isYenStop ?? 0), new YenStopLengthElement(yenStopLength ?? 0), new YenStopMethodElement(yenStopMethod ?? 0),
                new IsSignificantDigitsElement(isSignificantDigits ?? 0), new SignificantDigitsLengthElement(significantDigitsLength ?? 0), new SignificantDigitsMethodElement(significantDigitsMethod ?? 0),
                new RoundLengthElement(roundLength ?? 0), new RoundMethodElement(roundMethod ?? 0)))
        {
        }

        /// <summary>
        /// Both parts go through their own Clone, so the copy keeps the flag's value.
        /// </summary>
        public BasicUnitPriceStackRoundSettingEntity Clone() => new BasicUnitPriceStackRoundSettingEntity(IsIndividualRoundSettingUnitPrice.Clone(), UnitPriceRoundSetting.Clone());
    }
}
