/*
 * Mutable holder for an optional date and time read from a PDF, with its page number and source
 * path; Value stays null until set.
 */
using System;
namespace XMLParserLibrary.Elements
{
    /// <summary>
    /// measuring_tool_source_element.xml.cs PDFDateTimeElement のコピー
    /// </summary>
    public class PDFDateTimeElement
    {

        public PDFDateTimeElement()
        {
        }
        public int Page { get; set; }
        public string PDFSourcePath { get; set; } = string.Empty;
        public DateTime? Value { get; set; }
    }
}
