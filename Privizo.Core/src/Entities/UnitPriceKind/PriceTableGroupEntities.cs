/*
 * The price tables of one standard category (year, month, revision, orderer category, standard
 * category), as loaded by the price table data store: plain groups of price table codes, and
 * hierarchy groups that also hold the category tree the tables hang in.
 */
using Privizo.Core.StackData;
using Privizo.SQLite.DBEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Privizo.Core.Entities.UnitPriceKind
{
    /// <summary>An item of a price table group.</summary>
    public interface IPriceTableInformation
    {
    }

    /// <summary>A price table of a group: its code and the texts shown for it.</summary>
    public class PriceTableInformationEntity : IPriceTableInformation
    {
        public string Code { get; }
        public string DisplayCode { get; }
        public string Name { get; }
        public string NameKana { get; }
        public string NameAlias { get; }
        public string StandardName { get; }
        /// <summary>
        /// Yardstick and machine operation rows cast their stored number straight to the enum,
        /// which in C# keeps an undefined number rather than failing. Construction packages always
        /// get PriceTableType.Default.
        /// </summary>
        public Privizo.Types.PriceTableType PriceTableType { get; }
        /// <summary>
        /// For yardstick and machine operation rows this holds the row's UnitFormula text; for
        /// construction packages it holds their Unit.
        /// </summary>
        public string Unit { get; }
        public string Document { get; }
        public DateTime UpdateDate { get; }
        public DateTime StatementYearMonth { get; }
        public string Remarks { get; }
        public long DisplayOrder { get; }

        /// <summary>
        /// Private, so every instance comes from one of the three database row types below. The
        /// values are kept as given, nulls included.
        /// </summary>
        private PriceTableInformationEntity(string code, string displayCode, string name, string nameKana, string nameAlias, string standardName,
            Privizo.Types.PriceTableType priceTableType, string unit, string document, DateTime updateDate, DateTime statementYearMonth, string remarks, long displayOrder)
        {
            Code = code;
            DisplayCode = displayCode;
            Name = name;
            NameKana = nameKana;
            NameAlias = nameAlias;
            StandardName = standardName;
            PriceTableType = priceTableType;
            Unit = unit;
            Document = document;
            UpdateDate = updateDate;
            StatementYearMonth = statementYearMonth;
            Remarks = remarks;
            DisplayOrder = displayOrder;
        }

        /// <summary>A yardstick's unit is a formula; its text is shown as it stands.</summary>
        public PriceTableInformationEntity(YardstickDBEntity x) : this(x.YardstickCode, x.YardstickDisplayCode, x.YardstickName, x.YardstickNameKana, x.YardstickNameAlias,
            x.YardstickStandardName, (Privizo.Types.PriceTableType)x.PriceTableType, x.UnitFormula, x.Document, x.UpdateDate, x.StatementYearMonth, x.Remarks, x.DisplayOrder) { }

        /// <summary>
        /// Same mapping as the yardstick constructor, including the unit formula in Unit.
        /// </summary>
        public PriceTableInformationEntity(MachineOperationDBEntity x) : this(x.MachineOperationCode, x.MachineOperationDisplayCode, x.MachineOperationName, x.MachineOperationNameKana, x.MachineOperationNameAlias,
            x.MachineOperationStandardName, (Privizo.Types.PriceTableType)x.PriceTableType, x.UnitFormula, x.Document, x.UpdateDate, x.StatementYearMonth, x.Remarks, x.DisplayOrder) { }

        /// <summary>
        /// A construction package row supplies no price table type here, so it is set to Default,
        /// and its plain Unit column is used.
        /// </summary>
        public PriceTableInformationEntity(ConstructionPackageDBEntity x) : this(x.ConstructionPackageCode, x.ConstructionPackageDisplayCode, x.ConstructionPackageName, x.ConstructionPackageNameKana, x.ConstructionPackageNameAlias,
            x.ConstructionPackageStandardName, Privizo.Types.PriceTableType.Default, x.Unit, x.Document, x.UpdateDate, x.StatementYearMonth, x.Remarks, x.DisplayOrder) { }
    }

    /// <summary>
    /// Holds the keys of one standard category plus its tables. The three IsEqual methods compare a
    /// growing prefix of these keys against a StandardCategoryEntity.
    /// </summary>
    public class PriceTableGroupEntity
    {
        public string Year { get; }
        public string Month { get; }
        public short Revision { get; }
        public string OrdererCategoryCode { get; }
        public string StandardCategoryCode { get; }
        public IEnumerable<IPriceTableInformation> Items { get; }

        public PriceTableGroupEntity(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode, IEnumerable<IPriceTableInformation> items)
        {
            Year = year;
            Month = month;
            Revision = revision;
            OrdererCategoryCode = ordererCategoryCode;
            StandardCategoryCode = standardCategoryCode;
            // The items are copied into an array once, so later changes to the passed sequence
            // don't show. A null sequence throws ArgumentNullException here.
            Items = items.ToArray();
        }

        /// <summary>
        /// Year and month are compared as strings with ordinal equality, so values that differ only
        /// in padding or width count as different. A null category gives false.
        /// </summary>
        public bool IsEqualYear(StandardCategoryEntity category)
            => category != null && Year == category.Year && Month == category.Month && Revision == category.Revision;

        /// <summary>
        /// Adds the orderer category to the year, month and revision test. For example, equal year,
        /// month and revision but a different orderer category code gives false.
        /// </summary>
        public bool IsEqualOrdererCategory(StandardCategoryEntity category)
            => IsEqualYear(category) && OrdererCategoryCode == category.OrdererCategoryCode;

        /// <summary>
        /// All five keys must match, so this is true only for the group's own standard category.
        /// </summary>
        public bool IsEqualStandardCategory(StandardCategoryEntity category)
            => IsEqualOrdererCategory(category) && StandardCategoryCode == category.StandardCategoryCode;
    }

    /// <summary>
    /// Adds the category's names and display order to a group whose items are hierarchy entries.
    /// </summary>
    public class PriceTableHierarchyGroupEntity : PriceTableGroupEntity
    {
        public string OrdererCategoryName { get; }
        public string StandardCategoryName { get; }
        public long StandardCategoryDisplayOrder { get; }
        /// <summary>
        /// Items were built from the hierarchy items passed to the constructor, so the cast holds
        /// for each of them. The cast is lazy and runs again on each enumeration.
        /// </summary>
        public IEnumerable<PriceTableHierarchyInformationEntity> HierarchyItems => Items.Cast<PriceTableHierarchyInformationEntity>();

        public PriceTableHierarchyGroupEntity(string year, string month, short revision, string ordererCategoryCode, string ordererCategoryName,
            string standardCategoryCode, string standardCategoryName, long displayOrder, IEnumerable<PriceTableHierarchyInformationEntity> hierarchyItems)
            : base(year, month, revision, ordererCategoryCode, standardCategoryCode, hierarchyItems)
        {
            OrdererCategoryName = ordererCategoryName;
            StandardCategoryName = standardCategoryName;
            StandardCategoryDisplayOrder = displayOrder;
        }
    }

    /// <summary>Groups are the same when their standard categories are.</summary>
    public class PriceTableHierarchyGroupEqualityComparer : IEqualityComparer<PriceTableHierarchyGroupEntity>
    {
        /// <summary>
        /// Only the five keys count; names, display order and items are ignored, so two loads of
        /// the same category are one group.
        /// </summary>
        public bool Equals(PriceTableHierarchyGroupEntity x, PriceTableHierarchyGroupEntity y)
            => ReferenceEquals(x, y) || (x != null && y != null && x.Year == y.Year && x.Month == y.Month && x.Revision == y.Revision
               && x.OrdererCategoryCode == y.OrdererCategoryCode && x.StandardCategoryCode == y.StandardCategoryCode);

        /// <summary>
        /// Hashes the same five keys that Equals compares, so equal groups always share a hash.
        /// </summary>
        public int GetHashCode(PriceTableHierarchyGroupEntity obj)
            => (obj.Year, obj.Month, obj.Revision, obj.OrdererCategoryCode, obj.StandardCategoryCode).GetHashCode();
    }

    /// <summary>Headers are the same when they show the same price table of the same standard category.</summary>
    public class PriceTableHeaderEquilityComparer : IEqualityComparer<PriceTableHeaderEntity>
    {
        public bool Equals(PriceTableHeaderEntity x, PriceTableHeaderEntity y)
            => ReferenceEquals(x, y) || (x != null && y != null && x.Year == y.Year && x.Month == y.Month && x.Revision == y.Revision
               && x.OrdererCategoryCode == y.OrdererCategoryCode && x.StandardCategoryCode == y.StandardCategoryCode
               && x.ElementType == y.ElementType && x.PriceTableCode == y.PriceTableCode);

        /// <summary>
        /// ElementType is compared in Equals but left out of the hash. Headers that differ only in
        /// ElementType share a hash and are told apart by Equals, while equal headers still hash
        /// alike.
        /// </summary>
        public int GetHashCode(PriceTableHeaderEntity obj)
            => (obj.Year, obj.Month, obj.Revision, obj.OrdererCategoryCode, obj.StandardCategoryCode, obj.PriceTableCode).GetHashCode();
    }

    /// <summary>Finds the price table headers whose texts contain every word of a search.</summary>
    public class PriceTableSearcher
    {
        /// <summary>
        /// Kept as given and enumerated anew on each Search, so a lazy sequence is re-run every
        /// time.
        /// </summary>
        private readonly IEnumerable<PriceTableHeaderEntity> candidates;

        public PriceTableSearcher(IEnumerable<PriceTableHeaderEntity> candidates)
        {
            this.candidates = candidates;
        }

        public IEnumerable<PriceTableHeaderEntity> Search(string searchWord, CancellationToken token)
        {
            // Words are split on the ASCII space and the full-width space, with empty entries
            // dropped. A null or blank search gives no words, and All over no words is true, so
            // every candidate is returned.
            var words = (searchWord ?? string.Empty).Split(new[] { ' ', '　' }, StringSplitOptions.RemoveEmptyEntries);
            var result = new List<PriceTableHeaderEntity>();
            foreach (var candidate in candidates)
            {
                // Checked once per candidate. A cancel throws OperationCanceledException and the
                // partial list is dropped.
                token.ThrowIfCancellationRequested();
                // Null texts are left out, so a header missing a field can still match on the
                // others.
                var texts = new[] { candidate.DisplayCode, candidate.Name, candidate.StandardName, candidate.Unit }.Where(x => x != null).ToArray();
                // Each word must appear in at least one of the four texts, not all in the same
                // one. For example, "pump 10" matches a header whose Name holds "pump" and whose
                // StandardName holds "10". The test itself is done by
                // Utility.IsContainsIgnoreCaseWidthKana.
                if (words.All(word => texts.Any(text => Privizo.Common.Utility.Utility.IsContainsIgnoreCaseWidthKana(text, word))))
                {
                    result.Add(candidate);
                }
            }
            return result;
        }
    }
}
