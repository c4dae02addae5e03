/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class BasicUnitPriceCoefficientDBEntity : BaseDBEntity
    {
        public string BasicUnitPriceCode { get; set; }
        public short BasicUnitPriceSequence { get; set; }
        public string CoefficientSymbol { get; set; }
        public string CoefficientName { get; set; }
        public decimal Coefficient { get; set; }
    }
}
