/*
 * A record whose parameterless constructor hands its constant label to the base. Equality with any
 * other version record type is always false.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 現場閉所達成種別コード 3003_現場閉所達成種別コード
    /// </summary>
    public record SiteClosingCorrectionAccomplishCodeExcelVersion : BaseExcelVersion
    {
        private const string name = "3003_現場閉所達成種別コード";

        public SiteClosingCorrectionAccomplishCodeExcelVersion() : base(name)
        {
        }
    }
}
