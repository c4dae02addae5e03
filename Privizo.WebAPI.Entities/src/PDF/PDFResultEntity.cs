/*
 * Returns the parser types and the orderer mappings together, plus one orderer code; both lists
 * are null until they are assigned.
 */
using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.PDF
{
    public class PDFResultEntity
    {
        public IList<PDFParserEntity> PDFParsers { get; set; }

        public IList<OrdererToPDFParserEntity> OrdererToPDFParsers { get; set; }

        public string OrdererCode { get; set; }
    }
}
