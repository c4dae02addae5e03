/*
 * Binds the 0110_基礎単価集計分類対応 template to a version record; the B1 cell of its version sheet must
 * hold that same name.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 基礎単価集計分類対応 0110_基礎単価集計分類対応
    /// </summary>
    public record BasicUnitPriceToAggregateExcelVersion : BaseExcelVersion
    {
        private const string name = "0110_基礎単価集計分類対応";

        public BasicUnitPriceToAggregateExcelVersion() : base(name)
        {
        }
    }
}
