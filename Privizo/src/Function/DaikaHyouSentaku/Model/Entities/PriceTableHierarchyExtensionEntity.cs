/*
 * Flattens a price table hierarchy record and a has-child flag into one read-only row. The
 * constructor copies the record's node, parent, element type, codes, name and display order from
 * Item1 and the flag from Item2.
 */
using Privizo.Core.StackData;
using Privizo.Types;
namespace Privizo.Function.DaikaHyouSentaku.Model.Entities
{
    public class PriceTableHierarchyExtensionEntity
    {
        public long Node { get; }
        public long ParentNode { get; }
        public PriceTableElementType ElementType { get; }
        public string CategoryCode { get; }
        public string CategoryName { get; }
        public string PriceTableCode { get; }
        public long DisplayOrder { get; }
        public bool HasChild { get; }

        public PriceTableHierarchyExtensionEntity((PriceTableHierarchyInformationEntity, bool) value)
        {
            Node = value.Item1.Node;
            ParentNode = value.Item1.ParentNode;
            ElementType = value.Item1.ElementType;
            CategoryCode = value.Item1.CategoryCode;
            CategoryName = value.Item1.CategoryName;
            PriceTableCode = value.Item1.PriceTableCode;
            DisplayOrder = value.Item1.DisplayOrder;
            // HasChild is not worked out from the hierarchy. It is the flag the caller paired with
            // the record, so the caller decides whether a node has children.
            HasChild = value.Item2;
        }
    }
}
