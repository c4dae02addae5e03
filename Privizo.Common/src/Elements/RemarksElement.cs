/*
 * Holds remarks as text, built empty or from the given string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 備考です。
    /// </summary>
    public class RemarksElement : StringValueBaseElement
    {
        public RemarksElement() { }
        public RemarksElement(string value) : base(value) { }
    }
}
