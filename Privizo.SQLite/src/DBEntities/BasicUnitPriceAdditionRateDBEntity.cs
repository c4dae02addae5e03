/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class BasicUnitPriceAdditionRateDBEntity : BaseDBEntity
    {
        public string BasicUnitPriceCode { get; set; }
        public short BasicUnitPriceSequence { get; set; }
        public string AdditionSymbol { get; set; }
        public string AdditionName { get; set; }
        public decimal AdditionRate { get; set; }

        /// <summary>A copy of the row; every field is a value or a string, so the two stay apart.</summary>
        public BasicUnitPriceAdditionRateDBEntity ShallowCopy() => (BasicUnitPriceAdditionRateDBEntity)MemberwiseClone();
    }
}
