/*
 * Holds a yardstick's standard category code as text, built empty or from the given string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 歩掛の基準分類コードです。
    /// </summary>
    public class YardstickStandardCategoryCodeElement : StringValueBaseElement
    {
        public YardstickStandardCategoryCodeElement() { }
        public YardstickStandardCategoryCodeElement(string value) : base(value) { }
    }
}
