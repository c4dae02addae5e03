/*
 * Mutable holder for text read from a PDF, with its page and source path; both strings default to
 * empty rather than null.
 */
namespace XMLParserLibrary.Elements
{
    /// <summary>
    /// measuring_tool_source_element.xml.cs StringELem のコピー
    /// </summary>
    public class PDFStringElement
    {
        public PDFStringElement()
        {
        }
        public int Page { get; set; }
        public string PDFSourcePath { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
    }
}
