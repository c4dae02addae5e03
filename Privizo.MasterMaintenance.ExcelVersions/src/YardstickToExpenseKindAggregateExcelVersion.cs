/*
 * Builds the version label for the sheet that totals yardsticks by expense category.
 */
namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// 歩掛経費区分集計  1006_歩掛経費区分集計
    /// </summary>
    public record YardstickToExpenseKindAggregateExcelVersion : BaseExcelVersion
    {
        new private const string name = "1006_歩掛経費区分集計";

        /// <summary>
        /// It takes no parameters, so the base always receives the constant name.
        /// </summary>
        public YardstickToExpenseKindAggregateExcelVersion() : base(name)
        {
        }
    }
}
