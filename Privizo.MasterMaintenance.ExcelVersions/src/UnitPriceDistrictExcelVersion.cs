/*
 * A parameterless record that forwards its fixed label to the base constructor and nothing else.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 単価地区 0004_単価地区
    /// </summary>
    public record UnitPriceDistrictExcelVersion : BaseExcelVersion
    {
        private const string name = "0004_単価地区";

        public UnitPriceDistrictExcelVersion() : base(name)
        {
        }
    }
}
