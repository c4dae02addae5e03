/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using System;
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class ConstructionPackagePDFConditionDBEntity : BaseDBEntity
    {
        public string ConstructionPackageCode { get; set; }
        public DateTime UpdateDate { get; set; }
    }
}
