/*
 * Wraps the parsed sundry-expense rate; the reader creates it only for rate-based types and
 * otherwise leaves null.
 */
using Privizo.Elements;

namespace Privizo.MasterMaintenance.Excels.BasicUnitPriceSundryExpense.Entities
{
    public sealed class SundryExpenseRateEntity
    {
        /// <summary>
        /// 諸雑費タイプの「率」
        /// </summary>
        public SundryExpenseRateElement Rate { get; private set; }


        public SundryExpenseRateEntity(SundryExpenseRateElement rate)
        {
            Rate = rate;
        }
    }
}
