/*
 * Holds a display name as text, built empty or from the given string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 表示名です。
    /// </summary>
    public class DisplayNameElement : StringValueBaseElement
    {
        public DisplayNameElement() { }
        public DisplayNameElement(string value) : base(value) { }
    }
}
