/*
 * A record that passes one constant label to the base constructor when it is created.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 発注元 0003_発注元
    /// </summary>
    public record OrdererExcelVersion : BaseExcelVersion
    {
        private const string name = "0003_発注元";

        public OrdererExcelVersion() : base(name)
        {
        }
    }
}
