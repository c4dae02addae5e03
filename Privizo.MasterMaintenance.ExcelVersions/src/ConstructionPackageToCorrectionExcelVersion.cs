/*
 * Gives BaseExcelVersion a compile-time label through its parameterless constructor. Editing the
 * constant changes what every instance passes to the base.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 施工パッケージ補正 1205_施工パッケージ補正
    /// </summary>
    public record ConstructionPackageToCorrectionExcelVersion : BaseExcelVersion
    {
        private const string name = "1205_施工パッケージ補正";

        public ConstructionPackageToCorrectionExcelVersion() : base(name)
        {
        }
    }
}
