/*
 * Binds the 0112_建設物価都市 template to a version record; its B1 must hold that same name.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 建設物価都市 0112_建設物価都市
    /// </summary>
    public record CRICityExcelVersion : BaseExcelVersion
    {
        private const string name = "0112_建設物価都市";

        public CRICityExcelVersion() : base(name)
        {
        }
    }
}
