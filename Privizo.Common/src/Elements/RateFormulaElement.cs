/*
 * Holds a rate's formula as text, built empty or from the given string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 率の計算式です。
    /// </summary>
    public class RateFormulaElement : StringValueBaseElement
    {
        public RateFormulaElement() { }
        public RateFormulaElement(string value) : base(value) { }
    }
}
