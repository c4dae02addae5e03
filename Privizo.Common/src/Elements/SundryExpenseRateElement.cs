/*
 * Holds the sundry expense rate as a decimal through ValueBaseElement<decimal>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 諸雑費率です。
    /// </summary>
    public class SundryExpenseRateElement : ValueBaseElement<decimal>
    {
        public SundryExpenseRateElement() { }
        public SundryExpenseRateElement(decimal value) : base(value) { }
    }
}
