/*
 * A parameterless record that forwards its fixed label to the base constructor and adds no fields.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 補正 3002_補正
    /// </summary>
    public record CorrectionExcelVersion : BaseExcelVersion
    {
        private const string name = "3002_補正";

        public CorrectionExcelVersion() : base(name)
        {
        }
    }
}
