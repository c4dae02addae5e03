/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class BusinessLossPreventionRateDBEntity : BaseDBEntity
    {
        public string BasicUnitPriceCode { get; set; }
        public short BasicUnitPriceSequence { get; set; }
        public short RateSequence { get; set; }
        public string DisplayName { get; set; }
        public string MinimumValue { get; set; }
        public string MaximumValue { get; set; }
        public decimal Rate { get; set; }
    }
}
