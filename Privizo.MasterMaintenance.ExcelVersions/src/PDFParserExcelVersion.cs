/*
 * A parameterless record that hands its fixed label to the base constructor and adds nothing.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// PDFパーサー 0007_PDFパーサー
    /// </summary>
    public record PDFParserExcelVersion : BaseExcelVersion
    {
        private const string name = "0007_PDFパーサー";

        public PDFParserExcelVersion() : base(name)
        {
        }
    }
}
