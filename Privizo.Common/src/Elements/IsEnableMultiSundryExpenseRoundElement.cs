/*
 * Holds as a bool whether more than one sundry expense rounding is enabled, through
 * ValueBaseElement<bool>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 複数の諸雑費丸めを使うかどうかです。
    /// </summary>
    public class IsEnableMultiSundryExpenseRoundElement : ValueBaseElement<bool>
    {
        public IsEnableMultiSundryExpenseRoundElement() { }
        public IsEnableMultiSundryExpenseRoundElement(bool value) : base(value) { }
    }
}
