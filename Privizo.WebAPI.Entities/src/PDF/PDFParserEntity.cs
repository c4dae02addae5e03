/*
 * Describes one PDF parser type, with its name, remarks and display order.
 */
using System;

namespace Privizo.WebAPI.Entities.PDF
{
    public class PDFParserEntity : CommonColumnEntity
    {
        public Int32 PDFParserType { get; set; }  //int32

        public string PDFParserName { get; set; }

        public string Remarks { get; set; }

        public Int64 DisplayOrder { get; set; }
    }
}
