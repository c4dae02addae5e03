/*
 * Holds a rate's display name as text, built empty or from the given string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 率の表示名です。
    /// </summary>
    public class RateDisplayNameElement : StringValueBaseElement
    {
        public RateDisplayNameElement() { }
        public RateDisplayNameElement(string value) : base(value) { }
    }
}
