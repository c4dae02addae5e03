/*
 * A parameterless record that passes the constant label below to the BaseExcelVersion constructor
 * and adds no members of its own.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 施工パッケージ計算式 1209_施工パッケージ計算式
    /// </summary>
    public record ConstructionPackageFormulaExcelVersion : BaseExcelVersion
    {
        private const string name = "1209_施工パッケージ計算式";

        public ConstructionPackageFormulaExcelVersion() : base(name)
        {
        }
    }
}
