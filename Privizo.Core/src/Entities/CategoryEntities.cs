/*
 * Keys of master data: a basic unit price category, a price table orderer category and standard
 * category, and the price year of a unit price kind.
 */
using Privizo.Core.Elements;

namespace Privizo.Core.Entities
{
    /// <summary>
    /// An immutable key of a basic unit price category made of year, month, revision and category
    /// code, compared by value so it can key dictionaries and sets.
    /// </summary>
    public class BasicUnitPriceCategoryEntity
    {
        public string BasicUnitPriceYear { get; }
        public string BasicUnitPriceMonth { get; }
        public short BasicUnitPriceRevision { get; }
        public string BasicUnitPriceCategoryCode { get; }

        /// <summary>
        /// Stores the arguments unchanged; null strings are kept and compare equal to other nulls.
        /// </summary>
        public BasicUnitPriceCategoryEntity(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode)
        {
            BasicUnitPriceYear = basicUnitPriceYear;
            BasicUnitPriceMonth = basicUnitPriceMonth;
            BasicUnitPriceRevision = basicUnitPriceRevision;
            BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode;
        }

        /// <summary>
        /// Accepts any BasicUnitPriceCategoryEntity, derived ones included, and compares strings
        /// ordinally: codes "A1" and "a1" differ, as do revisions 1 and 2.
        /// </summary>
        public override bool Equals(object obj) => obj is BasicUnitPriceCategoryEntity other && BasicUnitPriceYear == other.BasicUnitPriceYear
            && BasicUnitPriceMonth == other.BasicUnitPriceMonth && BasicUnitPriceRevision == other.BasicUnitPriceRevision && BasicUnitPriceCategoryCode == other.BasicUnitPriceCategoryCode;

        /// <summary>
        /// Hashes the same four fields as Equals through a value tuple, which accepts null strings.
        /// </summary>
        public override int GetHashCode() => (BasicUnitPriceYear, BasicUnitPriceMonth, BasicUnitPriceRevision, BasicUnitPriceCategoryCode).GetHashCode();
    }

    /// <summary>
    /// The key of a price table orderer category; StandardCategoryEntity extends it with a standard
    /// category code.
    /// </summary>
    public class OrdererCategoryEntity
    {
        public string Year { get; }
        public string Month { get; }
        public short Revision { get; }
        public string OrdererCategoryCode { get; }

        public OrdererCategoryEntity(string year, string month, short revision, string ordererCategoryCode)
        {
            Year = year;
            Month = month;
            Revision = revision;
            OrdererCategoryCode = ordererCategoryCode;
        }

        public override bool Equals(object obj) => obj is OrdererCategoryEntity other && Year == other.Year && Month == other.Month
            && Revision == other.Revision && OrdererCategoryCode == other.OrdererCategoryCode;

        public override int GetHashCode() => (Year, Month, Revision, OrdererCategoryCode).GetHashCode();
    }

    public class StandardCategoryEntity : OrdererCategoryEntity
    {
        public string StandardCategoryCode { get; }

        public StandardCategoryEntity(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
            : base(year, month, revision, ordererCategoryCode)
        {
            StandardCategoryCode = standardCategoryCode;
        }

        /// <summary>
        /// Delegates to OriginalPriceTableExtension.IsOriginalPriceTableStandard with this entity,
        /// which decides the answer.
        /// </summary>
        public bool IsOriginalPriceTableStandard() => Privizo.Core.StackData.OriginalPriceTableExtension.IsOriginalPriceTableStandard(this);

        /// <summary>
        /// Equal only when base.Equals matches the four inherited fields and the other object is
        /// also a StandardCategoryEntity with the same standard category code.
        /// </summary>
        public override bool Equals(object obj) => base.Equals(obj) && obj is StandardCategoryEntity other && StandardCategoryCode == other.StandardCategoryCode;

        /// <summary>
        /// Combines the base hash and the standard category code into one tuple hash, consistent
        /// with Equals.
        /// </summary>
        public override int GetHashCode() => (base.GetHashCode(), StandardCategoryCode).GetHashCode();
    }

    /// <summary>
    /// Adds a display name and a child flag, but neither takes part in Equals or GetHashCode, so
    /// two entries differing only in name are equal.
    /// </summary>
    public class StandardCategoryExtendedEntity : StandardCategoryEntity
    {
        public string StandardCategoryName { get; }
        public bool HasChild { get; }

        public StandardCategoryExtendedEntity(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode, string standardCategoryName, bool hasChild)
            : base(year, month, revision, ordererCategoryCode, standardCategoryCode)
        {
            StandardCategoryName = standardCategoryName;
            HasChild = hasChild;
        }
    }

    /// <summary>
    /// The year, month and revision of a unit price kind as element objects; with no Equals
    /// override, instances compare by reference.
    /// </summary>
    public class UnitPriceYearEntity
    {
        public UnitPriceYearElement UnitPriceKindYear { get; }
        public UnitPriceMonthElement UnitPriceKindMonth { get; }
        public UnitPriceRevisionElement UnitPriceKindRevision { get; }

        /// <summary>
        /// Json.NET builds this through the constructor, matching parameter names to JSON property
        /// names, because the properties have no setters.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public UnitPriceYearEntity(UnitPriceYearElement unitPriceKindYear, UnitPriceMonthElement unitPriceKindMonth, UnitPriceRevisionElement unitPriceKindRevision)
        {
            UnitPriceKindYear = unitPriceKindYear;
            UnitPriceKindMonth = unitPriceKindMonth;
            UnitPriceKindRevision = unitPriceKindRevision;
        }
    }
}
