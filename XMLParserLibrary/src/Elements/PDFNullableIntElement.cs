/*
 * Mutable holder for an optional integer read from a PDF, with its page number and a source path
 * that defaults to empty.
 */
namespace XMLParserLibrary.Elements
{
    /// <summary>
    /// measuring_tool_source_element.xml.cs PDFIntElement のコピー
    /// </summary>
    public class PDFNullableIntElement
    {
        public PDFNullableIntElement()
        {
        }
        public int Page { get; set; }
        public string PDFSourcePath { get; set; } = string.Empty;
        public int? Value { get; set; }
    }
}
