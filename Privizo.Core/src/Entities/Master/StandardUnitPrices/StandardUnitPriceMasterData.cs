/*
 * The standard unit prices (標準単価) of basic unit prices: per combination of the night, heavy
 * snow and time-constraint corrections and the site-closing accomplishment, a unit price.
 */
using Privizo.Core.Interfaces.Stack;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Entities.Master.StandardUnitPrices
{
    /// <summary>
    /// One unit price for one combination of correction states and accomplishment code. The first
    /// five fields name the basic unit price it belongs to, and IsOf compares exactly those.
    /// </summary>
    public class StandardUnitPrice
    {
        public string BasicUnitPriceYear { get; }
        public string BasicUnitPriceMonth { get; }
        public short BasicUnitPriceRevision { get; }
        public string BasicUnitPriceCategoryCode { get; }
        public string BasicUnitPriceCode { get; }
        public short StandardUnitPriceSequence { get; }
        public short NightCorrectionState { get; }
        public short SnowCorrectionState { get; }
        public short TimeConstraintCorrectionState { get; }
        public string AccomplishCode { get; }
        public decimal UnitPrice { get; }
        public string Document { get; }

        [Newtonsoft.Json.JsonConstructor]
        public StandardUnitPrice(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode, string basicUnitPriceCode,
            short standardUnitPriceSequence, short nightCorrectionState, short snowCorrectionState, short timeConstraintCorrectionState, string accomplishCode, decimal unitPrice, string document)
        {
            BasicUnitPriceYear = basicUnitPriceYear;
            BasicUnitPriceMonth = basicUnitPriceMonth;
            BasicUnitPriceRevision = basicUnitPriceRevision;
            BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode;
            BasicUnitPriceCode = basicUnitPriceCode;
            StandardUnitPriceSequence = standardUnitPriceSequence;
            NightCorrectionState = nightCorrectionState;
            SnowCorrectionState = snowCorrectionState;
            TimeConstraintCorrectionState = timeConstraintCorrectionState;
            // A missing accomplishment code is stored as an empty string, so AccomplishCode is
            // never null when compared.
            AccomplishCode = accomplishCode ?? string.Empty;
            UnitPrice = unitPrice;
            Document = document;
        }

        /// <summary>
        /// C# string equality is ordinal, so codes must match exactly, including case.
        /// StandardUnitPriceSequence, the three states and the accomplishment code are ignored, so
        /// IsOf accepts every price of one basic unit price.
        /// </summary>
        internal bool IsOf(IBasicUnitPriceStack stack) => BasicUnitPriceYear == stack.BasicUnitPriceYear.Value && BasicUnitPriceMonth == stack.BasicUnitPriceMonth.Value
            && BasicUnitPriceRevision == stack.BasicUnitPriceRevision.Value && BasicUnitPriceCategoryCode == stack.BasicUnitPriceCategoryCode.Value && BasicUnitPriceCode == stack.BasicUnitPriceCode.Value;
    }

    public class StandardUnitPriceMasterData
    {
        /// <summary>
        /// Starts empty and has a public setter, so a deserialized estimate brings back the prices
        /// already kept.
        /// </summary>
        public List<StandardUnitPrice> StandardUnitPrices { get; set; } = new List<StandardUnitPrice>();

        /// <summary>Keeps the standard unit prices of a basic unit price row read from its database, once, and returns them.</summary>
        public IEnumerable<StandardUnitPrice> Create(IBasicUnitPriceStack stack, IEnumerable<StandardUnitPriceDBEntity> dbEntities)
        {
            // If any prices are already kept for this stack, they are returned and dbEntities is
            // not read. A second call for the same basic unit price therefore neither duplicates
            // rows nor refreshes them from the database.
            var existing = Get(stack);
            if (existing.Any())
            {
                return existing;
            }
            // Year, month, revision and category come from the stack, but the code comes from each
            // database row, so Get finds these rows again only where a row's BasicUnitPriceCode
            // equals the stack's. ToArray runs the projection once, so the objects added to the
            // list are the same ones returned.
            var created = dbEntities.Select(x => new StandardUnitPrice(stack.BasicUnitPriceYear.Value, stack.BasicUnitPriceMonth.Value, stack.BasicUnitPriceRevision.Value,
                stack.BasicUnitPriceCategoryCode.Value, x.BasicUnitPriceCode, x.StandardUnitPriceSequence, x.NightCorrectionState, x.SnowCorrectionState,
                x.TimeConstraintCorrectionState, x.AccomplishCode, x.UnitPrice, x.Document)).ToArray();
            StandardUnitPrices.AddRange(created);
            return created;
        }

        /// <summary>
        /// Returns a new array each time, empty when nothing matches; adding to the array does not
        /// change StandardUnitPrices.
        /// </summary>
        public IEnumerable<StandardUnitPrice> Get(IBasicUnitPriceStack stack) => StandardUnitPrices.Where(x => x.IsOf(stack)).ToArray();
    }
}
