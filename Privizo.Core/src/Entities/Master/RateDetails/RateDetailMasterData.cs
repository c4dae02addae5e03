/*
 * The rate details of basic unit prices: per amount band, the rate formula.
 */
using Privizo.Core.Elements;
using System.Collections.Generic;

namespace Privizo.Core.Entities.Master.RateDetails
{
    /// <summary>The rate of one amount band of a basic unit price.</summary>
    public class RateDetailItemEntity
    {
        /// <summary>
        /// Year, month, revision, category code and code name the basic unit price this band
        /// belongs to. These are the same five values that StandardUnitPrice.IsOf compares.
        /// </summary>
        public BasicUnitPriceYearElement BasicUnitPriceYear { get; }
        public BasicUnitPriceMonthElement BasicUnitPriceMonth { get; }
        public BasicUnitPriceRevisionElement BasicUnitPriceRevision { get; }
        public BasicUnitPriceCategoryCodeElement BasicUnitPriceCategoryCode { get; }
        public BasicUnitPriceCodeElement BasicUnitPriceCode { get; }
        public BasicUnitPriceSequenceElement BasicUnitPriceSequence { get; }
        public RateSequenceElement RateSequence { get; }
        public DisplayNameElement DisplayName { get; }
        /// <summary>
        /// MinimumValue and MaximumValue bound the band; nothing here checks that the minimum is
        /// below the maximum or that the bands of one price do not overlap.
        /// </summary>
        public RateDetailMinimumValueElement MinimumValue { get; }
        public RateDetailMaximumValueElement MaximumValue { get; }
        public RateDisplayNameElement RateDisplayName { get; }
        /// <summary>
        /// The formula is only stored; nothing in this class evaluates or checks it.
        /// </summary>
        public RateFormulaElement RateFormula { get; }

        [Newtonsoft.Json.JsonConstructor]
        public RateDetailItemEntity(BasicUnitPriceYearElement basicUnitPriceYear, BasicUnitPriceMonthElement basicUnitPriceMonth, BasicUnitPriceRevisionElement basicUnitPriceRevision, BasicUnitPriceCategoryCodeElement basicUnitPriceCategoryCode, BasicUnitPriceCodeElement basicUnitPriceCode, BasicUnitPriceSequenceElement basicUnitPriceSequence, RateSequenceElement rateSequence, DisplayNameElement displayName, RateDetailMinimumValueElement minimumValue, RateDetailMaximumValueElement maximumValue, RateDisplayNameElement rateDisplayName, RateFormulaElement rateFormula)
        {
            BasicUnitPriceYear = basicUnitPriceYear;
            BasicUnitPriceMonth = basicUnitPriceMonth;
            BasicUnitPriceRevision = basicUnitPriceRevision;
            BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode;
            BasicUnitPriceCode = basicUnitPriceCode;
            BasicUnitPriceSequence = basicUnitPriceSequence;
            RateSequence = rateSequence;
            DisplayName = displayName;
            MinimumValue = minimumValue;
            MaximumValue = maximumValue;
            RateDisplayName = rateDisplayName;
            RateFormula = rateFormula;
        }
    }

    public class RateDetailMasterData
    {
        /// <summary>
        /// No initial value is given, so this stays null until it is set or deserialized; check it
        /// for null before enumerating.
        /// </summary>
        public IEnumerable<RateDetailItemEntity> RateDetails { get; set; }
    }
}
