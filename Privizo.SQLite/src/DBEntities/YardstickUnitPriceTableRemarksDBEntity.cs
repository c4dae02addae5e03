/*
 * Holds one remark line of a yardstick unit-price table, numbered by
 * YardstickUnitPriceTableRemarksSequence within its YardstickCode.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class YardstickUnitPriceTableRemarksDBEntity : BaseDBEntity
    {
        public string YardstickCode { get; set; }

        public short YardstickUnitPriceTableRemarksSequence { get; set; }

        public string Remarks { get; set; }
    }
}
