/*
 * Names one orderer category inside a stack area version, keyed by year, month, revision and
 * category code, with an Int64 display order for listing.
 */
using System;

namespace Privizo.WebAPI.Entities.StackAreas
{
    public class StackAreaOrdererCategoryEntity : CommonColumnEntity
    {
        public string StackAreaYear { get; set; }

        public string StackAreaMonth { get; set; }

        public Int16 StackAreaRevision { get; set; }

        public string StackAreaOrdererCategoryCode { get; set; }

        public string StackAreaOrdererCategoryName { get; set; }

        public Int64 DisplayOrder { get; set; }
    }
}
