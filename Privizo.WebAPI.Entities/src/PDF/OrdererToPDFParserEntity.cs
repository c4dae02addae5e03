/*
 * Maps an orderer code to an Int32 PDF parser type.
 */
using System;

namespace Privizo.WebAPI.Entities.PDF
{
    public class OrdererToPDFParserEntity
    {
        public string OrdererCode { get; set; }

        public Int32 PDFParserType { get; set; }
    }
}
