/*
 * Forwards the compile-time label to the base constructor, so all instances carry the same label
 * and nothing else.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 経済調査会機械損料分類 0202_経済調査会機械損料分類
    /// </summary>
    public record ERAMachineLossExcelVersion : BaseExcelVersion
    {
        private const string name = "0202_経済調査会機械損料分類";

        public ERAMachineLossExcelVersion() : base(name)
        {
        }
    }
}
