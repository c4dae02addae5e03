/*
 * Rounding settings for one basic unit price. This is the only entity here with an explicit
 * constructor. The parameterless one leaves every property at its default. The other assigns all
 * thirteen of this class's properties and passes enabled, updateUserCode and updateTimestamp on to
 * CommonColumnDBEntity's constructor.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;
namespace Privizo.MariaDB.DBEntities
{
    public class BasicUnitPriceRoundSettingDBEntity : CommonColumnDBEntity
    {
        /// <summary>
        /// Leaves strings null and numbers zero. base() runs CommonColumnDBEntity's parameterless
        /// constructor.
        /// </summary>
        public BasicUnitPriceRoundSettingDBEntity() : base() {}
        /// <summary>
        /// The last three arguments are not stored here; they go to the base constructor. Many
        /// adjacent parameters are ints, so swapping two, such as yenStopLength and yenStopMethod,
        /// still compiles and silently stores the wrong values.
        /// </summary>
        public BasicUnitPriceRoundSettingDBEntity(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode,
            string basicUnitPriceCode,
            int isYenStop,
            int yenStopLength,
            int yenStopMethod,
            int isSignificantDigits,
            int significantDigitsLength,
            int significantDigitsMethod,
            int roundLength,
            int roundMethod,
            bool enabled,
            int updateUserCode,
            DateTime updateTimestamp
            ) : base(enabled,updateUserCode,updateTimestamp)
        {
            BasicUnitPriceYear = basicUnitPriceYear;
            BasicUnitPriceMonth = basicUnitPriceMonth;
            BasicUnitPriceRevision = basicUnitPriceRevision;
            BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode;
            BasicUnitPriceCode = basicUnitPriceCode;
            // The flag parameters are ints, not bools, so any int is stored as given; nothing here
            // limits them to 0 or 1.
            IsYenStop = isYenStop;
            YenStopLength = yenStopLength;
            YenStopMethod = yenStopMethod;
            IsSignificantDigits = isSignificantDigits;
            SignificantDigitsLength = significantDigitsLength;
            SignificantDigitsMethod = significantDigitsMethod;
            RoundLength = roundLength;
            RoundMethod = roundMethod;
        }

        public string BasicUnitPriceYear { get; set; }
        public string BasicUnitPriceMonth { get; set; }
        public short BasicUnitPriceRevision { get; set; }
        public string BasicUnitPriceCategoryCode { get; set; }
        public string BasicUnitPriceCode { get; set; }
        /// <summary>
        /// Settings come in three groups of ints: yen stop with a flag, a length and a method;
        /// significant digits with a flag, a length and a method; and rounding with only a length
        /// and a method.
        /// </summary>
        public int IsYenStop { get; set; }
        public int YenStopLength { get; set; }
        public int YenStopMethod { get; set; }
        public int IsSignificantDigits { get; set; }
        public int SignificantDigitsLength { get; set; }
        public int SignificantDigitsMethod { get; set; }
        public int RoundLength { get; set; }
        public int RoundMethod { get; set; }
    }
}
