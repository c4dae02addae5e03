/*
 * Holds a variable's value as a string rather than a number, built empty or from text.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 変数の値です。
    /// </summary>
    public class VariableValueElement : StringValueBaseElement
    {
        public VariableValueElement() { }
        public VariableValueElement(string value) : base(value) { }
    }
}
