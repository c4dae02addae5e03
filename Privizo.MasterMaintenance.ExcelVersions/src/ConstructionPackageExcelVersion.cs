/*
 * Binds the 1204_施工パッケージ template to a version record; the B1 cell of its version sheet must hold
 * that same name.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 施工パッケージ 1204_施工パッケージ
    /// </summary>
    public record ConstructionPackageExcelVersion : BaseExcelVersion
    {
        private const string name = "1204_施工パッケージ";

        public ConstructionPackageExcelVersion() : base(name)
        {
        }
    }
}
