/*
 * Mutable holder for an optional double read from a PDF, with its page number and source path;
 * Value is null until assigned.
 */
namespace XMLParserLibrary.Elements
{
    /// <summary>
    /// measuring_tool_source_element.xml.cs PDFNullableDoubleElement のコピー
    /// </summary>
    public class PDFNullableDoubleElement
    {
        public PDFNullableDoubleElement()
        {
        }
        public int Page { get; set; }
        public string PDFSourcePath { get; set; } = string.Empty;
        public double? Value { get; set; }
    }
}
