namespace Privizo.Core.Entities.Expenses
{
    /// <summary>
    /// 逆算計算EntityT
    /// </summary>
    public class InverseCalculationEntity
    {
        /// <summary>
        /// 目標移行金額
        /// </summary>
        public decimal PlannedPrice { get; set; }
    }
}
