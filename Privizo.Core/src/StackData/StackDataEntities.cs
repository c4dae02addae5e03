/*
 * What the price lists offer to the screens: items for the cross search, the keyword
 * completion, the PDF candidates and the unit price change candidates; the headers of price
 * tables with their place in the category tree; and the key of a price table.
 */
using Privizo.Core.Entities;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System;

namespace Privizo.Core.StackData
{
    /// <summary>
    /// PriceTableHeaderEntity below implements this. It gives the price table's display code, an
    /// always-empty DisplaySubCode and the table's name, or empty strings when it has no price
    /// table data.
    /// </summary>
    public interface IPDFCandidate
    {
        string DisplayCode { get; }
        string DisplaySubCode { get; }
        string Name { get; }
    }

    /// <summary>A candidate for a row when the unit price kinds change; it is found as a document's candidates are.</summary>
    public interface IUnitPriceChangeCandidate : IPDFCandidate
    {
        /// <summary>
        /// For a PriceTableHeaderEntity this is the price table code taken from its tree node. It
        /// is set even when DisplayCode and Name are empty.
        /// </summary>
        string Code { get; }
    }

    /// <summary>
    /// On a PriceTableHeaderEntity every member has a value even without table data. Strings fall
    /// back to empty, UnitPrice is 0 and UpdateDate is DateTime.MinValue.
    /// </summary>
    public interface IKeywordComplementItem
    {
        KeywordComplementItemKindType Kind { get; }
        string Code { get; }
        string DisplayCode { get; }
        string DisplaySubCode { get; }
        string Name { get; }
        string StandardName { get; }
        string Unit { get; }
        decimal UnitPrice { get; }
        DateTime UpdateDate { get; }
        string Remarks { get; }
    }

    /// <summary>A cross-search row: the same members as a keyword complement item, so its extensions serve both.</summary>
    public interface ICrossSearchItem : IKeywordComplementItem
    {
    }

    /// <summary>A node of the price table category tree: a category, or a price table in it.</summary>
    public class PriceTableHierarchyInformationEntity : IPriceTableInformation
    {
        /// <summary>
        /// Copied unchanged from the database row. PriceTableHeaderEntity copies them again from
        /// here, so both use the same node numbers.
        /// </summary>
        public long Node { get; }
        public long ParentNode { get; }
        public PriceTableElementType ElementType { get; }
        public string CategoryCode { get; }
        public string CategoryName { get; }
        public string PriceTableCode { get; }
        public long DisplayOrder { get; }

        public PriceTableHierarchyInformationEntity(PriceTableHierarchyDBEntity entity)
        {
            Node = entity.Node;
            ParentNode = entity.ParentNode;
            // The stored number is cast straight to the enum, and C# does not check the cast. A
            // number with no named member passes through and later falls into the default branches
            // of Kind and StackType.
            ElementType = (PriceTableElementType)entity.ElementType;
            CategoryCode = entity.CategoryCode;
            CategoryName = entity.CategoryName;
            // A null code from the row becomes an empty string, so Code on a header built from
            // this node is never null.
            PriceTableCode = entity.PriceTableCode ?? string.Empty;
            DisplayOrder = entity.DisplayOrder;
        }

        /// <summary>A node of the user's own price tables' tree.</summary>
        public PriceTableHierarchyInformationEntity(Privizo.SQLite.CodeFirst.DBEntities.OriginalPriceTableHierarchyDBEntity entity)
        {
            // Same field-by-field mapping as the constructor above, including the unchecked cast
            // and the null-to-empty rule for PriceTableCode. A change to one mapping belongs in
            // both.
            Node = entity.Node;
            ParentNode = entity.ParentNode;
            ElementType = (PriceTableElementType)entity.ElementType;
            CategoryCode = entity.CategoryCode;
            CategoryName = entity.CategoryName;
            PriceTableCode = entity.PriceTableCode ?? string.Empty;
            DisplayOrder = entity.DisplayOrder;
        }
    }

    /// <summary>A price table as listed: its standard category, its tree node, and its texts when the table exists.</summary>
    public class PriceTableHeaderEntity : IKeywordComplementItem, ICrossSearchItem, IPDFCandidate, IUnitPriceChangeCandidate
    {
        public string Year { get; }
        public string Month { get; }
        public short Revision { get; }
        public string OrdererCategoryCode { get; }
        public string StandardCategoryCode { get; }
        public PriceTableGroupEntity Group { get; }
        public PriceTableInformationEntity PriceTable { get; }
        /// <summary>
        /// False when the header was built without a price table. Every text member below then
        /// yields an empty string, PriceTableType yields None and both dates yield
        /// DateTime.MinValue.
        /// </summary>
        public bool HasPriceTableData => PriceTable != null;
        public long Node { get; }
        public long ParentNode { get; }
        public PriceTableElementType ElementType { get; }
        public string PriceTableCode { get; }
        public long DisplayOrder { get; }
        public string DisplayCode => PriceTable?.DisplayCode ?? string.Empty;
        public string DisplaySubCode => string.Empty;
        public string Code => PriceTableCode;
        public string Name => PriceTable?.Name ?? string.Empty;
        public string StandardName => PriceTable?.StandardName ?? string.Empty;
        public string NameKana => PriceTable?.NameKana ?? string.Empty;
        public string NameAlias => PriceTable?.NameAlias ?? string.Empty;
        public string Unit => PriceTable?.Unit ?? string.Empty;
        /// <summary>
        /// Fixed at 0 for every header, whether or not PriceTable is set.
        /// </summary>
        public decimal UnitPrice => 0;
        public PriceTableType PriceTableType => PriceTable?.PriceTableType ?? PriceTableType.None;
        public DateTime UpdateDate => PriceTable?.UpdateDate ?? DateTime.MinValue;
        public DateTime StatementYearMonth => PriceTable?.StatementYearMonth ?? DateTime.MinValue;
        public string Remarks => PriceTable?.Remarks ?? string.Empty;
        public string Document => PriceTable?.Document ?? string.Empty;

