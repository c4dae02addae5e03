/*
 * Holds a formula as text, built empty or from the given string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 計算式です。
    /// </summary>
    public class FormulaElement : StringValueBaseElement
    {
        public FormulaElement() { }
        public FormulaElement(string value) : base(value) { }
    }
}
