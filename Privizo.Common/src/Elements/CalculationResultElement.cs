/*
 * Holds the text of a calculation result, built empty or from the given string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 計算結果の文字列です。
    /// </summary>
    public class CalculationResultElement : StringValueBaseElement
    {
        public CalculationResultElement() { }
        public CalculationResultElement(string value) : base(value) { }
    }
}
