/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ConstructionPackageCorrectionConditionDBEntity : BaseDBEntity
    {
        public string ConstructionPackageCode { get; set; }
        public short CorrectionConditionSequence { get; set; }
        public short CorrectionTargetConstitutionSequence { get; set; }
        public string CorrectionTargetBasicUnitPriceCodeFormula { get; set; }
        public string CorrectionCodeFormula { get; set; }
        public string CorrectionValueFormula { get; set; }
    }
}
