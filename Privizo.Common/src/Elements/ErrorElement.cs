/*
 * Holds the text of the formula that failed, built empty or from the given string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// エラーとなった式です。
    /// </summary>
    public class ErrorElement : StringValueBaseElement
    {
        public ErrorElement() { }
        public ErrorElement(string value) : base(value) { }
    }
}
