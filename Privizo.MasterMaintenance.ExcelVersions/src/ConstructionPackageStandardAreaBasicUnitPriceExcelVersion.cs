/*
 * A record whose only work is passing its constant label to the base constructor. Every instance
 * therefore receives the identical label.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 施工パッケージ標準地区基礎単価 1210_施工パッケージ標準地区基礎単価
    /// </summary>
    public record ConstructionPackageStandardAreaBasicUnitPriceExcelVersion : BaseExcelVersion
    {
        private const string name = "1210_施工パッケージ標準地区基礎単価";

        public ConstructionPackageStandardAreaBasicUnitPriceExcelVersion() : base(name)
        {
        }
    }
}
