/*
 * Holds a yardstick's month as a string, built empty or from the given text.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 歩掛の月です。
    /// </summary>
    public class YardstickMonthElement : StringValueBaseElement
    {
        public YardstickMonthElement() { }
        public YardstickMonthElement(string value) : base(value) { }
    }
}
