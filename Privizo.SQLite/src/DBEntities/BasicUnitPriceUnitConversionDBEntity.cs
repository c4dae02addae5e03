/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class BasicUnitPriceUnitConversionDBEntity : BaseDBEntity
    {
        public string BasicUnitPriceCode { get; set; }
        public short BasicUnitPriceUnitSequence { get; set; }
        public string Unit { get; set; }
        public decimal Factor { get; set; }
        public string RoundFormula { get; set; }
    }
}
