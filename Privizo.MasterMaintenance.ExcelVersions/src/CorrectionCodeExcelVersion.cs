/*
 * Passes a single constant label to the BaseExcelVersion constructor and declares nothing else on
 * this record type.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 補正コード 3001_補正コード
    /// </summary>
    public record CorrectionCodeExcelVersion : BaseExcelVersion
    {
        private const string name = "3001_補正コード";

        public CorrectionCodeExcelVersion() : base(name)
        {
        }
    }
}
