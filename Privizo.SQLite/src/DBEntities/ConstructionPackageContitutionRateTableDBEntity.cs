/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ConstructionPackageContitutionRateTableDBEntity : BaseDBEntity
    {
        public string ConstructionPackageCode { get; set; }
        public long ConstitutionSequence { get; set; }
        public string StandardUnitPrice { get; set; }
        public decimal AdjustmentNumerator { get; set; }
        public decimal AdjustmentDenominator { get; set; }
        public string Remarks { get; set; }
        public long DisplayOrder { get; set; }
    }
}
