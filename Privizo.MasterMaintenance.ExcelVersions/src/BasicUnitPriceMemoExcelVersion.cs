/*
 * Binds the 0108_基礎単価メモ template to a version record; its B1 must hold that same name.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 基礎単価メモ 0108_基礎単価メモ
    /// </summary>
    public record BasicUnitPriceMemoExcelVersion : BaseExcelVersion
    {
        private const string name = "0108_基礎単価メモ";

        public BasicUnitPriceMemoExcelVersion() : base(name)
        {
        }
    }
}
