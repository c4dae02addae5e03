/*
 * Names one stack area version by its string year, string month and Int16 revision.
 */
using System;

namespace Privizo.WebAPI.Entities.StackAreas
{
    public class StackAreaYearsEntity : CommonColumnEntity
    {
        public string StackAreaYear { get; set; }

        public string StackAreaMonth { get; set; }

        public Int16 StackAreaRevision { get; set; }
    }
}
