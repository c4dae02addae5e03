/*
 * Binds the 0101_基礎単価分類 template to a version record; its B1 must hold that same name.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 基礎単価分類 0101_基礎単価分類
    /// </summary>
    public record BasicUnitPriceCategoryExcelVersion : BaseExcelVersion
    {
        private const string name = "0101_基礎単価分類";

        public BasicUnitPriceCategoryExcelVersion() : base(name)
        {
        }
    }
}
