/*
 * One unit string with an Int64 display order.
 */
using System;

namespace Privizo.WebAPI.Entities.Masters
{
    public class UnitEntity : CommonColumnEntity
    {
        public string Unit { get; set; }

        public Int64 DisplayOrder { get; set; }
    }
}
