/*
 * Supplies BaseExcelVersion with one fixed label through a parameterless constructor, and declares
 * no state or behavior beyond that label.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 施工パッケージPDF条件 1207_施工パッケージPDF条件マッピング
    /// </summary>
    public record ConstructionPackagePDFConditionExcelVersion : BaseExcelVersion
    {
        private const string name = "1207_施工パッケージPDF条件マッピング";

        public ConstructionPackagePDFConditionExcelVersion() : base(name)
        {
        }
    }
}
