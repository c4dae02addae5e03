/*
 * The basic unit price aggregate categories: all of them, those of each basic unit price
 * category, those of the user's own basic unit prices, and the default ones.
 */
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Entities.Master.BasicUnitPriceAggregates
{
    /// <summary>An aggregate category.</summary>
    public class BasicUnitPriceAggregateItemEntity
    {
        /// <summary>
        /// The key of a category: the comparer falls back on it when display orders tie, and
        /// OriginalBasicUnitPriceAggregates keeps a category only when an entry of
        /// SourceOriginalBasicUnitPricesToAggregates carries an equal code.
        /// </summary>
        public string BasicUnitPriceAggregateCategoryCode { get; }
        public string BasicUnitPriceAggregateCategoryName { get; }
        public BasicUnitPriceType BasicUnitPriceType { get; }
        /// <summary>
        /// The first sort key of BasicUnitPriceAggregateItemComparer; being a long, it orders
        /// numerically, so 2 comes before 10.
        /// </summary>
        public long DisplayOrder { get; }

        /// <summary>
        /// Newtonsoft.Json builds the entity through this constructor, matching JSON properties to
        /// its parameters by name, because the get-only properties cannot be set after
        /// construction.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public BasicUnitPriceAggregateItemEntity(string basicUnitPriceAggregateCategoryCode, string basicUnitPriceAggregateCategoryName, BasicUnitPriceType basicUnitPriceType, long displayOrder)
        {
            BasicUnitPriceAggregateCategoryCode = basicUnitPriceAggregateCategoryCode;
            BasicUnitPriceAggregateCategoryName = basicUnitPriceAggregateCategoryName;
            BasicUnitPriceType = basicUnitPriceType;
            DisplayOrder = displayOrder;
        }
    }

    /// <summary>An aggregate category the user's own basic unit prices may take.</summary>
    public class OriginalBasicUnitPriceAggregateItemEntity
    {
        public string BasicUnitPriceAggregateCategoryCode { get; }
        /// <summary>
        /// DefaultOriginalBasicUnitPriceAggregateCategoryCode takes the code of the first entry
        /// with true, in source order, and ignores any later true entries; with no true entry it is
        /// null.
        /// </summary>
        public bool DefaultSetting { get; }
        public long DisplayOrder { get; }

        [Newtonsoft.Json.JsonConstructor]
        public OriginalBasicUnitPriceAggregateItemEntity(string basicUnitPriceAggregateCategoryCode, bool defaultSetting, long displayOrder)
        {
            BasicUnitPriceAggregateCategoryCode = basicUnitPriceAggregateCategoryCode;
            DefaultSetting = defaultSetting;
            DisplayOrder = displayOrder;
        }
    }

    /// <summary>The aggregate categories of one basic unit price category.</summary>
    public class BasicUnitPriceAggregateCodeGroupEntity
    {
        public string BasicUnitPriceYear { get; }
        public string BasicUnitPriceMonth { get; }
        public short BasicUnitPriceRevision { get; }
        public string BasicUnitPriceCategoryCode { get; }
        /// <summary>
        /// Kept as the reference passed in, without a ToArray, so a deferred query handed in here
        /// runs again on each enumeration.
        /// </summary>
        public IEnumerable<string> BasicUnitPriceAggregateCategoryCodes { get; }

        [Newtonsoft.Json.JsonConstructor]
        public BasicUnitPriceAggregateCodeGroupEntity(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode, IEnumerable<string> basicUnitPriceAggregateCategoryCodes)
        {
            BasicUnitPriceYear = basicUnitPriceYear;
            BasicUnitPriceMonth = basicUnitPriceMonth;
            BasicUnitPriceRevision = basicUnitPriceRevision;
            BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode;
            BasicUnitPriceAggregateCategoryCodes = basicUnitPriceAggregateCategoryCodes;
        }
    }

    /// <summary>Orders aggregate categories by display order, then code.</summary>
    public class BasicUnitPriceAggregateItemComparer : IComparer<BasicUnitPriceAggregateItemEntity>
    {
        public int Compare(BasicUnitPriceAggregateItemEntity x, BasicUnitPriceAggregateItemEntity y)
        {
            // Display order decides first: for example, 1 against 3 gives a negative result
            // whatever the codes are.
            var order = x.DisplayOrder.CompareTo(y.DisplayOrder);
            // Codes decide only when display orders are equal, and they compare by char values:
            // with order 1 for both, "A01" sorts before "B01", and "Z" sorts before "a".
            return order != 0 ? order : string.CompareOrdinal(x.BasicUnitPriceAggregateCategoryCode, y.BasicUnitPriceAggregateCategoryCode);
        }
    }

    /// <summary>
    /// Holds the aggregate lists as they are set through the Source properties, and exposes views
    /// that read a list left unset as empty.
    /// </summary>
    public class BasicUnitPriceAggregateMasterData
    {
        public IEnumerable<BasicUnitPriceAggregateItemEntity> SourceBasicUnitPriceAggregates { get; set; }
        /// <summary>
        /// This list can stay null; each read of OriginalBasicUnitPriceAggregates then scans it
        /// once per category and returns a new array, and an entry whose code matches no category
        /// adds nothing.
        /// </summary>
        public IEnumerable<OriginalBasicUnitPriceAggregateItemEntity> SourceOriginalBasicUnitPricesToAggregates { get; set; }
        public IEnumerable<BasicUnitPriceAggregateCodeGroupEntity> SourceBasicUnitPriceAggregateCodeGroups { get; set; }
        /// <summary>
        /// There is no fallback here: DefaultBasicUnitPriceAggregateCategoryCode returns this value
        /// as it is, null included.
        /// </summary>
        public string SourceDefaultBasicUnitPriceAggregateCategoryCode { get; set; }
        /// <summary>
        /// Starts empty, so a read before any assignment yields no codes, though null can still be
        /// assigned afterwards.
        /// </summary>
        public IEnumerable<string> BasicUnitPriceAggregateCodes { get; set; } = Enumerable.Empty<string>();

        /// <summary>
        /// The null check runs again on each read, so assigning the source later changes what this
        /// returns.
        /// </summary>
        public IEnumerable<BasicUnitPriceAggregateItemEntity> BasicUnitPriceAggregates => SourceBasicUnitPriceAggregates ?? Enumerable.Empty<BasicUnitPriceAggregateItemEntity>();
        public IEnumerable<BasicUnitPriceAggregateCodeGroupEntity> BasicUnitPriceAggregateCodeGroups => SourceBasicUnitPriceAggregateCodeGroups ?? Enumerable.Empty<BasicUnitPriceAggregateCodeGroupEntity>();

        /// <summary>The aggregate categories the user's own basic unit prices may take.</summary>
        public IEnumerable<BasicUnitPriceAggregateItemEntity> OriginalBasicUnitPriceAggregates
            => BasicUnitPriceAggregates.Where(x => (SourceOriginalBasicUnitPricesToAggregates ?? Enumerable.Empty<OriginalBasicUnitPriceAggregateItemEntity>())
                .Any(y => y.BasicUnitPriceAggregateCategoryCode == x.BasicUnitPriceAggregateCategoryCode)).ToArray();

        public string DefaultBasicUnitPriceAggregateCategoryCode => SourceDefaultBasicUnitPriceAggregateCategoryCode;

        /// <summary>The category the user's own basic unit prices take when they name none.</summary>
        public string DefaultOriginalBasicUnitPriceAggregateCategoryCode
            => (SourceOriginalBasicUnitPricesToAggregates ?? Enumerable.Empty<OriginalBasicUnitPriceAggregateItemEntity>()).FirstOrDefault(x => x.DefaultSetting)?.BasicUnitPriceAggregateCategoryCode;
    }
}
