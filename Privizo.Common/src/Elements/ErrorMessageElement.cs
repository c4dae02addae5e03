/*
 * Holds an error message as text, built empty or from the given string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// エラーメッセージです。
    /// </summary>
    public class ErrorMessageElement : StringValueBaseElement
    {
        public ErrorMessageElement() { }
        public ErrorMessageElement(string value) : base(value) { }
    }
}
