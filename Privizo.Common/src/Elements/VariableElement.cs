/*
 * Holds a variable name as text, built empty or from the given string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 変数名です。
    /// </summary>
    public class VariableElement : StringValueBaseElement
    {
        public VariableElement() { }
        public VariableElement(string value) : base(value) { }
    }
}
