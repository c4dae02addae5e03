/*
 * Holds a yardstick's year as a string, built empty or from the given text.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 歩掛の年です。
    /// </summary>
    public class YardstickYearElement : StringValueBaseElement
    {
        public YardstickYearElement() { }
        public YardstickYearElement(string value) : base(value) { }
    }
}
