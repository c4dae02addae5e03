/*
 * Mutable holder for a boolean read from a PDF, with its page number and source path; the path
 * defaults to empty.
 */
namespace XMLParserLibrary.Elements
{
    /// <summary>
    /// measuring_tool_source_element.xml.cs PDFBoolElement のコピー
    /// </summary>
    public class PDFBoolElement
    {
        public PDFBoolElement()
        {
        }
        public int Page { get; set; }
        public string PDFSourcePath { get; set; } = string.Empty;
        public bool Value { get; set; }
    }
}
