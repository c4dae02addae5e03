/*
 * Holds a unit as text, built empty or from the given string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 単位です。
    /// </summary>
    public class UnitElement : StringValueBaseElement
    {
        public UnitElement() { }
        public UnitElement(string value) : base(value) { }
    }
}