        /// <summary>
        /// Only the six yardstick, machine operation and construction package kinds, plain and
        /// original, map to named kinds. Any other element type, including an uncast number, gives
        /// Other.
        /// </summary>
        public KeywordComplementItemKindType Kind
        {
            get
            {
                switch (ElementType)
                {
                    case PriceTableElementType.Yardstick: return KeywordComplementItemKindType.YARDSTICK;
                    case PriceTableElementType.OriginalYardstick: return KeywordComplementItemKindType.ORIGINAL_YARDSTICK;
                    case PriceTableElementType.MachineOperation: return KeywordComplementItemKindType.MACHINE_OPERATION;
                    case PriceTableElementType.OriginalMachineOperation: return KeywordComplementItemKindType.ORIGINAL_MACHINE_OPERATION;
                    case PriceTableElementType.ConstructionPackage: return KeywordComplementItemKindType.CONSTRUCTION_PACKAGE;
                    case PriceTableElementType.OriginalConstructionPackage: return KeywordComplementItemKindType.ORIGINAL_CONSTRUCTION_PACKAGE;
                    default: return KeywordComplementItemKindType.Other;
                }
            }
        }

        /// <summary>The stack kind of the item (None for categories and other kinds).</summary>
        public StackType StackType
        {
            // Covers the same six element types as Kind, listed in a different order. A switch on
            // distinct constants does not depend on order, and every other type gives None.
            get
            {
                switch (ElementType)
                {
                    case PriceTableElementType.Yardstick: return StackType.Yardstick;
                    case PriceTableElementType.MachineOperation: return StackType.MachineOperation;
                    case PriceTableElementType.ConstructionPackage: return StackType.ConstructionPackage;
                    case PriceTableElementType.OriginalYardstick: return StackType.OriginalYardstick;
                    case PriceTableElementType.OriginalMachineOperation: return StackType.OriginalMachineOperation;
                    case PriceTableElementType.OriginalConstructionPackage: return StackType.OriginalConstructionPackage;
                    default: return StackType.None;
                }
            }
        }

        /// <summary>
        /// The key fields come from the group when one is given and otherwise from the standard
        /// category. The tree fields come from the hierarchy node, and the texts from the price
        /// table. For example, with group null, Year, Month, Revision and both category codes are
        /// all read from standardCategory.
        /// </summary>
        public PriceTableHeaderEntity(StandardCategoryEntity standardCategory, PriceTableHierarchyInformationEntity hierarchy, (PriceTableGroupEntity group, PriceTableInformationEntity priceTable) priceTable)
        {
            // Each string key field falls back on its own: a group whose Year is null still takes
            // the standard category's Year. Revision is a short, so group?.Revision is null only
            // when the group itself is null.
            Year = priceTable.group?.Year ?? standardCategory.Year;
            Month = priceTable.group?.Month ?? standardCategory.Month;
            Revision = priceTable.group?.Revision ?? standardCategory.Revision;
            OrdererCategoryCode = priceTable.group?.OrdererCategoryCode ?? standardCategory.OrdererCategoryCode;
            StandardCategoryCode = priceTable.group?.StandardCategoryCode ?? standardCategory.StandardCategoryCode;
            Group = priceTable.group;
            // May be null; HasPriceTableData and every member that forwards to the price table
            // depend on it.
            PriceTable = priceTable.priceTable;
            Node = hierarchy.Node;
            ParentNode = hierarchy.ParentNode;
            ElementType = hierarchy.ElementType;
            // Code is read from the node, not from PriceTable, so it is set even when PriceTable
            // is null.
            PriceTableCode = hierarchy.PriceTableCode;
            DisplayOrder = hierarchy.DisplayOrder;
        }
    }

    /// <summary>The full key of a price table.</summary>
    public class PriceTablePrimaryKeyEntity
    {
        public string Year { get; }
        public string Month { get; }
        public short Revision { get; }
        public string OrdererCategoryCode { get; }
        public string StandardCategoryCode { get; }
        public string PriceTableCode { get; }

        /// <summary>
        /// Stores the six parts as given, with no checks. Equality is not overridden, so two keys
        /// with equal parts are still different objects.
        /// </summary>
        public PriceTablePrimaryKeyEntity(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode, string priceTableCode)
        {
            Year = year;
            Month = month;
            Revision = revision;
            OrdererCategoryCode = ordererCategoryCode;
            StandardCategoryCode = standardCategoryCode;
            PriceTableCode = priceTableCode;
        }
    }
}
