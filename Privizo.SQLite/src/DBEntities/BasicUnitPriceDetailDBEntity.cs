/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using System;
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class BasicUnitPriceDetailDBEntity : BaseDBEntity
    {
        public string BasicUnitPriceCode { get; set; }
        public short BasicUnitPriceSequence { get; set; }
        public short BasicUnitPriceType { get; set; }
        public string Unit { get; set; }
        public decimal UnitPrice { get; set; }
        public short UnitPriceType { get; set; }
        public bool IsNotSiteClosingCorrectionTarget { get; set; }
        public string Document { get; set; }
        public string SelectionUnitPrice { get; set; }
        public DateTime UpdateDate { get; set; }
        public string Remarks { get; set; }
    }
}
