/*
 * Names one price table version by its string year, string month and Int16 revision.
 */
using System;

namespace Privizo.WebAPI.Entities.PriceTables
{
    public class PriceTableYearsEntity: CommonColumnEntity
    {
        public string PriceTableYear { get; set; }

        public string PriceTableMonth { get; set; }

        public Int16 PriceTableRevision { get; set; }
    }
}
