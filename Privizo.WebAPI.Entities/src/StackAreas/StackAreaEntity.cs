/*
 * Describes one stack area within a stack area version, given by year, month and revision, and
 * within one orderer category. It holds the area's code, its name and an Int32 type value.
 */
using System;

namespace Privizo.WebAPI.Entities.StackAreas
{
    public class StackAreaEntity : CommonColumnEntity
    {
        public string StackAreaYear { get; set; }

        public string StackAreaMonth { get; set; }

        public Int16 StackAreaRevision { get; set; }

        public string StackAreaOrdererCategoryCode { get; set; }

        public string StackAreaCode { get; set; }

        public string StackAreaName { get; set; }

        public Int32 StackAreaType { get; set; }
    }
}
