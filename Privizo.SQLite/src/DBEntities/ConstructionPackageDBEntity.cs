/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using System;
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ConstructionPackageDBEntity : BaseDBEntity
    {
        public string ConstructionPackageCode { get; set; }
        public string ConstructionPackageDisplayCode { get; set; }
        public string ConstructionPackageName { get; set; }
        public string ConstructionPackageNameKana { get; set; }
        public string ConstructionPackageNameAlias { get; set; }
        public string ConstructionPackageStandardName { get; set; }
        public string Unit { get; set; }
        public string UnitPriceRoundFormula { get; set; }
        public string Document { get; set; }
        public DateTime UpdateDate { get; set; }
        public DateTime StatementYearMonth { get; set; }
        public string Remarks { get; set; }
        public long DisplayOrder { get; set; }
    }
}
