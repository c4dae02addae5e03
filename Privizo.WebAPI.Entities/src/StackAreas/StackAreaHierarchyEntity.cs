/*
 * Places one stack area code at an Int64 Node with an Int64 ParentNode, within one stack area
 * version and orderer category. DisplayOrder is a separate Int64, so the listing order does not
 * come from Node.
 */
using System;

namespace Privizo.WebAPI.Entities.StackAreas
{
    public class StackAreaHierarchyEntity : CommonColumnEntity
    {
        public string StackAreaYear { get; set; }

        public string StackAreaMonth { get; set; }

        public Int16 StackAreaRevision { get; set; }

        public string StackAreaOrdererCategoryCode { get; set; }

        public Int64 Node { get; set; }

        public Int64 ParentNode { get; set; }

        public string StackAreaCode { get; set; }

        public Int64 DisplayOrder { get; set; }
    }
}
