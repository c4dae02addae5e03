/*
 * Version record for the 0111_建設物価単位 template, read from ExcelTemplates when an instance is
 * created.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 建設物価単位 0111_建設物価単位
    /// </summary>
    public record CRIUnitExcelVersion : BaseExcelVersion
    {
        private const string name = "0111_建設物価単位";

        public CRIUnitExcelVersion() : base(name)
        {
        }
    }
}
